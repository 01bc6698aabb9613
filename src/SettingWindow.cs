using UnityEngine;
using UnityEngine.UI;

//设置窗口：音乐、音效、语言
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
}
