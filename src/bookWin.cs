/*
 * Grid window of book prizes. showBookName reads the book items and sizes the scroll content. It
 * clones the template tile once per item into three columns and binds each clone. Clicked tiles
 * call back into showBookDetail, which opens a detail window with the stored review.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class bookWin : MonoBehaviour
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

    /// <summary>
    /// Replaced by each showBookName call.
    /// </summary>
    List<Prize_ITEM> m_bookList = new List<Prize_ITEM>();
    public void showBookName()
    {
        m_bookList = UserDBHandler.getPrizeItemListByType("book");

        int itemWidth = 250;
        int itemHeight = 250;
        // Content height is whole rows times 250 plus one more row. For example, 7 items give 7 /
        // 3 = 2, so 2 * 250 + 250 = 750; the width is fixed at 702.
        GameObject.Find("Canvas/bookWin/rect/bottom_Panel/ScrollViewVertical/Viewport/Content").transform.GetComponent<RectTransform>().sizeDelta = new Vector2(702, m_bookList.Count / 3 * itemHeight + itemHeight);
        Vector3 firstPanelPosition = new Vector3(-600, 0, 0);
        // The template item in the content is cloned for each entry, never bound itself, and
        // hidden afterwards.
        GameObject templatePatch = GameObject.Find("Canvas/bookWin/rect/bottom_Panel/ScrollViewVertical/Viewport/Content/bookPatch");
        for (int i = 0; i < m_bookList.Count; i++)
        {
            GameObject newPatch = Instantiate(templatePatch, templatePatch.transform.position, Quaternion.Euler(0, 0, 0), templatePatch.transform.parent);
            newPatch.transform.GetComponent<RectTransform>().localPosition = firstPanelPosition;
            // Column i % 3 and row i / 3 are offset from (-600, 0), so item 4 lands at (-350,
            // -250).
            newPatch.transform.GetComponent<RectTransform>().localPosition += new Vector3(itemWidth * (i % 3), -itemHeight * (i / 3), 0);

            newPatch.transform.GetComponent<bookPatch>().bindBookItem(m_bookList[i]);
        }
        templatePatch.SetActive(false);
    }

    public void showBookDetail(Prize_ITEM item)
    {
        string review = DBHandler.getBookDetail(item.name);
        // The review gets a leading line break before it is passed to the detail window.
        review = "\r\n" + review;
        Global.g_createPrefabWnd("bookDetail").GetComponent<bookDetail>().init(item.name, review);
    }

    public void rtnClick()
    {
        Destroy(this.gameObject);
    }
}
