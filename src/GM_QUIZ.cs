/*
 * Runs one quiz level: Start loads the level data, drops prizes the player already holds, and
 * checks the required task items. If all are held, the quiz begins after the NPC story dialog, or
 * at once when dialogs are disabled; otherwise a locked dialog lists the items. Each option click
 * runs checkAnswer, which either moves m_currIndex to the next question or spends a life, and ends
 * in the finish or fail dialog. A one-second OnTime tick counts m_remainTime down, and the finish
 * dialog reads it together with m_allTime to pay the reward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

//DOPath
using DG.Tweening;

public class GM_QUIZ : MonoBehaviour {

    //最大时间
    public int m_allTime = 200;
	/// <summary>
	/// Seconds left. OnTime counts it down from m_allTime, and it is passed to the finish dialog,
	/// which clamps it at zero.
	/// </summary>
	int m_remainTime;
	MapData_QUIZ m_rawMapData;
	/// <summary>
	/// Index into dataList of the question on screen; reaching dataList.Count means every question
	/// was answered.
	/// </summary>
	int m_currIndex;
	/// <summary>
	/// Lives shown as icons. getData resets it to 2, OnShengClick raises it to at most 5, and the
	/// fail dialog opens at 0 or below.
	/// </summary>
	int m_lifeNum = 2;
	int m_falseNum = 0;

    void Start()
    {
		// Must run first, because checkTask, the dialogs and displayTiMu all read m_rawMapData.
		getData ();

		Global.g_playBGMusic ("bgm_quiz",1.0f);
		//show UI
		updateLifeIcon ();
		//判断任务是否完成
		string unfinish;
		string taskItems;
		if (checkTask (out taskItems, out unfinish)) {
			if (Global.g_bEnableDialog) {
				showNpcDialog ();
			} else {
				storyDlgFinishHandler();
			}
		} else {
			showDisableDLG(unfinish, taskItems);
		}
    }
	void showDisableDLG(string unfinish, string taskItems)
	{
		GameObject disableDLG = GameObject.Find ("Canvas/disableDLG");
		QUIZ_disableDLG disable_handler = disableDLG.GetComponent<QUIZ_disableDLG> ();
		// The locked dialog takes its picture from the first story dialog entry.
		disable_handler.init (m_rawMapData.dlgData.m_dialogList[0].m_picPath, taskItems, unfinish);
		disableDLG.transform.localPosition = new Vector3 (0, 0, 0);
    }

	/// <summary>
	/// Walks every task item and appends its display text plus two spaces to taskStr, and also to
	/// unFinishStr when the player lacks it. For example, items A (held) and B (missing) give "A  B
	/// " and "B  ". An empty task list returns true with both strings empty.
	/// </summary>
	bool checkTask(out string taskStr, out string unFinishStr)
	{
		bool bAllCollected = true;
		taskStr = "";
		unFinishStr = "";
		for (int i = 0; i < m_rawMapData.taskItemList.Count; ++i) {
			string showStr = "";
			if (!UserDBHandler.checkItemInPrizeTB (m_rawMapData.taskItemList [i], ref showStr)) {
				unFinishStr = unFinishStr + showStr + "  ";
				bAllCollected = false;
			}
			taskStr = taskStr + showStr + "  ";
		}
		return bAllCollected;
    }

	public void OnReturnClick()
	{
		SceneManager.LoadScene ("SelectLevel");
    }

	/// <summary>
	/// Keeps only prizes not yet recorded as finished, so a replayed level awards just the new
	/// ones.
	/// </summary>
	void checkPrizeData()
	{
		List<string> newPrizeList = new List<string>();
        for (int i = 0;i < m_rawMapData.prizeList.Count; ++i) {
			//过滤掉已经获得的东西
			if(!UserDBHandler.bFinishInPrizeTB(m_rawMapData.prizeList[i])){
				newPrizeList.Add(m_rawMapData.prizeList[i]);
			}
		}
		m_rawMapData.prizeList = newPrizeList;
    }
	void getData()
	{
		m_rawMapData = MapData_QUIZ.readData (Global.g_loadingLevelInfo.m_dataFileName);
		checkPrizeData ();
		m_lifeNum = 2;
		m_remainTime = m_allTime;
    }

	//show timu
	void displayTiMu()
	{
		// Shows question m_currIndex; the paper starts 500 units above its resting place and drops
		// back in 0.3 s.
		GameObject paper = GameObject.Find ("Canvas/timuPanel/paper");
		paper.transform.Find ("Text").GetComponent<Text> ().text = m_rawMapData.dataList[m_currIndex].questionStr;
		Vector3 oldPos = paper.transform.localPosition;
		paper.transform.localPosition += new Vector3 (0, 500,0);

		paper.transform.DOLocalMove(oldPos, 0.3f, false);
		Global.g_playSound ("quiz_zhankai");
		int optNum = m_rawMapData.dataList [m_currIndex].opts.Length;
		// There are four fixed slots, item1 to item4. Slot i shows option i if it exists and is
		// hidden otherwise, so options past the fourth are never shown. Texts over 15 characters
		// use font size 28, shorter ones 36.
		for (int i = 0; i < 4; ++i) {
			GameObject optBtn = GameObject.Find ("Canvas/optPanel/answer/item" + (i + 1));
			if (i < optNum) {
				optBtn.SetActive(true);
				optBtn.transform.Find ("Text").GetComponent<Text> ().text = m_rawMapData.dataList[m_currIndex].opts[i];
				if(optBtn.transform.Find ("Text").GetComponent<Text> ().text.Length > 15){
					optBtn.transform.Find ("Text").GetComponent<Text> ().fontSize = 28;
				}else{
					optBtn.transform.Find ("Text").GetComponent<Text> ().fontSize = 36;
				}
				//showAction
				{
					Vector3 oldPos2 = optBtn.transform.localPosition;
					optBtn.transform.localPosition += new Vector3 (0, 1000,0);
					// Staggered drop: item1 lands after 0.3 s and item4 after 0.6 s.
					optBtn.transform.DOLocalMove(oldPos2, 0.3f + i * 0.1f, false);
				}
				// Clears any green, gray or yellow tint left from the previous question.
				optBtn.GetComponent<QUIZ_OptBtn>().changetoNormalMode();
			} else {
				optBtn.SetActive(false);
			}
		}
    }
	//handleClick
	public IEnumerator checkAnswer(string clickBtnName)
	{
		QUIZ_RECORD quizRecord = m_rawMapData.dataList [m_currIndex];
		// answerIndex is matched against the button name, so it counts from 1: answerIndex 3 means
		// the button item3.
		string rightName = "item" + quizRecord.answerIndex.ToString();
		GameObject btn = GameObject.Find ("Canvas/optPanel/answer/" + clickBtnName);
		if (clickBtnName == rightName) {
			// The index moves on before the 0.2 s pause, so anything that reads m_currIndex during
			// the pause sees the next question.
			m_currIndex++;
			Global.g_playSound("get");
			btn.GetComponent<QUIZ_OptBtn>().changetoRightMode();
			yield return new WaitForSeconds (0.2f);
			if (m_currIndex >= m_rawMapData.dataList.Count) {
				showFinishDlg();
			} else {
				displayTiMu ();
			}
		} else {
			m_lifeNum--;
			m_falseNum++;
			Global.g_playSound ("lx_hurt");
			btn.GetComponent<QUIZ_OptBtn> ().changetoFalseMode ();
			updateLifeIcon ();
			yield return new WaitForSeconds (0.2f);
			// Fires once lives are used up, also when a second wrong click came during the wait.
			// Running out of time does not end the level.
			if (m_lifeNum <= 0) {
				showFailDlg ();
			} else {
				btn.GetComponent<QUIZ_OptBtn> ().changetoNormalMode ();
			}
		}
	}
	//对话
	void showNpcDialog()
	{
        GameObject storyDLG = Instantiate(Resources.Load("prefabs/StoryDLG")) as GameObject; ;
        storyDLG.transform.parent = GameObject.Find("Canvas").transform;
        storyDLG.transform.localScale = Vector3.one;
        storyDLG.transform.localPosition = new Vector3(0, 0, 0);
		storyDLG.GetComponent<StoryDLG>().show(m_rawMapData.dlgData, storyDlgFinishHandler);
    }

	/// <summary>
	/// Starts the timer and the first question; reached through the story dialog's callback or
	/// straight from Start.
	/// </summary>
	void storyDlgFinishHandler()
	{
		gameObject.SetActive (true);
		// time logic
		InvokeRepeating("OnTime", 0, 1);
		// The slider range equals the total seconds, so OnTime can fill it as time passes.
		GameObject.Find("Canvas/titlePanel/MPSlider").GetComponent<Slider>().maxValue = m_allTime;
		updateShengBtn ();
		updateTipBtn ();
		displayTiMu ();
	}

	// Update is called once per frame
	void Update () {
		//退出 返回键
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnReturnClick();
		}
	}

	//通关效果
	void showFinishDlg()
	{
		// Stopping the tick freezes m_remainTime at the value the reward is based on.
		CancelInvoke ("OnTime");
		//通过音效
		Global.g_playSound ("gamepass");
		//当前通关逻辑处理
		GameObject finish_dlg = GameObject.Find ("Canvas/FINISH_DLG");
		// relatedCY is separated by semicolons: "a;b" yields two entries, and a trailing semicolon
		// or an empty string adds an empty entry.
		string[] wordArr = m_rawMapData.relatedCY.Split (';');
		List<string> relateCYList = new List<string> ();
		for (int i = 0; i < wordArr.Length; ++i) {
			relateCYList.Add (wordArr [i]);
		}
		// The filtered prize list is passed as both the full list and the obtained list, so every
		// prize not held before is awarded.
		finish_dlg.GetComponent<QUIZ_FinishDlg>().init(m_rawMapData.people, relateCYList,m_rawMapData.prizeList,m_rawMapData.prizeList, m_remainTime);
		// Both result dialogs start 1500 units above the centre and slide into place over 0.5 s.
		finish_dlg.transform.localPosition = Vector3.zero + new Vector3(0, 1500.0f, 0);
		finish_dlg.transform.DOLocalMove(Vector3.zero, 0.5f, false);
    }

	void showFailDlg()
	{
		CancelInvoke ("OnTime");
		GameObject fail_dlg = GameObject.Find ("Canvas/FAIL_DLG");
		fail_dlg.GetComponent<QUIZ_FinishDlg>().initForFail(m_rawMapData.people);
		fail_dlg.transform.localPosition = Vector3.zero + new Vector3(0, 1500.0f, 0);
		fail_dlg.transform.DOLocalMove(Vector3.zero, 0.5f, false);
    }

	void updateLifeIcon()
	{
		// Five icons, matching the cap in OnShengClick; icon i+1 is shown, with a shake, while i <
		// m_lifeNum.
		int numMax = 5;
		for (int i = 0; i < numMax; ++i) {
			GameObject tmpObj = GameObject.Find (string.Format("Canvas/titlePanel/lifeDis/lifeIcon{0}",i+1));
			if(i < m_lifeNum){
				tmpObj.SetActive(true);
				tmpObj.transform.DOShakeScale (1.0f,0.5f,10);
			}else{
				tmpObj.SetActive(false);
			}
		}
    }
	void OnTime()
	{
		m_remainTime--;
		Slider mpSlider = GameObject.Find ("Canvas/titlePanel/MPSlider").GetComponent<Slider> ();
		// The slider fills as time elapses: with m_allTime 200 and 150 seconds left, value = 200 -
		// 0.75 * 200 = 50.
		mpSlider.value = mpSlider.maxValue - ((float)m_remainTime/m_allTime) * mpSlider.maxValue;
		// Stopping the tick here keeps m_remainTime from going below zero.
		if (m_remainTime == 0) {
			CancelInvoke ("OnTime");
        }
    }

	//update tip button
	void updateTipBtn()
	{
		GameObject.Find("Canvas/titlePanel/fuBtn/Text").GetComponent<Text>().text = UserData.g_fuNum.ToString();
	}

	//update sheng button
	void updateShengBtn()
	{
		GameObject.Find("Canvas/titlePanel/shengBtn/Text").GetComponent<Text>().text = UserData.g_shengNum.ToString();
	}

	public void OnTipClick()
	{
		// A tip is spent only when the correct button is found; that button turns yellow and the
		// new count is saved under fu_num.
		if (UserData.g_fuNum <= 0) {
			Global.g_playSound("alert");
			return;
		}
		QUIZ_RECORD quizRecord = m_rawMapData.dataList [m_currIndex];
		string rightName = "item" + quizRecord.answerIndex.ToString();
		GameObject btn = GameObject.Find ("Canvas/optPanel/answer/" + rightName);
		if (btn != null) {
			btn.GetComponent<QUIZ_OptBtn> ().changetoTipMode ();
			Global.g_playSound("tip");
			UserData.g_fuNum--;
			PlayerPrefs.SetInt("fu_num",UserData.g_fuNum);
			updateTipBtn();
			showToast("你打开一个锦囊，有高人指点你");
		}
    }

	public void OnShengClick()
	{
		if (UserData.g_shengNum <= 0) {
			Global.g_playSound("alert");
			return;
		}
		// Five is the life cap, matching the icon count; at the cap only a toast shows and nothing
		// is spent.
		if (m_lifeNum < 5) {
			m_lifeNum++;
			updateLifeIcon ();
			Global.g_playSound("tea");
			UserData.g_shengNum--;
			PlayerPrefs.SetInt("sheng_num",UserData.g_shengNum);
			updateShengBtn();
			showToast ("你吃下点人参，脸色顿时红润了不少。");
        } else {
			showToast("老大，虽然咱家大业大不缺钱，可人参也不能当饭吃啊！");
        }
    }

	void showToast(string str)
	{
		//show toast...
		Vector3 preferbPos = new Vector3 (0, 2.4f, 0);
		// The toast is parented to toastPanel at world position (0, 2.4, 0) and drifts up 150
		// local units over 3 s.
		GameObject toast = GameObject.Instantiate (Resources.Load("prefabs/toast") as GameObject, preferbPos, Quaternion.Euler (0, 0, 0), GameObject.Find ("Canvas/toastPanel").transform);
		toast.GetComponent<ToastHandler> ().m_str = str;
		toast.transform.DOLocalMoveY (toast.transform.localPosition.y + 150, 3.0f, false);

    }
}
