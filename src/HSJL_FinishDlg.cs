/*
 * End-of-level dialog. init pays the reward, saves prizes, checks the next level, fills the result
 * texts and spawns prize items. The buttons continue through GM_HSJL on the Canvas, reload
 * "gm_hsjl" after a confirmation that may cost money or knum, list the related ChengYu, or open
 * the role window.
 */
using System.Collections.Generic;
using ReuseScroller;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HSJL_FinishDlg : MonoBehaviour
{
    public GameObject m_prebPrizeItem;

    /// <summary>
    /// Set only by initPrize when at least one prize was got, otherwise null.
    /// </summary>
    private List<string> m_prizeCodeList; // 收集的奖励列表

    /// <summary>
    /// Starts empty, so showFinishCYList works before init; init replaces it with the caller's list
    /// reference.
    /// </summary>
    private List<string> m_relateCYList = new List<string>();

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void contiuneBtnClick()
    {
        var currCanvas = GameObject.Find("Canvas");
        currCanvas.GetComponent<GM_HSJL>().OnReturnClick();
    }

    private void againHandlerPayMoney()
    {
        // Charges the same 50 that OnAgainClick requires before choosing this handler.
        UserData.addMoney(-50);
        Global.g_bEnableDialog = false;
        SceneManager.LoadScene("gm_hsjl");
    }

    private void againHandlerPayKNum()
    {
        // Stores the decremented count under "role_knum" so it persists.
        UserData.g_knum--;
        PlayerPrefs.SetInt("role_knum", UserData.g_knum);
        Global.g_bEnableDialog = false;
        SceneManager.LoadScene("gm_hsjl");
    }

    private void againHandlerPayNone()
    {
        Global.g_bEnableDialog = false;
        SceneManager.LoadScene("gm_hsjl");
    }

    public void OnAgainClick()
    {
        // Money is tried first, then knum, then a free retry. Example: 30 money and 2 knum gives
        // the knum message.
        if (UserData.g_money >= 50)
            CommonUI.showMessageBoxSure("重新来一次需要花费 50 文", againHandlerPayMoney);
        else if (UserData.g_knum > 0)
            CommonUI.showMessageBoxSure("你穷得连50文都没有了，重来一次需要扣除 1 点学识", againHandlerPayKNum);
        else
            CommonUI.showMessageBoxSure("你没钱又没文化，好惨。赶快多学习点！", againHandlerPayNone);
    }

    public void showFinishCYList()
    {
        var dlgContainer = GameObject.Find("Canvas/RelatedCYList_DLG");
        // Reuses an existing dialog under Canvas; a new one is renamed so this Find matches it
        // next time.
        if (dlgContainer == null)
        {
            dlgContainer = Instantiate(Resources.Load("prefabs/RelatedCYList_DLG") as GameObject);
            dlgContainer.name = "RelatedCYList_DLG";
            dlgContainer.transform.parent = GameObject.Find("Canvas").transform;
            dlgContainer.transform.localScale = Vector3.one;
        }

        var dataList = new List<DicViewItemData>();
        for (var i = 0; i < m_relateCYList.Count; i++)
        {
            var itemData = new DicViewItemData();
            itemData.name = m_relateCYList[i];
            itemData.bItemLoveFlag = true;
            // Marks whether the ChengYu is already in the player's own book.
            itemData.bLove = UserDBHandler.bExistInMyCyBook(itemData.name);
            dataList.Add(itemData);
        }

        var relatedCYListDLG = dlgContainer.GetComponent<RelatedCYListDLG>();
        dlgContainer.transform.localPosition = Vector3.zero;
        relatedCYListDLG.displayCyList(dataList);
    }

    public void OnRoleBtn()
    {
        Global.g_createPrefabWnd("roleWindow").GetComponent<RoleWindow>().updateInfo();
        Global.g_playSound("btn_click");
    }

    public void init(List<string> relateCYList, List<string> prizeList, List<string> gotPrizeList, int remainTime)
    {
        m_relateCYList = relateCYList;

        initPrize(prizeList, gotPrizeList);

        // The money reward equals remainTime, and knum gains the got-prize count plus one.
        // Example: 40 remaining with 2 prizes gives 40 money and 3 knum.
        var money = remainTime;

        UserData.addMoney(money);
        UserData.addKnum(gotPrizeList.Count + 1);
        UserData.savePrize(prizeList, gotPrizeList, UserData.g_currChapter, UserData.g_currLevel);
        UserData.checkEnableNextLevel(UserData.g_currChapter, UserData.g_currLevel);

        // Both labels show the same number, because money equals remainTime.
        GameObject.Find("Canvas/FINISH_DLG/data_show/jingli_txt").GetComponent<Text>().text = remainTime.ToString();
        GameObject.Find("Canvas/FINISH_DLG/data_show/jiangli_txt").GetComponent<Text>().text = money.ToString();

        Global.g_playBGMusic("finish_bg", 1f);
    }

    private void initPrize(List<string> prizeList, List<string> gotPrizeList)
    {
        var memo = "你已经收集齐全部的【宝贝】";
        // Example: 5 prizes with 3 got gives a remainder of 2; zero or less keeps the
        // all-collected text.
        if (prizeList.Count - gotPrizeList.Count > 0)
            memo = string.Format("还剩余 {0} 件【宝贝】没有收集到", prizeList.Count - gotPrizeList.Count);

        GameObject.Find("Canvas/FINISH_DLG/prize_show/memo").GetComponent<Text>().text = memo;

        // With nothing collected, the text tells a level with no prizes apart from one whose
        // prizes were missed, and no items are spawned.
        if (gotPrizeList.Count <= 0)
        {
            if (prizeList.Count == 0)
                GameObject.Find("Canvas/FINISH_DLG/prize_show/Text").GetComponent<Text>().text =
                    "你长舒了一口气，似乎心中的自信又增加了几分。";
            else
                GameObject.Find("Canvas/FINISH_DLG/prize_show/Text").GetComponent<Text>().text =
                    "很遗憾，解谜速度需要加快，什么东西也没有发现。。。";
            return;
        }

        m_prizeCodeList = gotPrizeList;


        for (var i = 0; i < m_prizeCodeList.Count; i++)
        {
            var prizeCode = m_prizeCodeList[i];
            GameObject prizeItem = Instantiate(m_prebPrizeItem);
            prizeItem.transform.SetParent(GameObject.Find("Canvas/FINISH_DLG/prize_show").transform);
            prizeItem.transform.localScale = new Vector3(1, 1, 1);
            // Items are placed 200 units apart from x = 0, so the third sits at x = 400.
            prizeItem.transform.localPosition = new Vector3(200 * i, -10, 0);
            prizeItem.GetComponent<PrizeItem>().init(prizeCode, true);
        }
    }
}
