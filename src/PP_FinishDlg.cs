/*
 * Result dialog for the gm_pp level. init receives the related word list, the prize lists and the
 * seconds left. It pays money in proportion to the time left and knowledge for each prize, saves
 * the level record, may unlock the next level and lays out the obtained prize items. The buttons
 * then return through GM_PP on the Canvas, replay gm_pp after a confirmed charge, list the related
 * words in a shared dialog, or open the role window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using ReuseScroller;

public class PP_FinishDlg : MonoBehaviour {
	/// <summary>
	/// init fills this list and showFinishCYList reads it; it stays empty until init runs.
	/// </summary>
	List<string> m_relateCYList = new List<string>();
	/// <summary>
	/// initPrize clones this prefab once for each obtained prize code.
	/// </summary>
	public GameObject m_prebPrizeItem;
	List<string> m_prizeCodeList;

	void Start () {
      
    }
	
	// Update is called once per frame
	void Update () {
		
	}

	public void contiuneBtnClick()
	{
        GameObject canvasObj = GameObject.Find ("Canvas");
		GM_PP pp_gm = canvasObj.GetComponent<GM_PP> ();
		pp_gm.OnReturnClick ();
    }

	void againHandlerPayMoney()
	{
		UserData.addMoney (-50);
		Global.g_bEnableDialog = false;
		SceneManager.LoadScene ("gm_pp");
	}

	void againHandlerPayKNum()
	{
		UserData.g_knum--;
		// Knowledge is written straight to PlayerPrefs here, while money goes through
		// UserData.addMoney.
		PlayerPrefs.SetInt ("role_knum", UserData.g_knum);
		Global.g_bEnableDialog = false;
		SceneManager.LoadScene ("gm_pp");
    }
	void againHandlerPayNone()
	{
		Global.g_bEnableDialog = false;
		SceneManager.LoadScene ("gm_pp");
    }

    /// <summary>
    /// The retry cost is picked in order: 50 money if the player has it, else one knowledge point,
    /// else free. The charge is applied only in the handler that runs after confirmation.
    /// </summary>
    public void OnAgainClick()
	{
		if (UserData.g_money >= 50) { //扣金钱
			CommonUI.showMessageBoxSure ("重新来一次需要花费 50 文",againHandlerPayMoney);
		}else if(UserData.g_knum > 0){ //扣知识
			CommonUI.showMessageBoxSure ("你穷得连50文都没有了，重来一次需要扣除 1 点学识",againHandlerPayKNum);
		}else{ //都没有
			CommonUI.showMessageBoxSure ("你没钱又没文化，好惨。赶快多学习点！", againHandlerPayNone);
		}
	}

	public void showFinishCYList()
	{
		// Reuses the dialog if one named RelatedCYList_DLG is already under Canvas; a new one gets
		// that name so later calls find it.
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
			// Each word gets a favourite toggle, preset from UserDBHandler.bExistInMyCyBook.
			cyItem.bItemLoveFlag = true;
			cyItem.bLove = UserDBHandler.bExistInMyCyBook (cyItem.name);
			cyList.Add(cyItem);
		}
		RelatedCYListDLG rCYList_handler = cyListDlg.GetComponent<RelatedCYListDLG> ();
		cyListDlg.transform.localPosition = Vector3.zero;
		rCYList_handler.displayCyList (cyList);
    }
	public void OnRoleBtn()
	{
		Global.g_createPrefabWnd ("roleWindow").GetComponent<RoleWindow> ().updateInfo ();
		Global.g_playSound ("btn_click");
	}

	public void init(List<string> relateCYList, List<string> prizeList,List<string> gotPrizeList, int remainTime)
	{
		m_relateCYList = relateCYList;
		initPrize (prizeList, gotPrizeList);
		int allTime = GameObject.Find ("Canvas").GetComponent<GM_PP> ().m_allTime;
		// Negative seconds count as zero, so the reward is never negative.
		if (remainTime < 0) {
			remainTime = 0;
		}
		// The reward is the percentage of time left: 150 of 200 seconds gives (int)(100 * 150 /
		// 200) = 75 money, shown as "75%".
		int jiangLiMoney = (int)(100.0f * remainTime / allTime);
		string str = string.Format ("{0}%", jiangLiMoney);

		UserData.addMoney (jiangLiMoney);
		// One knowledge point for each obtained prize plus one for clearing the level: two prizes
		// give 3.
		UserData.addKnum (gotPrizeList.Count + 1);
		//保存当前关的记录。
		UserData.savePrize (prizeList, gotPrizeList, UserData.g_currChapter, UserData.g_currLevel);
		//判断是否需要开启下一关
		UserData.checkEnableNextLevel (UserData.g_currChapter, UserData.g_currLevel);

		GameObject.Find("Canvas/FINISH_DLG/data_show/jingli_txt").GetComponent<Text>().text = str;
		GameObject.Find("Canvas/FINISH_DLG/data_show/jiangli_txt").GetComponent<Text>().text = jiangLiMoney.ToString();
		Global.g_playBGMusic ("finish_bg",1.0f);
    }

	void initPrize(List<string> prizeList, List<string> gotPrizeList)
	{
		//标题
		string title = "你已经收集齐全部的【宝贝】";
		// The title shows how many prizes are still missing; for example, 5 listed and 2 obtained
		// gives 3.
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
			// Items sit in one row 200 units apart, so the third is at x = 400.
			newItem.transform.localPosition = new Vector3(200.0f* i, -10, 0.0f);
			PrizeItem prizeItemHandler = newItem.GetComponent<PrizeItem> ();
			prizeItemHandler.init (prizeCode, true);
		}
	}
}
