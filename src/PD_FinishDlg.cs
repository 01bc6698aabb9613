/*
 * The end-of-level dialog for the gm_pd scene. init turns the remaining time into a percentage
 * reward, grants knowledge points, saves the collected prizes and unlocks the next level, while
 * initPrize fills the prize row with PrizeItem instances. The button handlers leave through GM_PD,
 * replay the level at a cost chosen from the player's money or knowledge, list the level's answers
 * in a reusable dialog, or open the role window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using DG.Tweening;
using Newtonsoft.Json;

public class PD_FinishDlg : MonoBehaviour
{
    public GameObject m_prebPrizeItem;
    List<string> m_prizeCodeList;
    void Start ()
    {
        
    }

    void Update ()
    {
        
    }

    /// <summary>
    /// Call once when the level ends. prizeList is every prize of the level, and gotPrizeList holds
    /// the ones that were collected.
    /// </summary>
    public void init(List<string> prizeList, List<string> gotPrizeList, int remainTime)
    {
        initPrize(prizeList, gotPrizeList);

        // 计算奖励经验
        int tAllTime = GameObject.Find("Canvas").GetComponent<GM_PD>().m_allTime;
        if (remainTime < 0)
            remainTime = 0;
        // Reward is the share of time left. For example, 30 s remaining out of 120 s gives 25,
        // which is shown as "25%" and added to money. A negative remainTime is first raised to 0,
        // so the reward is never negative.
        int jingLi = (int)(100.0f * remainTime / tAllTime);
        string tExpStr = string.Format("{0}%", jingLi);

        UserData.addMoney(jingLi);

        // 增加学识
        UserData.addKnum(gotPrizeList.Count + 1);

        // 1.保存领取的奖励物品
        UserData.savePrize(prizeList, gotPrizeList, UserData.g_currChapter, UserData.g_currLevel);

        // 2.判断是否开放下一关
        UserData.checkEnableNextLevel(UserData.g_currChapter, UserData.g_currLevel);

        GameObject.Find("Canvas/FINISH_DLG/data_show/jingli_txt").GetComponent<Text>().text = tExpStr;
        GameObject.Find("Canvas/FINISH_DLG/data_show/jiangli_txt").GetComponent<Text>().text = jingLi.ToString();

        Global.g_playBGMusic("finish_bg", 1f);
    }

    private void initPrize(List<string> prizeList, List<string> gotPrizeList)
    {
        string memoStr = "本小关全部【宝贝】已找到";
        if (prizeList.Count - gotPrizeList.Count > 0)
        {
            memoStr = string.Format("还剩余 {0} 件【宝贝】没有收集到", prizeList.Count - gotPrizeList.Count);
        }
        GameObject.Find("Canvas/FINISH_DLG/prize_show/memo").GetComponent<Text>().text = memoStr;

        // When nothing was collected, the method sets the empty message and returns before any
        // prize items are created.
        if( gotPrizeList.Count > 0 )
        {
            string tstr = string.Format("学识+{0}", gotPrizeList.Count);
            GameObject.Find("Canvas/FINISH_DLG/prize_show/prizeText").GetComponent<Text>().text = tstr;
        }
        else if (gotPrizeList.Count <= 0)
        {
            GameObject.Find("Canvas/FINISH_DLG/prize_show/Text").GetComponent<Text>().text = "很遗憾，什么东西也没有发现。。。";
            GameObject.Find("Canvas/FINISH_DLG/prize_show/prizeText").GetComponent<Text>().text = "";
            return;
        }

        m_prizeCodeList = gotPrizeList;
        for (int i = 0; i < m_prizeCodeList.Count; ++i)
        {
            string tCode = m_prizeCodeList[i];
            GameObject tPrize = Instantiate(m_prebPrizeItem);
            tPrize.transform.SetParent(GameObject.Find("Canvas/FINISH_DLG/prize_show").transform);
            tPrize.transform.localScale = new Vector3(1,1,1);
            // Items are laid out in a row 200 units apart, starting at x = 0 within prize_show.
            tPrize.transform.localPosition = new Vector3( i * 200, -10, 0);

            // Passing true lets the first click on each item grant one extra knowledge point.
            tPrize.GetComponent<PrizeItem>().init(tCode, true);
        }
    }

    public void contiuneBtnClick()
    {
        GameObject.Find("Canvas").GetComponent<GM_PD>().OnReturnClick();
    }

    void againHandlerPayMoney()
    {
        UserData.addMoney(-50);
        Global.g_bEnableDialog = false;
        SceneManager.LoadScene("gm_pd");
    }

    void againHandlerPayKNum()
    {
        // The knowledge count is changed and saved to PlayerPrefs directly, under the key
        // "role_knum".
        UserData.g_knum -= 1;
        PlayerPrefs.SetInt("role_knum", UserData.g_knum);
        Global.g_bEnableDialog = false;
        SceneManager.LoadScene("gm_pd");
    }

    void againHandlerPayNone()
    {
        Global.g_bEnableDialog = false;
        SceneManager.LoadScene("gm_pd");
    }

    /// <summary>
    /// The cost of a replay is chosen in order. 50 money when the player has at least 50. Otherwise
    /// 1 knowledge point when there is any. Otherwise the replay is free. Each path reloads gm_pd
    /// after confirmation.
    /// </summary>
    public void OnAgainClick()
    {
        if (UserData.g_money >= 50)
        {
            CommonUI.showMessageBoxSure("重新来一次需要花费 50 文", againHandlerPayMoney);
        }
        else if (UserData.g_knum > 0)
        {
            CommonUI.showMessageBoxSure("你穷得连50文都没有了，重来一次需要扣除 1 点学识", againHandlerPayKNum);
        }
        else
        {
            CommonUI.showMessageBoxSure("你没钱又没文化，好惨。赶快多学习点！", againHandlerPayNone);
        }
    }

    public void showFinishCYList()
    {
        // Reuses an existing dialog under the canvas, and loads the prefab only when none is
        // found.
        GameObject tDLG = GameObject.Find("Canvas/RelatedCYList_DLG");
        if (tDLG == null)
        {
            tDLG = GameObject.Instantiate(Resources.Load("prefabs/RelatedCYList_DLG") as GameObject);
            tDLG.name = "RelatedCYList_DLG";
            tDLG.transform.parent = GameObject.Find("Canvas").transform;
            tDLG.transform.localScale = Vector3.one;
        }
        List<ReuseScroller.DicViewItemData> tDatas = new List<ReuseScroller.DicViewItemData>();
        GM_PD tGM = GameObject.Find("Canvas").GetComponent<GM_PD>();
        ReuseScroller.DicViewItemData tmpData;
        for (int i = 0; i < tGM.m_allTimuList.Count; ++i)
        {
            // Confuse items are decoys, so only real answers are listed. Each answer is flagged
            // with whether it is already in the player's saved book.
            if (!tGM.m_allTimuList[i].m_bConfuse)
            {
                tmpData = new ReuseScroller.DicViewItemData();
                tmpData.name = tGM.m_allTimuList[i].m_answer;
                tmpData.bItemLoveFlag = true;
                tmpData.bLove = UserDBHandler.bExistInMyCyBook(tmpData.name);
                tDatas.Add(tmpData);
            }
        }
        RelatedCYListDLG tRelateCY = tDLG.GetComponent<RelatedCYListDLG>();
        tDLG.transform.localPosition = Vector3.zero;
        tRelateCY.displayCyList(tDatas);
    }

    public void OnRoleBtn()
    {
        Global.g_createPrefabWnd("roleWindow").GetComponent<RoleWindow>().updateInfo();
        Global.g_playSound("btn_click");
    }
}
