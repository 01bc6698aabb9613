using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ReuseScroller;

//相关成语列表：每个成语一行，可收藏
public class RelatedCYListDLG : MonoBehaviour
{
    List<DicViewItemData> m_data = new List<DicViewItemData>();
    List<Toggle> m_loveList = new List<Toggle>();

    public void displayCyList(List<DicViewItemData> data)
    {
        m_data = data;
        m_loveList.Clear();

        Transform list = transform.Find("rect/list");
        Global.DestroyChildren(list);
        for (int i = 0; i < m_data.Count; i++)
        {
            GameObject item = new GameObject("item" + i);
            item.transform.SetParent(list, false);

            GameObject txt = new GameObject("Text");
            txt.transform.SetParent(item.transform, false);
            txt.AddComponent<Text>().text = m_data[i].name;

            // 收藏按钮
            GameObject love = new GameObject("love");
            love.transform.SetParent(item.transform, false);
            love.AddComponent<Toggle>().isOn = m_data[i].bLove;
            m_loveList.Add(love.GetComponent<Toggle>());
            love.SetActive(m_data[i].bItemLoveFlag);
        }
    }

    //收藏或取消收藏第 index 个成语
    public void OnLoveClick(int index)
    {
        DicViewItemData d = m_data[index];
        d.bLove = !d.bLove;
        m_data[index] = d;
        if (d.bLove)
        {
            UserDBHandler.addToMyCyBook(d.name);
        }
        else
        {
            UserDBHandler.delFromMyCyBook(d.name);
        }
        m_loveList[index].isOn = d.bLove;
    }

    //关闭，继续计时
    public void OnCloseClick()
    {
        Global.g_onTimePause = false;
        Destroy(gameObject);
    }
}
