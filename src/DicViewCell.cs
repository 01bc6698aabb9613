/*
 * Shows one row of the idiom list, bound by index to an entry of the controller's m_data. The
 * favourite flag is read from the user database only the first time a row shows that entry. The
 * toggle handler keeps the database, the entry and the toggle in step.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ReuseScroller
{
    //成语列表的一行：点成语看详情，收藏按钮加入或移出收藏
    public class DicViewCell : MonoBehaviour
    {
        DicViewController m_controller;
        int m_index;

        public void UpdateContent(DicViewController controller, int index)
        {
            m_controller = controller;
            m_index = index;

            DicViewItemData data = m_controller.m_data[m_index];
            if (!data.bItemLoveFlag)
            {
                //第一次显示这一行时从用户库读收藏状态
                data.bLove = UserDBHandler.bExistInMyCyBook(data.name);
                data.bItemLoveFlag = true;
                // DicViewItemData is a struct, so the changed copy must be stored back or the flag
                // is lost.
                m_controller.m_data[m_index] = data;
            }
            gameObject.transform.Find("Text").GetComponent<Text>().text = data.name;
            gameObject.transform.Find("love").GetComponent<Toggle>().isOn = data.bLove;
        }

        public void OnItemClick()
        {
            GameObject.Find("Canvas/dictionaryWindow").GetComponent<DictionaryWindow>().showDetailForCy(m_controller.m_data[m_index].name);
        }

        public void OnLoveToggle(bool isOn)
        {
            DicViewItemData data = m_controller.m_data[m_index];
            if (data.bLove == isOn)
            {
                // A value equal to the stored one does nothing, so the database is never written
                // twice for it.
                return;
            }
            if (isOn)
            {
                UserDBHandler.addToMyCyBook(data.name);
            }
            else
            {
                UserDBHandler.delFromMyCyBook(data.name);
            }
            data.bLove = isOn;
            m_controller.m_data[m_index] = data;
            gameObject.transform.Find("love").GetComponent<Toggle>().isOn = isOn;
        }
    }
}
