/*
 * Runs one round of a character grid puzzle. It loads the level data, builds a grid of boxes in
 * which some characters are hidden, lays the hidden characters out as shuffled option buttons, and
 * counts down a time budget once per second. Start loads the data, then either shows a story
 * dialog or calls storyDlgFinishHandler directly, which builds the board and starts the OnTime
 * tick. HSJL_Box cells find this component on the Canvas object and call m_focusBox,
 * bindOptToFocusBox, checkFinish and autoNextFocus. The round ends with the finish dialog when
 * every word is complete, or with the fail dialog when the countdown reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GM_HSJL : MonoBehaviour
{
    //变量
    private MapData_HSJL m_rawMapData;
    /// <summary>
    /// Seconds left in the round. It is set to UserData.g_mp when play begins, lowered by OnTime
    /// and raised by OnTeaClick.
    /// </summary>
    private int m_remainTime;
    /// <summary>
    /// Seconds elapsed since play began. The shown code only ever increases it, so drinking tea
    /// does not change it.
    /// </summary>
    private int m_timeCounter;

    /// <summary>
    /// The box that option clicks and tips fill. HSJL_Box.setFocusState assigns it, and it stays
    /// null until the first focus is set.
    /// </summary>
    public HSJL_Box m_focusBox;

    private List<string> m_prizeGotList = new List<string>();
    /// <summary>
    /// Words in level-data order. searchFirstFocusBox, checkFinish and autoNextFocus all scan it in
    /// this order.
    /// </summary>
    private List<HSJL_ChengYu> m_chengyuList = new List<HSJL_ChengYu>();
    /// <summary>
    /// Indexed [rowY, columnX]. A cell shared by two crossing words holds one box that is bound to
    /// both words.
    /// </summary>
    private GameObject[,] m_objMapping = new GameObject[Global.g_gridSize, Global.g_gridSize];

    /// <summary>
    /// Option buttons created for the hidden characters; OnTipClick searches this list for a
    /// matching character.
    /// </summary>
    private List<GameObject> m_optBoxList = new List<GameObject>();
    /// <summary>
    /// Treasure objects in prize-list order. OnTime addresses entries 0 and 1 by index, and
    /// removeTreasure takes entries out, which shifts later entries down.
    /// </summary>
    private List<GameObject> m_treasureList = new List<GameObject>();

    // Use this for initialization
    void Start()
    {

        // 获取数据
        getData();
        Global.g_playBGMusic("bgm_pp", 1f);

        //根据情况弹出介绍
        if (Global.g_bEnableDialog)
        {
            // The dialog receives storyDlgFinishHandler as its callback, so the board is built
            // only after the story ends. m_rawMapData must already be loaded by getData, because
            // the dialog reads its dlgData.
            showNpcDialog();
        }
        else
        {
            storyDlgFinishHandler();
        }
    }

    private void showNpcDialog()
    {
        GameObject dlg = GameObject.Instantiate(Resources.Load("prefabs/StoryDLG") as GameObject);
        // The parent is set before localScale and localPosition so that both values are taken
        // relative to the Canvas.
        dlg.transform.parent = GameObject.Find("Canvas").transform;
        dlg.transform.localScale = Vector3.one;
        dlg.transform.localPosition = new Vector3(0, 0, 0);
        dlg.GetComponent<StoryDLG>().show(m_rawMapData.dlgData, storyDlgFinishHandler);
    }

    private void showCloudDLG()
    {
        GameObject dlg = GameObject.Instantiate(Resources.Load("prefabs/CLOUD_DLG") as GameObject);
        dlg.transform.parent = GameObject.Find("Canvas").transform;
        dlg.transform.localScale = Vector3.one;
        dlg.transform.localPosition = new Vector3(0, 0, 0);
        dlg.GetComponent<MoveCloudDLG>().initByPicName("pic/ui/left_cloud", "pic/ui/right_cloud");
        dlg.GetComponent<MoveCloudDLG>().movePlayMode(0);
    }

    void updateTipBtn()
    {
        var obj = GameObject.Find("Canvas/TitlePanel/tipBtn/Text");
        // g_fuNum is the tip stock that OnTipClick spends.
        obj.GetComponent<Text>().text = UserData.g_fuNum.ToString();
    }

    void updateTeaBtn()
    {
        var obj = GameObject.Find("Canvas/TitlePanel/teaBtn/Text");
        obj.GetComponent<Text>().text = UserData.g_teaNum.ToString();
    }

    void beginAnimation()
    {

    }

    /// <summary>
    /// 看故事完毕
    /// </summary>
    void storyDlgFinishHandler()
    {
        Global.g_playSound("pd_start");

        m_remainTime = UserData.g_mp;

        showCloudDLG();

        // createTimu treats a null cell as empty and creates a new box there, so the grid must be
        // cleared before it runs.
        for (int y = 0; y < Global.g_gridSize; y++)
        {
            for (int x = 0; x < Global.g_gridSize; x++)
            {
                m_objMapping[y, x] = null;
            }
        }
        createTimu();
        // This needs m_chengyuList filled by createTimu. If every box is already OK, no focus is
        // set and m_focusBox stays null.
        searchFirstFocusBox();

        beginAnimation();
        updateTipBtn();
        updateTeaBtn();//获取茶示数
        // The first tick fires without delay, so the countdown drops by one almost as soon as play
        // begins.
        InvokeRepeating("OnTime", 0f, 1f);
    }

    void OnTime()
    {
        // While the shared pause flag is set, neither counter moves and the slider is not updated.
        if (Global.g_onTimePause == true)
        {
            return;
        }

        // The slider shows the share of the budget already used. With g_mp 100 and 75 seconds left
        // it reads 100 - 75 / 100 * 100 = 25.
        m_remainTime--;
        //进度条
        GameObject.Find("Canvas/TitlePanel/MPSlider").GetComponent<Slider>().value = (100 - (float)m_remainTime / UserData.g_mp * 100f);

        //倒计时闪烁
        if (m_remainTime == 62)
        {
            // The second treasure shakes at 62 and is unbound at 60; the first shakes at 32 and is
            // unbound at 30. The count checks stop a level with fewer treasures from indexing past
            // the list.
            if (m_treasureList.Count >= 2)
            {
                m_treasureList[1].GetComponent<Treasure>().shake();
            }
        }
        else if (m_remainTime == 60)
        {
            if (m_treasureList.Count >= 2)
            {
                m_treasureList[1].GetComponent<Treasure>().unbind();
            }
        }
        else if (m_remainTime == 32)
        {
            if (m_treasureList.Count >= 1)
            {
                m_treasureList[0].GetComponent<Treasure>().shake();
            }
        }
        else if (m_remainTime == 30)
        {
            if (m_treasureList.Count >= 1)
            {
                m_treasureList[0].GetComponent<Treasure>().unbind();
            }
        }
        //结束
        if (m_remainTime == 0)
        {
            // 显示失败动画
            StartCoroutine(showFailDlg());
        }
        // This is counted after the end check, so on the last tick the label still shows the final
        // elapsed time.
        m_timeCounter++;
        GameObject.Find("Canvas/TitlePanel/timeCounter").GetComponent<Text>().text = string.Format("完成时间：{0}秒 / {1}秒", m_timeCounter, UserData.g_mp);
    }

    public IEnumerator showFailDlg()
    {
        // A coroutine runs up to its first yield inside StartCoroutine, so ticking stops at once,
        // before the 2 second wait.
        CancelInvoke("OnTime");
        yield return new WaitForSeconds(2f);
        GameObject dlg = GameObject.Find("Canvas/FAIL_DLG");
        // The dialog is placed 1500 units above the centre and then slides to the centre over 0.5
        // seconds.
        dlg.transform.localPosition = Vector3.zero + new Vector3(0, 1500, 0);
        dlg.transform.DOLocalMove(Vector3.zero, 0.5f);
    }

    private void searchFirstFocusBox()
    {
        // Focuses the first box that is not yet OK in the first unfinished word, following
        // m_chengyuList order.
        for (int i = 0; i < m_chengyuList.Count; i++)
        {
            if (m_chengyuList[i].bFinish == false)
            {
                foreach (GameObject obj in m_chengyuList[i].objList)
                {

                    if (obj.GetComponent<HSJL_Box>().m_bOK == false)
                    {
                        obj.GetComponent<HSJL_Box>().setFocusState();
                        return;
                    }
                }
            }
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnReturnClick();
        }
    }

    void checkPrizeData()
    {
        List<string> tmpPrizeList = new List<string>();
        // Keeps only the prize codes for which UserDBHandler.bFinishInPrizeTB returns false, so
        // treasures are created only for those. The list is replaced rather than edited in place.
        for (int i = 0; i < m_rawMapData.prizeList.Count; i++)
        {
            bool bExist = UserDBHandler.bFinishInPrizeTB(m_rawMapData.prizeList[i]);
            if (bExist == false)
            {
                tmpPrizeList.Add(m_rawMapData.prizeList[i]);
            }
        }
        m_rawMapData.prizeList = tmpPrizeList;
    }

    void getData()
    {
        // The file name is read from Global.g_loadingLevelInfo.
        m_rawMapData = MapData_HSJL.readData(Global.g_loadingLevelInfo.m_dataFileName);
        checkPrizeData();
    }

    void createTimu()
    {
        // HSJL_Timu turns each word into grid positions, one per character.
        HSJL_Timu timu = new HSJL_Timu(m_rawMapData);
        m_optBoxList.Clear();

        // A cell centre is x = start_x + (column + 0.5) * cellSize and y = start_y + (row + 0.5) *
        // cellSize. For example, column 2, row 3 gives (-175, -125). Higher row numbers sit higher
        // on screen.
        int cellSize = 70;
        int start_x = -350;
        int start_y = -350 - 20;

        //打乱选项
        List<string> keyList = new List<string>();

        for (int c = 0; c < timu.idioms.Count; c++)
        {
            HSJL_Idiom idiom = timu.idioms[c];
            HSJL_ChengYu chengyu = new HSJL_ChengYu();
            chengyu.name = idiom.name;
            chengyu.ori = idiom.ori;
            for (int p = 0; p < idiom.positions.Count; p++)
            {
                HSJL_Position pos = idiom.positions[p];
                // A cell already created by an earlier crossing word is reused and only bound to
                // this word, so its hidden character enters keyList just once.
                if (m_objMapping[pos.rowY, pos.columnX] == null)
                {
                    GameObject boxTemplate = GameObject.Find("Canvas/timu_panel/Panel/Box");
                    GameObject box = GameObject.Instantiate(boxTemplate);
                    box.transform.SetParent(boxTemplate.transform.parent);
                    box.transform.localPosition = new Vector3(start_x + (pos.columnX + 0.5f) * cellSize, start_y + (pos.rowY + 0.5f) * cellSize, 0);
                    box.transform.localScale = new Vector3(1, 1, 1);
                    box.GetComponent<HSJL_Box>().myInit(pos.text, pos.isVisible);
                    box.GetComponent<HSJL_Box>().bindToChengYu(chengyu);

                    m_objMapping[pos.rowY, pos.columnX] = box;

                    if (pos.isVisible == false)
                    {
                        keyList.Add(pos.text);
                    }
                }
                else
                {
                    m_objMapping[pos.rowY, pos.columnX].GetComponent<HSJL_Box>().bindToChengYu(chengyu);
                }

            }
            m_chengyuList.Add(chengyu);
        }

        // 随机排列关键字
        int len_nums = keyList.Count;
        // numArr starts as 0 to n-1. After Global.g_randomArr, its order decides which keyList
        // entry each option button shows.
        int[] numArr = new int[len_nums];
        for (int n = 0; n < len_nums; n++)
        {
            numArr[n] = n;
        }
        Global.g_randomArr(ref numArr, len_nums);

        //生成选项
        int keywordsInRow = 8;
        // Options fill rows of 8 from left to right, with each row 74 units lower than the last.
        // For example, j = 9 lands in column 1, row 1, at (-179, 9).
        int boxSize = 74;
        int startPos_x = -290;
        int startPos_y = 120;

        for (int j = 0; j < keyList.Count; j++)
        {
            // The scene's template objects are found by path and cloned; the templates themselves
            // stay where they are.
            GameObject obj_OptionBox = GameObject.Find("Canvas/opt_panel/opt");
            GameObject optBox = GameObject.Instantiate(obj_OptionBox);
            optBox.transform.SetParent(obj_OptionBox.transform.parent);
            optBox.transform.localPosition = new Vector3(startPos_x + (j % keywordsInRow + 0.5f) * boxSize, startPos_y - (j / keywordsInRow + 0.5f) * boxSize, 0);
            optBox.transform.localScale = new Vector3(1, 1, 1);
            optBox.GetComponent<HSJL_OptBox>().myInit(keyList[numArr[j]]);

            m_optBoxList.Add(optBox);
        }

        //生成奖杯
        initTreasureSystem();
    }

    public void OnReturnClick()
    {
        SceneManager.LoadScene("SelectLevel");
    }

    public bool bindOptToFocusBox(HSJL_OptBox opt)
    {
        // This needs m_focusBox to be set. The box records the option and reports whether any of
        // its words has just been completed.
        var bIdiomFinished = m_focusBox.bindOpt(opt);
        opt.bindToBox(m_focusBox);//注意：要双向绑定
        return bIdiomFinished;
    }

    /// <summary>
    /// 检查是否所有成语都OK了
    /// </summary>
    /// <returns></returns>
    public bool checkFinish()
    {
        // Returns false at the first unfinished word. Only when every word is done does it start
        // the finish dialog, which also stops the tick.
        for (int i = 0; i < m_chengyuList.Count; i++)
        {
            if (m_chengyuList[i].bFinish == false)
            {
                return false;
            }
        }
        StartCoroutine(showFinishDlg());
        return true;
    }

    public IEnumerator showFinishDlg()
    {
        CancelInvoke("OnTime");
        yield return new WaitForSeconds(2f);
        GameObject dlg = GameObject.Find("Canvas/FINISH_DLG");

        // The finish dialog receives every word name, the prize codes left after checkPrizeData,
        // the codes of treasures still in m_treasureList, and the seconds left.
        List<string> chengyuList = new List<string>();
        for (int i = 0; i < m_chengyuList.Count; i++)
        {
            chengyuList.Add(m_chengyuList[i].name);
        }

        List<string> prizeList = new List<string>();
        for (int i = 0; i < m_treasureList.Count; i++)
        {
            prizeList.Add(m_treasureList[i].GetComponent<Treasure>().m_prizeCode);
        }


        dlg.GetComponent<HSJL_FinishDlg>().init(chengyuList, m_rawMapData.prizeList, prizeList, m_remainTime);
        dlg.transform.localPosition = Vector3.zero + new Vector3(0, 1500, 0);
        dlg.transform.DOLocalMove(Vector3.zero, 0.5f);
    }

    public void removeTreasure(GameObject obj)
    {
        // Removing a treasure leaves its code out of the list that showFinishDlg passes on, and
        // shifts later entries down one index.
        m_treasureList.Remove(obj);
    }

    /// <summary>
    /// 按照成语进度顺序，查询下一个焦点
    /// </summary>
    public void autoNextFocus()
    {
        bool bFind = false;
        // First looks for an empty box in the words that contain the current focus box, so filling
        // a crossing cell keeps the player inside those words. Boxes showing a wrong character are
        // not empty and are skipped.
        for (int i = 0; i < m_focusBox.m_chengyuList.Count; i++)
        {
            for (int j = 0; j < m_focusBox.m_chengyuList[i].objList.Count; j++)
            {
                HSJL_Box box = m_focusBox.m_chengyuList[i].objList[j].GetComponent<HSJL_Box>();
                if (box.m_disTxt == "")
                {
                    box.setFocusState();
                    bFind = true;
                    break;
                }
            }

            if (bFind)
            {
                break;
            }
        }

        if (bFind == false)
        {
            // Otherwise takes the first empty box anywhere, in word order. If no box is empty, the
            // focus does not move.
            for (int i = 0; i < m_chengyuList.Count; i++)
            {
                for (int j = 0; j < m_chengyuList[i].objList.Count; j++)
                {
                    HSJL_Box box = m_chengyuList[i].objList[j].GetComponent<HSJL_Box>();
                    if (box.m_disTxt == "")
                    {
                        box.setFocusState();
                        bFind = true;
                        return;
                    }
                }
            }
        }
    }

    public void OnTipClick()
    {
        // At least one tip must be in stock; otherwise only the alert sound plays.
        if (UserData.g_fuNum <= 0)
        {
            Global.g_playSound("alert");
            return;
        }

        HSJL_OptBox opt = null;
        // Looks for an option whose text matches the focus box's answer and stops at the first one
        // that is unbound and active. If none is both, opt keeps the last text match, and it stays
        // null when no text matches.
        for (int i = 0; i < m_optBoxList.Count; i++)
        {
            if (m_optBoxList[i].GetComponent<HSJL_OptBox>().m_txt == m_focusBox.m_txt)
            {
                opt = m_optBoxList[i].GetComponent<HSJL_OptBox>();
                if (opt.m_bindBox == null && opt.gameObject.activeSelf == true)
                {
                    break;
                }
            }
        }
        if (opt == null)
        {
            return;
        }

        //填充方框中的文字到2个成语中
        bindOptToFocusBox(opt);

        //招到下一个焦点框
        autoNextFocus();

        Global.g_playSound("tip");
        // The spent tip is written to PlayerPrefs straight away.
        UserData.g_fuNum--;
        PlayerPrefs.SetInt("fu_num", UserData.g_fuNum);
        updateTipBtn();
    }

    public void OnTeaClick()
    {
        if (UserData.g_teaNum <= 0)
        {
            Global.g_playSound("alert");
            return;
        }

        // Adds 50 seconds, capped at the full budget. With g_mp 100 and 70 seconds left, the sum
        // of 120 is cut to 100.
        m_remainTime = m_remainTime + 50;
        if (m_remainTime > UserData.g_mp)
        {
            m_remainTime = UserData.g_mp;
        }
        Global.g_playSound("tea");
        UserData.g_teaNum--;
        PlayerPrefs.SetInt("tea_num", UserData.g_teaNum);
        updateTeaBtn();
        showToast("你喝了一壶茶，顿时感觉精力充沛起来。");
    }

    void showToast(string str)
    {
        Vector3 pos = new Vector3(0, 2.4f, 0);
        // The toast is parented to toastPanel at world position (0, 2.4, 0), then drifts 150 units
        // up over 3 seconds.
        GameObject toast = GameObject.Instantiate(Resources.Load("prefabs/toast") as GameObject, pos, Quaternion.Euler(0, 0, 0), GameObject.Find("Canvas/toastPanel").transform);
        toast.GetComponent<ToastHandler>().m_str = str;
        toast.transform.DOLocalMoveY(toast.transform.localPosition.y + 150, 3);
    }

    private GameObject getRandomUnFinshChip()
    {
        List<GameObject> objList = new List<GameObject>();
        //把未解锁的奖杯列入候选
        for (int y = 0; y < Global.g_gridSize; y++)
        {
            for (int x = 0; x < Global.g_gridSize; x++)
            {
                if (m_objMapping[y, x] != null)
                {
                    if (m_objMapping[y, x].GetComponent<HSJL_Box>().m_bOK == false)
                    {
                        objList.Add(m_objMapping[y, x]);
                    }
                }
            }
        }

        // Random.Range with int arguments excludes the upper bound, so this draws 0 to 99 and
        // reduces it modulo the number of boxes not yet OK.
        int randIdx = Random.Range(0, 100) % objList.Count;
        return objList[randIdx];
    }

    /// <summary>
    /// 奖杯系统
    /// </summary>
    private void initTreasureSystem()
    {

        GameObject treasureMould = GameObject.Find("Canvas/treasurePanel/Treasure");
        float canvas_width = GameObject.Find("Canvas").GetComponent<RectTransform>().rect.width;
        float treasure_point = 30f;
        float treasure_point1 = 60f;
        // Treasures sit at 30% and 60% across the canvas width, at y 523. For a width of 1080, the
        // x values are -540 + 324 = -216 and -540 + 648 = 108.
        Vector3 pos = new Vector3(-canvas_width / 2 + (treasure_point / 100.0f) * canvas_width, 523, 0);
        Vector3 pos1 = new Vector3(-canvas_width / 2 + (treasure_point1 / 100.0f) * canvas_width, 523, 0);
        var posList = new List<Vector3>();
        posList.Add(pos);
        posList.Add(pos1);

        //显示
        for (int i = 0; i < m_rawMapData.prizeList.Count; i++)
        {
            // Each remaining prize takes the next slot in posList, in order.
            GameObject treasure = GameObject.Instantiate(treasureMould);
            treasure.transform.SetParent(treasureMould.transform.parent);
            treasure.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            treasure.transform.localPosition = posList[i];
            treasure.GetComponent<Treasure>().initPrizeCode(m_rawMapData.prizeList[i]);
            m_treasureList.Add(treasure);
        }

    }


}
