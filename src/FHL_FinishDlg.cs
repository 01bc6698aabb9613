/*
 * Runs the end-of-level dialog for gm_fhl: init pays a reward from remaining life and any prize
 * code, fills the labels and saves progress through UserData. It keeps the related word list for
 * showFinishCYList. The retry button charges 50 money, else one g_knum, else nothing, then reloads
 * the scene. All lookups use fixed paths under Canvas, so those objects must exist when each
 * method runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class FHL_FinishDlg : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public void contiuneBtnClick(){
        GameObject.Find("Canvas").GetComponent<GM_FHL>().OnReturnClick();
	}
	private void againHandlerPayMoney(){
		UserData.addMoney(-50);
        // Each retry handler clears Global.g_bEnableDialog before reloading gm_fhl, so the new
        // scene starts with that flag off however the retry was paid.
        Global.g_bEnableDialog = false;
		SceneManager.LoadScene("gm_fhl");
	}
	private void againHandlerPayKNum(){
		UserData.g_knum--;
        PlayerPrefs.SetInt("role_knum",UserData.g_knum);
        Global.g_bEnableDialog = false;
		SceneManager.LoadScene("gm_fhl");
	}
	private void againHandlerPayNone(){
        Global.g_bEnableDialog = false;
		SceneManager.LoadScene("gm_fhl");
	}
	public void OnAgainClick(){
		// Checks run in order: money, then g_knum, then neither. With 30 money and 2 g_knum the
		// player confirms paying 1 g_knum; with none of either the retry is still offered at no
		// cost.
		if (UserData.g_money >= 50) {
			CommonUI.showMessageBoxSure ("重新来一次需要花费 50 文",new MessageBoxHandler (againHandlerPayMoney));	
			return;
		}
		if(UserData.g_knum > 0){
			CommonUI.showMessageBoxSure ("你穷得连50文都没有了，重来一次需要扣除 1 点学识",new MessageBoxHandler (againHandlerPayKNum));		
			return;
		}
		CommonUI.showMessageBoxSure ("你没钱又没文化，好惨。赶快多学习点！",new MessageBoxHandler(againHandlerPayNone));	
	}

    public void initLost()
    {
        string lostText = UserData.loseMoneyAndGoods();
        gameObject.transform.Find("data_show/lostString").GetComponent<Text>().text = lostText;
    }

    /// <summary>
    /// Holds the list reference passed to init, not a copy; until init runs it is empty, so
    /// showFinishCYList shows no entries.
    /// </summary>
    List<string> m_relateCYList = new List<string>();

    public void init(List<string> relateCYList, string prize_code, int remainLife)
    {
        m_relateCYList = relateCYList;
        int allLife = (int)GameObject.Find("Canvas/top_panel/role").GetComponent<FHL_Role>().m_allLiftNum;
        initPrize(prize_code);

        List<string> prize_list = new List<string>();
        if (!string.IsNullOrEmpty(prize_code)) prize_list.Add(prize_code);

        // Remaining life as a truncated whole percentage: 15 of 20 gives 0.75 * 100 = 75, which is
        // shown as the life percentage and also paid out as money.
        int prize_money = (int)(((float)remainLife/allLife)*100);
        string remainLifeS = string.Format("{0}%",prize_money);
        GameObject.Find("Canvas/FINISH_DLG/data_show/life/v").GetComponent<Text>().text = remainLifeS;
        GameObject.Find("Canvas/FINISH_DLG/data_show/prize/v").GetComponent<Text>().text = prize_money.ToString();

        UserData.addMoney(prize_money);
        
        // One g_knum for finishing, two when a prize code was passed.
        int prize_knum = 1;
        if(prize_code != ""){
        	prize_knum = 2;
        }
        UserData.addKnum(prize_knum);
        // The same list goes in both prize arguments; it is empty when nothing was found.
        UserData.savePrize(prize_list,prize_list,UserData.g_currChapter,UserData.g_currLevel);
        UserData.checkEnableNextLevel(UserData.g_currChapter, UserData.g_currLevel);
        Global.g_playBGMusic("finish_bg",1);
    }
    private void initPrize(string prize_code)
    {
        if (prize_code == "")
        {
            GameObject.Find("Canvas/FINISH_DLG/prize_show/Text").GetComponent<UnityEngine.UI.Text>().text = "很遗憾，什么东西也没有发现。。。";
            GameObject.Find("Canvas/FINISH_DLG/prize_show/prizeText").GetComponent<UnityEngine.UI.Text>().text = "";
            return;
        }
        GameObject.Find("Canvas/FINISH_DLG/prize_show/Text").GetComponent<UnityEngine.UI.Text>().text = "一个<color=#FF3030>【宝箱】</color>从强盗的财物里滑落出来，你赶忙跑过去拾起来。";
        GameObject.Find("Canvas/FINISH_DLG/prize_show/prizeText").GetComponent<UnityEngine.UI.Text>().text = "学识+1";

        // m_prebPrizeItem must be assigned on the component; the copy goes under prize_show at
        // unit scale, 10 units below the panel origin, before PrizeItem.init gets the code.
        GameObject newItem = GameObject.Instantiate(m_prebPrizeItem);
        newItem.transform.SetParent(GameObject.Find("Canvas/FINISH_DLG/prize_show").transform);
        
        newItem.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
        newItem.transform.localPosition = new Vector3(0.0f,-10.0f,0);
        newItem.GetComponent<PrizeItem>().init(prize_code,true);
    }
    public void OnClickPrize()
    {
        
    }
    public void OnRoleBtn()
    {
        Global.g_createPrefabWnd("roleWindow").GetComponent<RoleWindow>().updateInfo();
        Global.g_playSound("btn_click");
    }

    public GameObject m_prebPrizeItem;

    private string m_prizeCode;
    public void showFinishCYList()
    {
        // Reuses the list dialog if one is already under Canvas; otherwise it loads it from
        // Resources and renames it so this same path finds it on later calls.
        GameObject cyListObj = GameObject.Find("Canvas/RelatedCYList_DLG");
        if (cyListObj == null)
        {
            cyListObj = GameObject.Instantiate(Resources.Load("prefabs/RelatedCYList_DLG", typeof(GameObject))) as GameObject;
            cyListObj.name = "RelatedCYList_DLG";
            cyListObj.transform.parent = GameObject.Find("Canvas").transform;
            cyListObj.transform.localScale = Vector3.one;
        }
        
        List<ReuseScroller.DicViewItemData> dataList = new List<ReuseScroller.DicViewItemData>();
        for (int i = 0; i < m_relateCYList.Count; i++)
        {
            ReuseScroller.DicViewItemData itemData = new ReuseScroller.DicViewItemData();
            itemData.name = m_relateCYList[i];
            itemData.bItemLoveFlag = true;
            itemData.bLove = UserDBHandler.bExistInMyCyBook(itemData.name);
            dataList.Add(itemData);
        }
        
        RelatedCYListDLG relatedCYListDLG = cyListObj.GetComponent<RelatedCYListDLG>();
        cyListObj.transform.localPosition = Vector3.zero;
        relatedCYListDLG.displayCyList(dataList);
    }
}
