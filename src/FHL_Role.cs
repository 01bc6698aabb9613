/*
 * Tracks the player's life and defense in the gm_fhl battle, updating the life slider, a fading
 * change label and GM_FHL's message line. beAttacked subtracts defense from each hit and calls
 * showFailDlg once life reaches zero or below.
 */
using UnityEngine;
using UnityEngine.UI;
using DG;
using DG.Tweening;
public class FHL_Role : MonoBehaviour {

    public float m_currlifeNum;
    public float m_allLiftNum  = 20;

	private float m_defenseNum;
	public float m_attackNum;

	private int m_status;
    
	private void showXueTiaoChangeTxt(float num){
		string numStr = "";
		if(num > 0)
			numStr = string.Format("+{0}",num);
		else
			numStr = string.Format("{0}",num);
		
		gameObject.transform.Find("Text").GetComponent<Text>().text = numStr;
		
		gameObject.transform.Find("Text").GetComponent<Text>().color = new Color(1.0f,0.0f,0.0f,1.0f);
		
		// DOKill(false) stops a fade still running from an earlier change, so the new red label
		// starts fully visible.
		gameObject.transform.Find("Text").GetComponent<Text>().DOKill(false);
		gameObject.transform.Find("Text").GetComponent<Text>().DOFade(0.0f,4.0f);
	}
	public void updateXueTiao(){
		gameObject.transform.Find("xuetiao").GetComponent<Slider>().value = m_currlifeNum/m_allLiftNum;
	}
	public void beAttacked(float hurtNum){
		
		gameObject.GetComponent<Image>().DOKill(true);
		gameObject.GetComponent<Image>().DOFade(0.0f,0.1f).SetLoops(2,LoopType.Yoyo);
		
		// Damage is the hit minus accumulated defense, floored at zero: a hit of 5 against defense
		// 3 costs 2, and a hit of 2 costs nothing.
		float num = (hurtNum - m_defenseNum);
		if (num < 0)
			num = 0;
		
		m_currlifeNum -= num;
		updateXueTiao();
		
		showXueTiaoChangeTxt(0.0f-num);
		
		string matter = string.Format("你遭受{0}点伤害",num);
		GameObject.Find("Canvas").GetComponent<GM_FHL>().showMatter(matter);
		
		if(m_currlifeNum <= 0)
		{
			GameObject.Find("Canvas").GetComponent<GM_FHL>().showFailDlg();
		}
	}

	// Use this for initialization
	void Start () {
		m_currlifeNum = m_allLiftNum;
		updateXueTiao();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public void addDefense(float defenseNum){
        if(defenseNum > 0)
        {
            gameObject.transform.Find("ef_fhl_defense").GetComponent<activeSelf>().activeForTime(1.5f);
        }
		// Defense only accumulates, and the effect plays for 1.5 seconds only on a positive gain.
		m_defenseNum += defenseNum;
		string matter = string.Format("你的防御能力提高{0}点，现在是{1}",defenseNum,m_defenseNum);
		GameObject.Find("Canvas").GetComponent<GM_FHL>().showMatter(matter);
	}
}
