/*
 * Fills in and drives the end-of-level dialog. init stores the related list, writes the prize
 * summary and spawns one prize item per collected prize, turns the remaining time into a
 * percentage that is shown and added as money, then saves progress. initForFail only stores the
 * related list. showFinishCYList reads that list, so one of the two must run first. OnAgainClick
 * picks what a retry costs and reloads the gm_lx scene once the player confirms.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LX_FinishDlg : MonoBehaviour {

	public GameObject m_prebPrizeItem;

    private string[] m_relateCYList;

    private List<string> m_prizeCodeList;

    // Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void initForFail(string[] relateCYList)
    {
        m_relateCYList = relateCYList;
    }

	public void init(string[] relateCYList, List<string> prizeList, List<string> gotPrizeList, int remainTime){
        // 相关成语
        m_relateCYList = relateCYList;

        // 文字描述
        initPrize(prizeList, gotPrizeList);

        // The total comes from the GM_LX component on Canvas and is the divisor for the percentage
        // below.
        int totalTime = GameObject.Find("Canvas").GetComponent<GM_LX>().m_allTime;
        // Negative remaining time is clamped to 0, so the percentage and the money added are never
        // negative.
        if (remainTime < 0)
        {
            remainTime = 0;
        }
        // Float math, then truncation: 30 remaining of 120 total gives 25, shown as "25%" and
        // added as 25 money.
        int jingLi = (int)(100f * remainTime / totalTime);
        string jingLiStr = string.Format("{0}%", jingLi);

        // 保存现金
        UserData.addMoney(jingLi);
        // Adds the number of collected prizes plus one, so 2 prizes collected adds 3.
        UserData.addKnum(gotPrizeList.Count + 1);

        UserData.savePrize(prizeList, gotPrizeList, UserData.g_currChapter, UserData.g_currLevel);

        // 通知开放后续关卡
        UserData.checkEnableNextLevel(UserData.g_currChapter, UserData.g_currLevel);

        //通过经历
        GameObject.Find("Canvas/FINISH_DLG/data_show/jingli_txt").GetComponent<Text>().text = jingLiStr;

        // 获得奖励
        GameObject.Find("Canvas/FINISH_DLG/data_show/jiangli_txt").GetComponent<Text>().text = jingLi.ToString();

        Global.g_playBGMusic("finish_bg", 1);
	}

    private void initPrize(List<string> prizeList, List<string> gotPrizeList)
    {
        string memoStr = "你已经收集齐全部的【宝贝】";
        // With 5 prizes and 2 collected, the memo reads that 3 are left. With none left, the
        // default text stays.
        if (prizeList.Count - gotPrizeList.Count > 0)
        {
            memoStr = string.Format("还剩余 {0} 件【宝贝】没有收集到", prizeList.Count - gotPrizeList.Count);
        }

        GameObject.Find("Canvas/FINISH_DLG/prize_show/memo").GetComponent<Text>().text = memoStr;

        // With nothing collected, the Text line is replaced, prizeText is cleared and the method
        // returns before any item is spawned.
        if (gotPrizeList.Count > 0)
        {
            string prizeText = string.Format("学识+{0}", gotPrizeList.Count);
            GameObject.Find("Canvas/FINISH_DLG/prize_show/prizeText").GetComponent<Text>().text = prizeText;
        }
        else
        {
            if (gotPrizeList.Count <= 0)
            {
                GameObject.Find("Canvas/FINISH_DLG/prize_show/Text").GetComponent<Text>().text = "终于过了桥，你庆幸地松了一口气。";
                GameObject.Find("Canvas/FINISH_DLG/prize_show/prizeText").GetComponent<Text>().text = "";
                return;
            }
        }

        // Keeps the same list object that the caller passed in.
        m_prizeCodeList = gotPrizeList;

        for (int i = 0; i < m_prizeCodeList.Count; i++)
        {
            string prizeCode = m_prizeCodeList[i];

            GameObject itemObject = GameObject.Instantiate(m_prebPrizeItem);
            itemObject.transform.SetParent(GameObject.Find("Canvas/FINISH_DLG/prize_show").transform);
            itemObject.transform.localScale = new Vector3(1f, 1f, 1f);
            // Items sit 200 units apart along x, so the third item (i = 2) is at x = 400.
            itemObject.transform.localPosition = new Vector3(200 * i, -10, 0);

            itemObject.GetComponent<PrizeItem>().init(prizeCode, true);
        }
    }

    public void contiuneBtnClick()
    {
        GameObject.Find("Canvas").GetComponent<GM_LX>().OnReturnClick();
    }

    private void againHandlerPayMoney()
    {
        UserData.addMoney(-50);

        Global.g_bEnableDialog = false;
        SceneManager.LoadScene("gm_lx");
    }
    private void againHandlerPayKNum()
    {
        // Lowers the in-memory knum and writes it to PlayerPrefs under "role_knum".
        UserData.g_knum--;
        PlayerPrefs.SetInt("role_knum", UserData.g_knum);

        Global.g_bEnableDialog = false;
        SceneManager.LoadScene("gm_lx");
    }
    private void againHandlerPayNone()
    {
        // Every retry handler clears Global.g_bEnableDialog before loading gm_lx.
        Global.g_bEnableDialog = false;
        SceneManager.LoadScene("gm_lx");
    }

    public void OnAgainClick()
    {
        // Money is checked first. Knum is spent only when money is under 50, and with neither the
        // retry is free. Each choice passes its own handler to the confirm box.
        if (UserData.g_money >= 50)
        {
            CommonUI.showMessageBoxSure("重新来一次需要花费 50 文", new MessageBoxHandler(againHandlerPayMoney));
            return;
        }
        else if (UserData.g_knum > 0)
        {
            CommonUI.showMessageBoxSure("你穷得连50文都没有了，重来一次需要扣除 1 点学识", new MessageBoxHandler(againHandlerPayKNum));
            return;
        }
        else
        {
            CommonUI.showMessageBoxSure("你没钱又没文化，好惨。赶快多学习点！", new MessageBoxHandler(againHandlerPayNone));
            return;
        }
    }

    public void showFinishCYList()
    {
        // Reuses an existing dialog. Otherwise it loads one from Resources and renames it so this
        // Find matches it next time.
        GameObject g = GameObject.Find("Canvas/RelatedCYList_DLG");

        if (g == null)
        {
            g = Instantiate(Resources.Load("prefabs/RelatedCYList_DLG") as GameObject);

            g.name = "RelatedCYList_DLG";

            // 挂载
            g.transform.parent = GameObject.Find("Canvas").transform;
            g.transform.localScale = Vector3.one;
        }

        List<ReuseScroller.DicViewItemData> tabels = new List<ReuseScroller.DicViewItemData>();
        // Throws if m_relateCYList was never set by init or initForFail.
        for (int i = 0; i < m_relateCYList.Length; i++)
        {
            // Entries equal to "无" are left out of the shown list.
            if (m_relateCYList[i] == "无")
            {
                continue;
            }

            ReuseScroller.DicViewItemData dicData = new ReuseScroller.DicViewItemData();
            dicData.name = m_relateCYList[i];

            dicData.bItemLoveFlag = true;
            // The love mark comes from whether the name already exists in the user's book.
            dicData.bLove = UserDBHandler.bExistInMyCyBook(dicData.name);

            tabels.Add(dicData);
        }

        RelatedCYListDLG relateCYList = g.GetComponent<RelatedCYListDLG>();

        // 显示正确的位置
        g.transform.localPosition = Vector3.zero;

        relateCYList.displayCyList(tabels);
    }

    public void OnRoleBtn()
    {
        Global.g_createPrefabWnd("roleWindow").GetComponent<RoleWindow>().updateInfo();
        Global.g_playSound("btn_click");
    }

}
