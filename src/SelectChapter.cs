using UnityEngine;
using UnityEngine.SceneManagement;

//选择章节
public class SelectChapter : MonoBehaviour
{
    void Start()
    {
        for (int i = 1; i <= UserData.g_chapterPassNumArr.Length; i++)
        {
            GameObject.Find("Canvas/chapterPanel/chapter" + i + "/lock").SetActive(getChapterEnableNum(i) == 0);
        }

        // 第一次游历先看新手剧情
        if (UserData.g_bFirstActive == 1)
        {
            showNewGuideDialog();
        }
    }

    void showNewGuideDialog()
    {
        GameObject dlg = GameObject.Instantiate(Resources.Load("prefabs/StoryDLG")) as GameObject;
        dlg.transform.parent = GameObject.Find("Canvas").transform;
        dlg.transform.localScale = Vector3.one;
        dlg.transform.localPosition = Vector3.zero;
        dlg.GetComponent<StoryDLG>().show(MapData_NewGuideDLG.readData().dlgData, newGuideFinishHandler);
    }

    void newGuideFinishHandler()
    {
        UserData.g_bFirstActive = 0;
        UserData.writeData();
    }

    //第 chapterNo 章已开启的关卡数
    public static int getChapterEnableNum(int chapterNo)
    {
        switch (chapterNo)
        {
            case 1: return UserData.g_chapter1_enableNum;
            case 2: return UserData.g_chapter2_enableNum;
            case 3: return UserData.g_chapter3_enableNum;
            case 4: return UserData.g_chapter4_enableNum;
            case 5: return UserData.g_chapter5_enableNum;
            case 6: return UserData.g_chapter6_enableNum;
        }
        return 0;
    }

    public void OnChapterClick(int chapterNo)
    {
        if (getChapterEnableNum(chapterNo) == 0)
        {
            CommonUI.showMessageBoxSure("本章尚未开启。", Global.noHandle);
            return;
        }
        Global.g_playSound("btn_click");
        UserData.g_currChapter = chapterNo;
        SceneManager.LoadScene("SelectLevel");
    }

    public void OnReturnBtn()
    {
        SceneManager.LoadScene("StartScene");
    }
}
