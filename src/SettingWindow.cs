using UnityEngine;
using UnityEngine.UI;

//设置窗口：音乐、音效、语言，打开关于和反馈
public class SettingWindow : MonoBehaviour
{
    public void updateSetting()
    {
        gameObject.transform.Find("rect/music/Toggle").GetComponent<Toggle>().isOn = UserData.g_music;
        gameObject.transform.Find("rect/sound/Toggle").GetComponent<Toggle>().isOn = UserData.g_sound;

        bool bCH = UserData.g_languageType == MyLanguageType.LAN_TYPE_CH;
        gameObject.transform.Find("rect/language/ch").GetComponent<Toggle>().isOn = bCH;
        gameObject.transform.Find("rect/language/ch_tr").GetComponent<Toggle>().isOn = !bCH;
    }

    //音乐开关
    public void OnMusicToggle(bool isOn)
    {
        UserData.g_music = isOn;
        UserData.writeData();
        if (isOn)
        {
            Global.g_playBGMusic("start");
            Global.g_resumeBGMusic();
        }
        else if (Global.g_audioManager != null)
        {
            Global.g_audioManager.GetComponent<AudioManager>().StopBGAudio();
        }
    }

    //音效开关
    public void OnSoundToggle(bool isOn)
    {
        UserData.g_sound = isOn;
        UserData.writeData();
    }

    //简体
    public void OnChToggle(bool isOn)
    {
        if (isOn)
        {
            changeLanguage(MyLanguageType.LAN_TYPE_CH);
        }
    }

    //繁体
    public void OnChTrToggle(bool isOn)
    {
        if (isOn)
        {
            changeLanguage(MyLanguageType.LAN_TYPE_CH_TR);
        }
    }

    void changeLanguage(MyLanguageType type)
    {
        if (UserData.g_languageType == type)
        {
            return;
        }
        UserData.g_languageType = type;
        UserData.writeData();
        //语言改变，重新打开对应的成语库
        DBHandler.openDB();
    }

    // 关于
    public void OnAboutBtn()
    {
        Global.g_createPrefabWnd("aboutWindow");
        Global.g_playSound("btn_click");
    }

    // 反馈
    public void OnFeedbackBtn()
    {
        Global.g_createPrefabWnd("feedbackWindow");
        Global.g_playSound("btn_click");
    }

    public void onClose()
    {
        Destroy(gameObject);
    }
}
