using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Newtonsoft.Json.Linq;

//选择关卡：本章的关卡按顺序列在 dataMap/chapter<N> 里
public class SelectLevel : MonoBehaviour
{
    List<LevelInfo> m_levelList = new List<LevelInfo>();

    void Start()
    {
        TextAsset textAsset = (TextAsset)Resources.Load("dataMap/chapter" + UserData.g_currChapter);
        JObject o = JObject.Parse(textAsset.text);
        foreach (JToken jToken in o["levels"])
        {
            LevelInfo info = new LevelInfo();
            info.m_gmName = jToken["gmName"].ToString();
            info.m_dataFileName = jToken["dataFileName"].ToString();
            m_levelList.Add(info);
        }

        int enableNum = SelectChapter.getChapterEnableNum(UserData.g_currChapter);
        for (int i = 1; i <= m_levelList.Count; i++)
        {
            GameObject.Find("Canvas/levelPanel/level" + i + "/Text").GetComponent<Text>().text = i.ToString();
            GameObject.Find("Canvas/levelPanel/level" + i + "/lock").SetActive(i > enableNum);
        }
    }

    public void OnLevelClick(int level)
    {
        if (level > SelectChapter.getChapterEnableNum(UserData.g_currChapter) || level > m_levelList.Count)
        {
            CommonUI.showMessageBoxSure("本关尚未开启，先闯过前面的关卡吧。", Global.noHandle);
            return;
        }
        Global.g_playSound("btn_click");
        UserData.g_currLevel = level;
        Global.g_loadingLevelInfo = m_levelList[level - 1];
        // 从选关进入时播放剧情，重玩时 *_FinishDlg 会关掉
        Global.g_bEnableDialog = true;
        SceneManager.LoadScene("Loading");
    }

    public void OnReturnBtn()
    {
        SceneManager.LoadScene("SelectChapter");
    }
}
