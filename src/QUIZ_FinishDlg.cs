/*
 * Result dialog for the quiz level, in a success form and a fail form. GM_QUIZ calls init after
 * the last correct answer. init pays money by the share of time left and knowledge for each prize
 * plus one, saves the level record, may unlock the next level and shows the character's reaction.
 * initForFail only writes the character's reaction. Continue leads to chapter select once the
 * chapter's last level is reached and otherwise back to level select, while Again reloads gm_quiz
 * with the story dialog off after a confirmed charge.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using ReuseScroller;

public class QUIZ_FinishDlg : MonoBehaviour {

	List<string> m_relateCYList = new List<string>();
	public GameObject m_prebPrizeItem;

	List<string> m_prizeCodeList;

	void Start () {
    }
	
	// Update is called once per frame
	void Update () {
    }

	void nextChapter()
	{
		SceneManager.LoadScene ("SelectChapter");
    }
	public void contiuneBtnClick()
	{
		// g_currChapter counts from 1, hence the -1; if a chapter's entry is 6, finishing level 6
		// leads, after confirmation, to chapter select.
		if (UserData.g_currLevel >= UserData.g_chapterPassNumArr[UserData.g_currChapter - 1]) {
			CommonUI.showMessageBoxSure("恭喜你已经完成本章所有关卡，即将进入下一章节",nextChapter);
		}else{
			GameObject canvasObj = GameObject.Find ("Canvas");
			GM_QUIZ quiz_gm = canvasObj.GetComponent<GM_QUIZ> ();
			quiz_gm.OnReturnClick ();
		}
	}

	void againHandlerPayMoney()
	{
		UserData.addMoney (-50);
		// With the flag off, GM_QUIZ.Start skips the NPC dialog and starts the questions at once.
		Global.g_bEnableDialog = false;
		SceneManager.LoadScene ("gm_quiz");
	}

	void againHandlerPayKNum()
	{
		UserData.g_knum--;
		PlayerPrefs.SetInt ("role_knum", UserData.g_knum);
		Global.g_bEnableDialog = false;
		SceneManager.LoadScene ("gm_quiz");
    }
	void againHandlerPayNone()
	{
		Global.g_bEnableDialog = false;
		SceneManager.LoadScene ("gm_quiz");
    }

    public void OnAgainClick()
	{
		// The cost is chosen in order: 50 money, else one knowledge point, else free; nothing is
		// taken until the player confirms.
		if (UserData.g_money >= 50) { //扣金钱
			CommonUI.showMessageBoxSure ("重新来一次需要花费 50 文",againHandlerPayMoney);
		}else if(UserData.g_knum > 0){ //扣知识
			CommonUI.showMessageBoxSure ("你穷得连50文都没有了，重来一次需要扣除 1 点学识",againHandlerPayKNum);
		}else{ //都没有
			CommonUI.showMessageBoxSure ("你没钱又没文化，好惨。赶快多学习点！", againHandlerPayNone);
		}
	}

	public void initForFail(string people)
	{
		// The name is wrapped in a rich-text colour tag and bracket marks ahead of the message.
		people = "<color=#548B54>【" + people + "】</color>";
		GameObject.Find("Canvas/FAIL_DLG/prize_show/Text").GetComponent<Text>().text = people + "略带失望的看着你，眼里满是鼓励的表情。";
	}

	public void init(string people, List<string> relateCYList, List<string> prizeList,List<string> gotPrizeList, int remainTime)
	{
		m_relateCYList = relateCYList;
		people = "<color=#548B54>【" + people + "】</color>";
		initPrize (prizeList, gotPrizeList);
		int allTime = GameObject.Find ("Canvas").GetComponent<GM_QUIZ> ().m_allTime;
		// Negative seconds count as zero, so the payout is never negative.
		if (remainTime < 0) {
			remainTime = 0;
		}
		// Percentage of time left: 50 of 200 seconds gives (int)(100 * 50 / 200) = 25 money and
		// the text "25%".
		int jiangLiMoney = (int)(100.0f * remainTime / allTime);
		string str = string.Format ("{0}%", jiangLiMoney);
		UserData.addMoney (jiangLiMoney);
		// Knowledge is one point for each obtained prize plus one; no prizes still gives 1.
		UserData.addKnum (gotPrizeList.Count+1);
		//保存当前关的记录。
		UserData.savePrize (prizeList, gotPrizeList, UserData.g_currChapter, UserData.g_currLevel);
		//判断是否需要开启下一关
		UserData.checkEnableNextLevel (UserData.g_currChapter, UserData.g_currLevel);
		string word = "很欣赏你的才华，递给你一样东西。";
		// The reaction line depends only on whether any prize was obtained.
		if (gotPrizeList.Count == 0) {
			word = "向你投来赞许的目光。";
        }
		// Written after initPrize, so this line replaces whatever initPrize put on the same Text.
		GameObject.Find("Canvas/FINISH_DLG/prize_show/Text").GetComponent<Text>().text = people + word;
		GameObject.Find("Canvas/FINISH_DLG/data_show/jingli_txt").GetComponent<Text>().text = str;
		GameObject.Find("Canvas/FINISH_DLG/data_show/jiangli_txt").GetComponent<Text>().text = jiangLiMoney.ToString();
    }

	void initPrize(List<string> prizeList, List<string> gotPrizeList)
	{
		//标题
		string title = "你已经收集齐全部的【宝贝】";
		// The title counts prizes not obtained, for example 4 listed and 1 obtained gives 3.
		if (prizeList.Count - gotPrizeList.Count > 0) {
			title = string.Format("还剩余 {0} 件【宝贝】没有收集到", prizeList.Count - gotPrizeList.Count);
		} 
		GameObject.Find("Canvas/FINISH_DLG/prize_show/memo").GetComponent<Text>().text = title;

		// With no prizes, the texts are set and the method returns before any item is spawned.
		if (gotPrizeList.Count > 0) {
			string prizeStr = string.Format("学识+{0}", gotPrizeList.Count);
			GameObject.Find("Canvas/FINISH_DLG/prize_show/prizeText").GetComponent<Text>().text = prizeStr;
		}else if(gotPrizeList.Count <= 0){
			//没有获得任何东西

			GameObject.Find("Canvas/FINISH_DLG/prize_show/Text").GetComponent<Text>().text = "很遗憾，什么东西也没有发现。。。";
			GameObject.Find("Canvas/FINISH_DLG/prize_show/prizeText").GetComponent<Text>().text = "";
			return;
		}
		m_prizeCodeList = gotPrizeList;
		for (int i = 0; i< m_prizeCodeList.Count; ++i) {
			string prizeCode = m_prizeCodeList[i];
			GameObject newItem = GameObject.Instantiate (m_prebPrizeItem);
			newItem.transform.SetParent (GameObject.Find("Canvas/FINISH_DLG/prize_show").transform);
			newItem.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
			// Items sit in one row 200 units apart at y = -10, so the second is at x = 200.
			newItem.transform.localPosition = new Vector3(200.0f* i, -10, 0.0f);
			PrizeItem prizeItemHandler = newItem.GetComponent<PrizeItem> ();
			prizeItemHandler.init (prizeCode, true);
        }
    }

	public void OnRoleBtn()
	{
		Global.g_createPrefabWnd ("roleWindow").GetComponent<RoleWindow> ().updateInfo ();
		Global.g_playSound ("btn_click");
	}

	public void showFinishCYList()
	{
		// Reuses an existing RelatedCYList_DLG under Canvas, and names a new one so that later
		// calls find it.
		GameObject cyListDlg = GameObject.Find ("Canvas/RelatedCYList_DLG");
		if (cyListDlg == null) {
			cyListDlg = Instantiate (Resources.Load("prefabs/RelatedCYList_DLG")) as GameObject;
			cyListDlg.name = "RelatedCYList_DLG";
			cyListDlg.transform.parent = GameObject.Find ("Canvas").transform;
			cyListDlg.transform.localScale = Vector3.one;
		}

		List<DicViewItemData> cyList = new List<DicViewItemData> ();
		for (int i = 0; i < m_relateCYList.Count; i++) {
			DicViewItemData cyItem;
			cyItem = new DicViewItemData ();
			cyItem.name = m_relateCYList [i];
			cyItem.bItemLoveFlag = true;
			// The favourite toggle of each word is preset from UserDBHandler.bExistInMyCyBook.
			cyItem.bLove = UserDBHandler.bExistInMyCyBook (cyItem.name);
			cyList.Add(cyItem);
		}
		RelatedCYListDLG rCYList_handler = cyListDlg.GetComponent<RelatedCYListDLG> ();
		cyListDlg.transform.localPosition = Vector3.zero;
		rCYList_handler.displayCyList (cyList);
    }
}
