/*
 * Runs the start screen. Global.g_bRunning guards one-time setup: reading user data, opening both
 * databases, creating the persistent audio manager, starting background music, showing the
 * first-run alert or the permission request, and starting Umeng analytics. Later visits only
 * resume the music. Each visit then sets the start button label and slides in the title and button
 * panel. The button handlers open prefab windows and play a click sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Umeng;

public class StartScene : MonoBehaviour
{
    
    void Awake()
    {
        // Awake runs before Start, and g_bRunning is set to true only at the end of Start. So both
        // methods see false on the first load.
        if (!Global.g_bRunning)
        {
            UserData.readData();
            DBHandler.openDB();
            UserDBHandler.openDB();
        }

        Debug.Log("Awake");

    }

    // Start is called before the first frame update
    void Start()
    {
        if (!Global.g_bRunning)
        {
            if (Global.g_audioManager == null)
            {
                // The null check keeps a second audio manager from being created.
                // DontDestroyOnLoad lets this one survive scene changes.
                Global.g_audioManager = Instantiate(Resources.Load("prefabs/MyAudioManager")) as GameObject;// 音乐控制

                DontDestroyOnLoad(Global.g_audioManager);
            }
            Global.g_playBGMusic("start");
            // On a first run, the alert window is shown instead of starting the permission request
            // coroutine.
            if (UserData.g_bFirstRun)
            {   // 第一次运行,先显示弹窗
                showAlertWin();
            }
            else
            {
                StartCoroutine(Global.g_requestPermission());
            }
            Umeng.Analytics.StartWithAppKeyAndChannelId("UMENG_APP_KEY", "andriod");//友盟统计
        }
        else
        {
            Global.g_resumeBGMusic();
        }

        // The label is chosen from the flag: the value 1 shows the "start" text, and any other
        // value shows the "continue" text.
        if(UserData.g_bFirstActive == 1)
            GameObject.Find("Canvas/Image/btnPanel/startBtn/Text").GetComponent<Text>().text = "开始游历";
        else
            GameObject.Find("Canvas/Image/btnPanel/startBtn/Text").GetComponent<Text>().text = "继续游历";

        Global.g_bRunning = true;
        GameObject objTitle = GameObject.Find("Canvas/Image/title");
        Vector3 vecOrgPos = objTitle.transform.localPosition;
        Vector3 vecStartPos = vecOrgPos + new Vector3(0, 500, 0);
        // The title starts 500 units above its place and slides back over 0.8 seconds. After a
        // 1-second delay, it bobs linearly between its place and 40 units higher, forever.
        objTitle.transform.localPosition = vecStartPos;
        objTitle.transform.DOLocalMove(vecOrgPos, 0.8f);
        objTitle.transform.DOLocalMoveY(vecOrgPos.y+40, 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear).SetDelay(1f);



        GameObject objButtonPanel = GameObject.Find("Canvas/Image/btnPanel");
        vecOrgPos = objButtonPanel.transform.localPosition;
        // The button panel starts 800 units to the right. It slides back over 0.8 seconds after a
        // 1.8-second delay, so it arrives after the title has settled.
        vecStartPos = vecOrgPos + new Vector3(800, 0, 0);
        objButtonPanel.transform.localPosition = vecStartPos;
        objButtonPanel.transform.DOLocalMove(vecOrgPos, 0.8f).SetDelay(1.8f);
    }

    // Update is called once per frame
    void Update()
    {

    }


    public void OnStartBtn()
    {
        // Loads the chapter scene directly, without going through the Loading scene.
        SceneManager.LoadScene("SelectChapter");
    }

    // 角色
    public void OnRoleBtn()
    {

        GameObject obj = Global.g_createPrefabWnd("roleWindow");
        obj.GetComponent<RoleWindow>().updateInfo();
        Global.g_playSound("btn_click");
    }
    // 百科
    public void OnDictionaryBtn()
    {
        GameObject obj = Global.g_createPrefabWnd("dictionaryWindow");
        obj.GetComponent<DictionaryWindow>().showAllCY();
        Global.g_playSound("btn_click");

    }

    // 设置
    public void OnSettingBtn()
    {
        GameObject obj = Global.g_createPrefabWnd("settingWindow");
        obj.GetComponent<SettingWindow>().updateSetting();
        Global.g_playSound("btn_click");
    }


    public void OnTestBtn()
    {
        GameObject obj = Global.g_createPrefabWnd("testWindow");
        Global.g_playSound("btn_click");

    }

    // 商店
    public void OnShopBtn()
    {
        GameObject obj = Global.g_createPrefabWnd("shopWindow");
        obj.GetComponent<shopWindow>().init();
        Global.g_playSound("btn_click");

    }

    /// <summary>
    /// Closes both databases that Awake opened.
    /// </summary>
    void OnApplicationQuit()
    {
        DBHandler.closeDB();
        UserDBHandler.closeDB();
    }



    public void showAlertWin()
    {
        Global.g_createPrefabWnd("AlertWin");
    }

}
