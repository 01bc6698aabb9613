/*
 * Finishing dialog for the gm_jl level. The caller passes the level's results to init, which fills
 * in the reward and prize texts, credits money and knum, and saves progress for the current
 * chapter and level. The buttons then continue through GM_JL, replay the scene at a cost chosen by
 * OnAgainClick, open the role window, or list the related names kept from init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class JL_FinishDlg : MonoBehaviour
{
    /// <summary>
    /// Prefab that initPrize clones once for each collected prize code.
    /// </summary>
    public GameObject m_prebPrizeItem;

    private List<string> m_prizeCodeList;

    /// <summary>
    /// Filled by init and read by showFinishCYList. Starts empty, so showing the list before init
    /// gives an empty dialog.
    /// </summary>
    private List<string> m_relateCYList = new List<string>();

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void contiuneBtnClick()
    {
        // Looks up the object named "GameManager" by name, so it must exist in the scene.
        GameObject.Find("GameManager").GetComponent<GM_JL>().OnReturnClick();
    }

    private void againHandlerPayMoney()
    {
        UserData.addMoney(-50);
        Global.g_bEnableDialog = false;
        UnityEngine.SceneManagement.SceneManager.LoadScene("gm_jl");
    }

    private void againHandlerPayKNum()
    {
        UserData.g_knum--;
        // Writes the new count to PlayerPrefs straight away, under the key "role_knum".
        PlayerPrefs.SetInt("role_knum", UserData.g_knum);
        Global.g_bEnableDialog = false;
        UnityEngine.SceneManagement.SceneManager.LoadScene("gm_jl");
    }

    private void againHandlerPayNone()
    {
        Global.g_bEnableDialog = false;
        UnityEngine.SceneManagement.SceneManager.LoadScene("gm_jl");
    }

    /// <summary>
    /// Costs are checked in priority order. A player with exactly 50 money pays money even if they
    /// also have knum. Knum is charged only below 50 money, and a replay is free when both run out.
    /// </summary>
    public void OnAgainClick()
    {
        if (UserData.g_money >= 50)
        {
            CommonUI.showMessageBoxSure("重新来一次需要花费 50 文", againHandlerPayMoney);
            return;
        }

        if (UserData.g_knum > 0)
        {
            CommonUI.showMessageBoxSure("你穷得连50文都没有了，重来一次需要扣除 1 点学识", againHandlerPayKNum);
            return;
        }

        CommonUI.showMessageBoxSure("你没钱又没文化，好惨。赶快多学习点！", againHandlerPayNone);
    }

    /// <summary>
    /// The reward is 100 minus 10 per false answer, floored at 0. For example, falseNum 3 gives 70
    /// and the text "100-3x10=70". falseNum 12 gives the text "100-12x10=0".
    /// </summary>
    public void init(List<string> relateCYList, List<string> prizeList, List<string> gotPrizeList, int falseNum)
    {
        m_relateCYList = relateCYList;

        initPrize(prizeList, gotPrizeList);

        int prize = 100 - falseNum * 10;
        if (prize < 0)
            prize = 0;

        string prizeText = $"100-{falseNum}x10={prize}";

        GameObject.Find("Canvas/FINISH_DLG/data_show/falseNum/v").GetComponent<Text>().text = falseNum.ToString();
        GameObject.Find("Canvas/FINISH_DLG/data_show/prize/v").GetComponent<Text>().text = prizeText;

        UserData.addMoney(prize);
        // Knum gains one more than the number of collected prizes, so collecting 2 prizes gives 3.
        UserData.addKnum(gotPrizeList.Count + 1);
        // Both calls use the chapter and level held in UserData at the time init runs.
        UserData.savePrize(prizeList, gotPrizeList, UserData.g_currChapter, UserData.g_currLevel);
        UserData.checkEnableNextLevel(UserData.g_currChapter, UserData.g_currLevel);

        //背景音乐
        Global.g_playBGMusic("finish_bg", 1);
    }

    private void initPrize(List<string> prizeList, List<string> gotPrizeList)
    {
        string memoText = "你已经收集齐全部的【宝贝】";
        // Counts only, so a negative gap, with more collected than listed, is treated as all
        // collected.
        int missingCount = prizeList.Count - gotPrizeList.Count;
        if (missingCount > 0)
        {
            memoText = string.Format("还剩余 {0} 件【宝贝】没有收集到", missingCount);
        }

        GameObject.Find("Canvas/FINISH_DLG/prize_show/memo").GetComponent<Text>().text = memoText;

        // With no collected prizes, the method sets the alternate text and returns early. In that
        // case m_prizeCodeList stays unassigned and no items are created.
        if (gotPrizeList.Count > 0)
        {
            //标题
            string prizeText = string.Format("<color=#ff4060>学识+{0}</color>", gotPrizeList.Count);
            GameObject.Find("Canvas/FINISH_DLG/prize_show/prizeText").GetComponent<Text>().text = prizeText;
        }
        else if (gotPrizeList.Count <= 0)
        {
            GameObject.Find("Canvas/FINISH_DLG/prize_show/Text").GetComponent<Text>().text = "你成功复活了神龙，心情大好。";
            GameObject.Find("Canvas/FINISH_DLG/prize_show/prizeText").GetComponent<Text>().text = "";
            return;
        }

        m_prizeCodeList = gotPrizeList;

        for (int i = 0; i < m_prizeCodeList.Count; i++)
        {
            string code = m_prizeCodeList[i];
            GameObject prizeItem = Instantiate(m_prebPrizeItem);
            prizeItem.transform.SetParent(GameObject.Find("Canvas/FINISH_DLG/prize_show").transform);
            prizeItem.transform.localScale = new Vector3(1, 1, 1);
            // Items sit 200 units apart along x, so the third item (i = 2) sits at x = 400.
            prizeItem.transform.localPosition = new Vector3(200 * i, -10f, 0);
            prizeItem.GetComponent<PrizeItem>().init(code, true);
        }

    }

    public void OnRoleBtn()
    {
        Global.g_createPrefabWnd("roleWindow").GetComponent<RoleWindow>().updateInfo();
        Global.g_playSound("btn_click");
    }

    public void showFinishCYList()
    {
        // Reuses the dialog if one is already under Canvas. Otherwise it loads it from Resources
        // and renames it so that this Find matches on later calls.
        GameObject dlgGo = GameObject.Find("Canvas/RelatedCYList_DLG");

        if (dlgGo == null)
        {
            var prefab = Resources.Load("prefabs/RelatedCYList_DLG") as GameObject;
            dlgGo = GameObject.Instantiate(prefab);
            dlgGo.name = "RelatedCYList_DLG";
            dlgGo.transform.parent = GameObject.Find("Canvas").transform;
            dlgGo.transform.localScale = Vector3.one;
        }

        List<ReuseScroller.DicViewItemData> cyList = new List<ReuseScroller.DicViewItemData>();
        for (int i = 0; i < m_relateCYList.Count; i++)
        {
            ReuseScroller.DicViewItemData cyItemData = new ReuseScroller.DicViewItemData();
            cyItemData.name = m_relateCYList[i];
            cyItemData.bItemLoveFlag = true;
            // Marks each name that UserDBHandler reports is already in the player's book.
            cyItemData.bLove = UserDBHandler.bExistInMyCyBook(cyItemData.name);
            cyList.Add(cyItemData);
        }

        var cyScroller = dlgGo.GetComponent<RelatedCYListDLG>();
        dlgGo.transform.localPosition = Vector3.zero;
        cyScroller.displayCyList(cyList);
    }
}
