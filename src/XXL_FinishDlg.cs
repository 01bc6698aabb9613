/*
 * Drives the end-of-level dialog. On success, init shows a prize summary and spawns one prize item
 * per collected code. It then turns the remaining time into a percentage score, grants money and
 * knowledge, saves prizes and checks whether the next level opens. initForFail only sets the fail
 * text and music. The button handlers return to the map, replay the level for a cost picked from
 * the player's balance, or open the role window. UI is located by absolute object paths under
 * Canvas, so those names must exist in the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class XXL_FinishDlg : MonoBehaviour {
    public GameObject m_prebPrizeItem;
    private List<string> m_prizeCodeList;   
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Leaving is handled by the GM_XXL component on Canvas.
    /// </summary>
    public void contiuneBtnClick() {
        GameObject.Find("Canvas").GetComponent<GM_XXL>().OnReturnClick();
    }
 

    /// <summary>
    /// Runs only from the confirmation box; it deducts 50, clears the dialog flag and reloads the
    /// level scene.
    /// </summary>
    private void againHandlerPayMoney() {
        UserData.addMoney(-50);
        Global.g_bEnableDialog = false;
        SceneManager.LoadScene("gm_xxl");
    }
    /// <summary>
    /// The new knowledge count is written straight to PlayerPrefs under role_knum.
    /// </summary>
    private void againHandlerPayKNum() {
        UserData.g_knum-=1;
        PlayerPrefs.SetInt("role_knum", UserData.g_knum);
        Global.g_bEnableDialog = false;
        SceneManager.LoadScene("gm_xxl");
    }
    private void againHandlerPayNone() {
        Global.g_bEnableDialog = false;
        SceneManager.LoadScene("gm_xxl");
    }

    /// <summary>
    /// Money is tried first, then knowledge, then a free retry; with 30 money and 2 knowledge the
    /// knowledge path is offered.
    /// </summary>
    public void OnAgainClick() {
        

        if(UserData.g_money >= 50) {
            CommonUI.showMessageBoxSure("重新来一次需要花费 50 文", againHandlerPayMoney);
        } else if(UserData.g_knum > 0) {
            CommonUI.showMessageBoxSure("你穷得连50文都没有了，重来一次需要扣除 1 点学识" , againHandlerPayKNum);
        } else {
            CommonUI.showMessageBoxSure("你没钱又没文化，好惨。赶快多学习点！", againHandlerPayNone);
        }        
    }

    private void initPrize(List<string> prizeList, List<string> gotPrizeList) {
        string showContent = "你已经收集齐全部的【宝贝】";
        // With 5 prizes and 2 collected this shows "3 remaining"; equal counts keep the
        // all-collected text.
        if(prizeList.Count - gotPrizeList.Count > 0) {
            showContent = string.Format("还剩余 {0} 件【宝贝】没有收集到", prizeList.Count - gotPrizeList.Count);
        }

        GameObject.Find("Canvas/FINISH_DLG/prize_show/memo").GetComponent<Text>().text = showContent;

        if(gotPrizeList.Count > 0) {
            string knumTxt = string.Format("学识+{0}", gotPrizeList.Count);
            GameObject.Find("Canvas/FINISH_DLG/prize_show/prizeText").GetComponent<Text>().text = knumTxt;
        } else if(gotPrizeList.Count <= 0) {
            GameObject.Find("Canvas/FINISH_DLG/prize_show/Text").GetComponent<Text>().text = "你成功收集了所要求的成语精灵，脸上露出得意的神色。";
            GameObject.Find("Canvas/FINISH_DLG/prize_show/prizeText").GetComponent<Text>().text = "";
            return;
        }
        // Keeps the caller's list itself, not a copy.
        m_prizeCodeList = gotPrizeList;
        for(int i = 0; i < m_prizeCodeList.Count; i++) {
            string prizeCode = m_prizeCodeList[i];

            GameObject goPrizeItem = GameObject.Instantiate(m_prebPrizeItem);
            goPrizeItem.transform.SetParent(GameObject.Find("Canvas/FINISH_DLG/prize_show").transform);
            goPrizeItem.transform.localScale = new Vector3(1f, 1f, 1f);
            // Items are placed in a row 200 units apart, starting at x 0.
            goPrizeItem.transform.localPosition = new Vector3(200 * i, -10, 0);
            goPrizeItem.GetComponent<PrizeItem>().init(prizeCode, true);
        }
    }

    public void init(List<string> prizeList, List<string> gotPrizeList, int remainTime) {

        initPrize(prizeList, gotPrizeList);

        int allTime = GameObject.Find("Canvas").GetComponent<GM_XXL>().m_allTime;
        // Clamping keeps an overrun from producing a negative score.
        if(remainTime < 0) {
            remainTime = 0;
        }
       
        // Float math then truncation: 45 of 90 seconds gives 50, and 30 of 90 gives 33.
        int score = (int)(100f * remainTime / allTime);
        string effect = string.Format("{0}%", score);
        // The percentage shown is also the money paid out.
        UserData.addMoney(score);
        // One point for finishing plus one per prize, so 2 prizes give 3 points while the text
        // shows +2.
        UserData.addKnum(gotPrizeList.Count + 1);
        UserData.savePrize(prizeList, gotPrizeList, UserData.g_currChapter, UserData.g_currLevel);

        //按成功处理
        UserData.checkEnableNextLevel(UserData.g_currChapter, UserData.g_currLevel);

        // jingli_txt shows the percentage and jiangli_txt the raw money amount.
        GameObject.Find("Canvas/FINISH_DLG/data_show/jingli_txt").GetComponent<Text>().text = effect;
        GameObject.Find("Canvas/FINISH_DLG/data_show/jiangli_txt").GetComponent<Text>().text = score.ToString();
        Global.g_playBGMusic("finish_bg", 1f);
    }

    /// <summary>
    /// The fail path grants and saves nothing.
    /// </summary>
    public void initForFail() {        
        GameObject.Find("Canvas/FAIL_DLG/prize_show/Text").GetComponent<Text>().text = "<color=#2680F1>叶公</color>一脸鄙夷的看着你，你恨不得钻到地缝里去。。。继续努力吧。";
        Global.g_playBGMusic("finish_bg", 1f);
    }

    public void OnRoleBtn() {
        Global.g_createPrefabWnd("roleWindow").GetComponent<RoleWindow>().updateInfo();
        Global.g_playSound("btn_click");
    }
}
