/*
 * Grid window of cygs prizes. showCYGSName reads the items and sizes the scroll content. It clones
 * the template tile once per item into three columns, binds each clone, and then hides the
 * template. Clicked tiles call back into showCYGSDetail, which opens the cygsDetailWin prefab with
 * the stored text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class cygsWin : MonoBehaviour
{

    void Start()
    {
        Global.g_adjustMenuByScreen(gameObject.transform.Find("rect/top_Panel"));
        int ret = Global.g_getAdjustMenuByScreen();
        this.gameObject.transform.Find("rect/bottom_Panel").localPosition += new Vector3(0, ret / 2, 0);
        gameObject.transform.Find("rect/bottom_Panel").gameObject.GetComponent<RectTransform>().sizeDelta += new Vector2(0, ret);
        // The scroll view grows with the panel but, unlike the panel, is not shifted.
        gameObject.transform.Find("rect/bottom_Panel/ScrollViewVertical").gameObject.GetComponent<RectTransform>().sizeDelta += new Vector2(0, ret);
    }

    // Update is called once per frame
    void Update()
    {

    }

    List<Prize_ITEM> m_cygsList = new List<Prize_ITEM>();
    public void showCYGSName()
    {
        m_cygsList = UserDBHandler.getPrizeItemListByType("cygs");

        int itemWidth = 250;
        int itemHeight = 250;
        // Content height is whole rows times 250 plus one more row. For example, 5 items give 5 /
        // 3 = 1, so 250 + 250 = 500.
        GameObject.Find("Canvas/cygsWin/rect/bottom_Panel/ScrollViewVertical/Viewport/Content").transform.GetComponent<RectTransform>().sizeDelta = new Vector2(702, m_cygsList.Count / 3 * itemHeight + itemHeight);
        Vector3 firstPanelPosition = new Vector3(-600, 0, 0);
        // The template itself is never bound; only its clones are.
        GameObject templatePatch = GameObject.Find("Canvas/cygsWin/rect/bottom_Panel/ScrollViewVertical/Viewport/Content/cygsPatch");
        for (int i = 0; i < m_cygsList.Count; i++)
        {
            GameObject newPatch = Instantiate(templatePatch, templatePatch.transform.position, Quaternion.Euler(0, 0, 0), templatePatch.transform.parent);
            newPatch.transform.GetComponent<RectTransform>().localPosition = firstPanelPosition;
            // Column i % 3 and row i / 3 are offset from (-600, 0), so item 2 lands at (-100, 0).
            newPatch.transform.GetComponent<RectTransform>().localPosition += new Vector3(itemWidth * (i % 3), -itemHeight * (i / 3), 0);

            newPatch.transform.GetComponent<cygsPatch>().bindCYGSItem(m_cygsList[i]);
        }
        templatePatch.SetActive(false);
    }

    public void showCYGSDetail(Prize_ITEM item)
    {
        string review = DBHandler.getCYGSDetail(item.name);
        // The text gets a leading line break before it is passed to the detail window.
        review = "\r\n" + review;
        Global.g_createPrefabWnd("cygsDetailWin").GetComponent<cygsDetail>().init(item.name, review);
    }

    public void rtnClick()
    {
        Destroy(this.gameObject);
    }
}
