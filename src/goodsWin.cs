/*
 * Displays "goods" prize items as a three-column grid of cloned patches inside a scroll view, and
 * opens a detail window for a chosen item. Start grows the bottom panel and its scroll view by a
 * screen-dependent height from Global. showGoodsName then fills the content, and showGoodsDetail
 * builds a goodsDetail window from DBHandler text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class goodsWin : MonoBehaviour
{
	List<Prize_ITEM> m_goodsList = new List<Prize_ITEM>();
	void Start()
	{
		Global.g_adjustMenuByScreen(gameObject.transform.Find("rect/top_Panel"));
		// The same height is added to both the panel and its scroll view, and the panel is moved
		// by half of it.
		int height = Global.g_getAdjustMenuByScreen();
		gameObject.transform.Find("rect/bottom_Panel").localPosition += new Vector3(0, height/2, 0);
		gameObject.transform.Find("rect/bottom_Panel").gameObject.GetComponent<RectTransform>().sizeDelta += new Vector2(0, height);
		gameObject.transform.Find("rect/bottom_Panel/ScrollViewVertical").gameObject.GetComponent<RectTransform>().sizeDelta += new Vector2(0, height);
	}

	void Update()
	{

	}

	public void showGoodsName()
    {
        m_goodsList = UserDBHandler.getPrizeItemListByType("goods");
        int itemWidth = 250;
        int itemHeight = 250;
        // Integer division plus one extra row covers a partial last row, e.g. 7 items give 7/3=2
        // rows, so 2*250+250=750.
        GameObject.Find("Canvas/goodsWin/rect/bottom_Panel/ScrollViewVertical/Viewport/Content").transform.GetComponent<RectTransform>().sizeDelta
            = new Vector2(702, (m_goodsList.Count / 3) * itemHeight + itemHeight);
        Vector3 firstPanelPosition = new Vector3(-600, 0, 0);

        GameObject templatePatch = GameObject.Find("Canvas/goodsWin/rect/bottom_Panel/ScrollViewVertical/Viewport/Content/goodsPatch");
        for (int i = 0; i < m_goodsList.Count; i++)
        {
            // Each clone is parented beside the template, so it lives in the scroll content.
            GameObject newPatch = Instantiate(templatePatch, templatePatch.transform.position, Quaternion.Euler(0, 0, 0), templatePatch.transform.parent);
            newPatch.transform.GetComponent<RectTransform>().localPosition = firstPanelPosition;
            RectTransform rt = newPatch.transform.GetComponent<RectTransform>();
            // Item i goes to column i%3 and row i/3, e.g. i=4 lands at (-600+250, -250).
            rt.localPosition += new Vector3(itemWidth * (i % 3), (-1) * itemHeight * (i / 3), 0);
            newPatch.transform.GetComponent<goodsPatch>().bindGoodsItem(m_goodsList[i]);
        }
        // The template is hidden only after cloning, so the clones keep the template's active
        // state while the template itself is not shown.
        templatePatch.SetActive(false);
    }
	public void showGoodsDetail(Prize_ITEM item)
	{
		string detailTxt = DBHandler.getGoodsDetail(item.name);
		detailTxt = "\r\n" + detailTxt;
		Global.g_createPrefabWnd("goodsDetail").GetComponent<goodsDetail>().init(item.name, detailTxt);
	}
	public void rtnClick()
	{
		Destroy(gameObject);
	}
}
