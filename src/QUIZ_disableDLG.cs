/*
 * Locked-level dialog: init fills in the picture, the full list of required items and the missing
 * ones; returnClick goes back to level select and OnRoleBtn opens the role window.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class QUIZ_disableDLG : MonoBehaviour {

	string m_taskStr;
	string m_unfinishStr;
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void returnClick()
	{
		SceneManager.LoadScene ("SelectLevel");
    }

	public void init(string picPath, string taskStr, string unfinishStr)
	{
		m_taskStr = taskStr;
		m_unfinishStr = unfinishStr;
		// picPath is a Resources path, loaded as a Sprite.
		gameObject.transform.Find ("rect/des_pic").GetComponent<Image> ().overrideSprite = Resources.Load (picPath,typeof(Sprite)) as Sprite;
		gameObject.transform.Find ("rect/dialog/need/Text").GetComponent<Text> ().text = taskStr;
		gameObject.transform.Find ("rect/dialog/finish/Text").GetComponent<Text> ().text = unfinishStr;
    }

	public void OnRoleBtn()
	{
		Global.g_createPrefabWnd ("roleWindow").GetComponent<RoleWindow> ().updateInfo ();
		Global.g_playSound ("btn_click");
	}
}
