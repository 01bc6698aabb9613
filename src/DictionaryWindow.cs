/*
 * Browsable, searchable list of dictionary entries. showAllCY fetches with an empty search string,
 * caches the result and shows it, while the search button fetches again with the trimmed input
 * text. Both paths go through displayCyList, which turns names into item data for the
 * DicViewController on m_SCView. Choosing an entry opens a detail window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using ReuseScroller;

public class DictionaryWindow : MonoBehaviour
{
    /// <summary>
    /// Result of the most recent search; m_allCyList keeps what showAllCY fetched.
    /// </summary>
    List<string> m_cyList = new List<string>();
    public GameObject m_SCView;
    // Start is called before the first frame update
    void Start()
    {
        Global.g_adjustMenuByScreen(gameObject.transform.Find("rect/top_Panel"));
        int ret = Global.g_getAdjustMenuByScreen();
        this.gameObject.transform.Find("rect/bottom_Panel").localPosition += new Vector3(0, ret / 2, 0);
        gameObject.transform.Find("rect/bottom_Panel").gameObject.GetComponent<RectTransform>().sizeDelta += new Vector2(0, ret);

        // The scroll view inside the bottom panel gets the same shift and growth, so it keeps
        // following the panel.
        gameObject.transform.Find("rect/bottom_Panel/ScrollViewVertical").localPosition += new Vector3(0, ret / 2, 0);
        gameObject.transform.Find("rect/bottom_Panel/ScrollViewVertical").gameObject.GetComponent<RectTransform>().sizeDelta += new Vector2(0, ret);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void showAllCY()
    {
        getData();
        displayAllCy();
    }

    List<string> m_allCyList = new List<string>();
    void getData()
    {    
        m_allCyList = DBHandler.searchCyByName("");
    }

    void displayCyList(List<string> cyList)
    {
        List<DicViewItemData> data = new List<DicViewItemData>();
        for (int i = 0; i < cyList.Count; ++i)
        {
            // Every row starts with both love flags false; no stored state is read here.
            DicViewItemData newData = default(DicViewItemData);
            newData.name = cyList[i];
            newData.bLove = false;
            newData.bItemLoveFlag = false;

            data.Add(newData);
        }
        // The controller receives the whole list in one call, so an empty result hands it an empty
        // list.
        m_SCView.GetComponent<DicViewController>().showData(data);
    }

    void displayAllCy()
    {
        displayCyList(m_allCyList);
    }

    void searchCYByName(string str)
    {
        m_cyList = DBHandler.searchCyByName(str);
        displayCyList(m_cyList);
    }

    public void OnSearchBtnClick()
    {
        // Reads the displayed text of the input's Text child and trims surrounding whitespace
        // before searching.
        string str = transform.Find("rect/top_Panel/InputField/Text").GetComponent<Text>().text.Trim();
        searchCYByName(str);
    }

    public void showDetailForCy(string cy)
    {
        Global.g_createPrefabWnd("dictionaryDetailWin").GetComponent<DictionaryDetailWin>().showDetail(cy);
    }

    public void OnBackBtn()
    {
        Destroy(this.gameObject);
    }
}
