/*
 * Runs one level of a matching game in which the player pairs a left text chip with a right text
 * chip to form a listed answer, over three groups shown in turn, against a countdown and a life
 * count. Start loads the level data and drops prizes already recorded as finished, then
 * internalNextPass (directly or after the story dialog) sets up treasures, timer, lives and item
 * counters and builds group 0. Chip clicks, handled in PD_Chip, store the selection here and start
 * the check coroutine, which either clears the pair and moves on to the next group or costs a
 * life. Finishing group 2 opens the finish dialog; reaching zero lives opens the fail dialog.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening.Core;

public class GM_PD : MonoBehaviour
{
    public List<TimuItem_PD> m_timuList = new List<TimuItem_PD>(); //显示的词条
    public List<TimuItem_PD> m_allTimuList = new List<TimuItem_PD>(); //全部词条（包括干扰项）

    private List<GameObject> m_leftChipObjList = new List<GameObject>(); //左边词条对象数组
    private List<GameObject> m_rightChipObjList = new List<GameObject>(); //右边词条对象数组

    public GameObject m_currSelChipLeft; //当前选中的左边词条
    public GameObject m_currSelChipRight; //当前选中的右边词条

    private MapData_PD m_rawMapData; //地图原始数据

    private List<GameObject> m_treasureList = new List<GameObject>();//宝物列表

    private List<string> m_prizeGotList = new List<string>(); //已获得的宝物列表

    /// <summary>
    /// Stays between 0 and 2 while a group is being played; check raises it after each finished
    /// group, and reaching 3 ends the level.
    /// </summary>
    private int m_currGroupIndex = 0; //当前组下标（每组8个词条，一次性加载，到最后要随机调换位置）

    public int m_allTime = 100; //总共时间

    public bool m_isChecking = false; //是否正在进行判定，是的话不允许进行操作
    /// <summary>
    /// Seconds left, reset to m_allTime by internalNextPass and lowered by one on each OnTime tick.
    /// </summary>
    private int m_remainTime; //剩余时间

    /// <summary>
    /// Seeded from UserData.g_hp in internalNextPass; the ginseng button can raise it to at most 5,
    /// which matches the five life icons.
    /// </summary>
    private int m_lifeNum = 3; //生命数

    /// <summary>
    /// Holds one entry per group (indices 0 to 2) and is filled by initPrizeFlagList;
    /// createTimuGroup reads it to decide whether a treasure appears.
    /// </summary>
    private List<bool> m_bTreasureAppearFlag = new List<bool>(); //宝物是否出现的flag列表（与miss组对应）

    private int m_falseNum = 0; //点击x的次数

    /// <summary>
    /// getData must run first, because both the story dialog and internalNextPass read
    /// m_rawMapData.
    /// </summary>
    void Start()
    {
        getData(); //获取赛程数据

        //出现说明dialog
        if (Global.g_bEnableDialog)
        {
            showNpcDialog();
        }
        else
        {
            internalNextPass();
        }

        Global.g_playBGMusic("bird", 1.0f);
    }

    /// <summary>
    /// Rebuilds the board for group indexGroup: it removes the old chips, clears the three
    /// per-group lists, creates and shuffles the new chips, refreshes the life icons and, if this
    /// group is flagged, schedules a treasure one second later.
    /// </summary>
    void createTimuGroup(int indexGroup)
    {
        GameObject goLeft = GameObject.Find("Canvas/timu_panel/left_container");
        GameObject goRight = GameObject.Find("Canvas/timu_panel/right_container");

        //移除之前的词条
        int TOTAL_NUM = 6;
        // Looks up chips by the names createTimu gives them, limited to indices 0 to 5 on each
        // side.
        for (int i = 0; i < TOTAL_NUM; i++)
        {
            string strNameLeft = string.Format("chip_left{0}", i);
            string strNameRight = string.Format("chip_right{0}", i);

            Transform tran1 = goLeft.transform.Find(strNameLeft);
            Transform tran2 = goRight.transform.Find(strNameRight);

            if (tran1 != null)
            {
                Destroy(tran1.gameObject);
            }
            if (tran2 != null)
            {
                Destroy(tran2.gameObject);
            }
        }
        m_timuList.Clear();
        m_leftChipObjList.Clear();
        m_rightChipObjList.Clear();

        //创建题目
        createTimu(indexGroup);

        //随机题目排序
        randomTiMuPosition();

        //更新生命图标
        updateLifeIcon();

        // The flag list must already be filled, so initPrizeFlagList runs before
        // createTimuGroup(0).
        if (m_bTreasureAppearFlag[indexGroup])
        {
            Invoke("appearTreasure", 1.0f);
        }
    }

    //倒记时
    void OnTime()
    {
        // While Global.g_onTimePause is set, ticks are skipped entirely, so no time is lost during
        // the pause.
        if (Global.g_onTimePause) return;

        m_remainTime--;
        Slider slider = GameObject.Find("Canvas/title_panel/MPSlider").GetComponent<Slider>();
        // The slider fills up as time runs out: with m_allTime 100 and maxValue 100, 75 seconds
        // left gives 100 - 0.75 * 100 = 25.
        slider.value = slider.maxValue - ((float)m_remainTime / m_allTime) * slider.maxValue;
        if (m_remainTime == 0)
        {
            CancelInvoke("OnTime");
        }
    }

    /// <summary>
    /// Picks a random chip from either side that is not a distractor and still has m_bAppeared set,
    /// meaning it has not been matched and faded out yet; appearTreasure binds the treasure to it.
    /// </summary>
    GameObject getRandomUnFinshChip()
    {
        List<GameObject> chipList = new List<GameObject>();
        {
            for (int i = 0; i < m_leftChipObjList.Count; i++)
            {
                if (!m_leftChipObjList[i].GetComponent<PD_Chip>().m_bConfuse &&
                    m_leftChipObjList[i].GetComponent<PD_Chip>().m_bAppeared)
                {
                    chipList.Add(m_leftChipObjList[i]);
                }
            }

            for (int i = 0; i < m_rightChipObjList.Count; i++)
            {
                if (!m_rightChipObjList[i].GetComponent<PD_Chip>().m_bConfuse &&
                    m_rightChipObjList[i].GetComponent<PD_Chip>().m_bAppeared)
                {
                    chipList.Add(m_rightChipObjList[i]);
                }
            }
        }

        // The index is a 0 to 99 roll reduced modulo the candidate count; with 6 candidates, a
        // roll of 47 gives chip 5.
        int indexChip = Random.Range(0, 100) % chipList.Count;
        return chipList[indexChip];
    }

    /// <summary>
    /// Allows at most one visible treasure at a time: it returns early if any treasure in the list
    /// is showing.
    /// </summary>
    void appearTreasure()
    {
        //判断是否已经有宝物出现了
        for (int i = 0; i < m_treasureList.Count; i++)
        {
            if (m_treasureList[i].GetComponent<Treasure>().m_bAppear)
            {
                return;
            }
        }

        //找到一个可以用作绑定的Chip
        for (int i = 0; i < m_treasureList.Count; i++)
        {
            // The loop body returns on its first pass, so only the first remaining treasure in the
            // list is bound, with the 0.8f argument passed to startBindToObject.
            m_treasureList[i].GetComponent<Treasure>().startBindToObject(getRandomUnFinshChip(), 0.8f);
            return;
        }
    }

    //显示NPC对话
    private void showNpcDialog()
    {
        GameObject goDlg = Instantiate(Resources.Load("prefabs/StoryDLG")) as GameObject;
        goDlg.transform.parent = GameObject.Find("Canvas").transform;
        goDlg.transform.localScale = Vector3.one;
        goDlg.transform.localPosition = new Vector3(0, 0, 0);

        goDlg.GetComponent<StoryDLG>().show(m_rawMapData.dlgData, storyDlgFinishHandler);
    }

    //重试
    public void renew()
    {
        // Restarts via internalNextPass from the first round, with the treasures (waiting, shown or
        // picked), prizes and prize flags of the last try cleared; only the template stays.
        m_currGroupIndex = 0;
        // The template is kept so that initTreasureSystem can clone it again during the restart.
        GameObject goMould = GameObject.Find("Canvas/treasurePanel/Treasure");
        foreach (Treasure t in GameObject.Find("Canvas").GetComponentsInChildren<Treasure>(true))
        {
            if (t.gameObject != goMould)
            {
                Destroy(t.gameObject);
            }
        }
        m_treasureList.Clear();
        m_prizeGotList.Clear();
        m_bTreasureAppearFlag.Clear();
        // The story dialog handler simply calls internalNextPass, so the cleared lists are rebuilt
        // there from the same prize list.
        storyDlgFinishHandler();
    }

    public void removeTreasure(GameObject obj)
    {
        m_treasureList.Remove(obj);
    }

    /// <summary>
    /// Makes one clone of the treasure template for each prize still left after checkPrizeData,
    /// places it under the template's parent and gives it that prize's code.
    /// </summary>
    void initTreasureSystem()
    {
        GameObject goMould = GameObject.Find("Canvas/treasurePanel/Treasure");
        for (int i = 0; i < m_rawMapData.prizeList.Count; i++)
        {
            GameObject goTreasure = Instantiate(goMould);
            goTreasure.transform.localPosition = goMould.transform.localPosition;
            goTreasure.transform.SetParent(goMould.transform.parent);
            goTreasure.transform.localScale = new Vector3(1, 1, 1);

            goTreasure.GetComponent<Treasure>().initPrizeCode(m_rawMapData.prizeList[i]);
            m_treasureList.Add(goTreasure);
        }
    }

    /// <summary>
    /// Maps the number of remaining prizes onto the three groups: with 0 prizes no group gets a
    /// treasure, with 1 prize one random group, with 2 prizes all but one random group, and with 3
    /// prizes every group.
    /// </summary>
    void initPrizeFlagList()
    {
        int treasureNum = m_rawMapData.prizeList.Count; //宝物数目
        if (treasureNum == 0)
        {
            m_bTreasureAppearFlag.Add(false);
            m_bTreasureAppearFlag.Add(false);
            m_bTreasureAppearFlag.Add(false);
        }
        else if (treasureNum == 1)
        {
            m_bTreasureAppearFlag.Add(false);
            m_bTreasureAppearFlag.Add(false);
            m_bTreasureAppearFlag.Add(false);
            // Random.Range with integer arguments excludes the upper bound, so the chosen index is
            // 0, 1 or 2.
            m_bTreasureAppearFlag[Random.Range(0, 3)] = true;
        }
        else if (treasureNum == 2)
        {
            m_bTreasureAppearFlag.Add(true);
            m_bTreasureAppearFlag.Add(true);
            m_bTreasureAppearFlag.Add(true);
            m_bTreasureAppearFlag[Random.Range(0, 3)] = false;
        }
        else if (treasureNum == 3)
        {
            m_bTreasureAppearFlag.Add(true);
            m_bTreasureAppearFlag.Add(true);
            m_bTreasureAppearFlag.Add(true);
        }
    }

    /// <summary>
    /// Starts or restarts a play-through. Treasures are created before createTimuGroup(0), which
    /// may schedule appearTreasure, so that the treasure list is already filled by then.
    /// </summary>
    void internalNextPass()
    {
        Global.g_playSound("pd_start");

        //显示主界面
        gameObject.SetActive(true);

        showCloudDLG();

        initTreasureSystem();

        m_remainTime = m_allTime;
        m_lifeNum = UserData.g_hp;
        m_falseNum = 0;
        GameObject.Find("Canvas/title_panel/MPSlider").GetComponent<Slider>().maxValue = m_allTime;
        // The first tick fires with no delay, so m_remainTime drops to m_allTime - 1 right away;
        // after that it ticks once per second until OnTime cancels it at zero.
        InvokeRepeating("OnTime", 0.0f, 1.0f);

        updateTipBtn();
        updateTeaBtn();
        updateShengBtn();
        initPrizeFlagList();

        createTimuGroup(0);
    }

    //故事dlg结束处理
    private void storyDlgFinishHandler()
    {
        internalNextPass();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnReturnClick();
        }
    }

    //返回按钮按下
    public void OnReturnClick()
    {
        SceneManager.LoadScene("SelectLevel");
    }

    /// <summary>
    /// Splits the comma-separated answer and distractor fields of the requested group (0 to 2) into
    /// items, real answers first, then creates a left chip and a right chip for each item at the
    /// same index i.
    /// </summary>
    void createTimu(int indexGroup) //创建题目
    {
        string[] strTimu = { "" };
        string[] strConfuse = { "" };

        if (indexGroup == 0)
        {
            strTimu = m_rawMapData.timu1.Split(',');
            strConfuse = m_rawMapData.confuse1.Split(',');
        }
        else if (indexGroup == 1)
        {
            strTimu = m_rawMapData.timu2.Split(',');
            strConfuse = m_rawMapData.confuse2.Split(',');
        }
        else if (indexGroup == 2)
        {
            strTimu = m_rawMapData.timu3.Split(',');
            strConfuse = m_rawMapData.confuse3.Split(',');
        }

        // m_allTimuList gets the same items but is not cleared by createTimuGroup, so it collects
        // items from every group built so far.
        for (int i = 0; i < strTimu.Length; i++)
        {
            TimuItem_PD item = new TimuItem_PD(strTimu[i], false);
            m_timuList.Add(item);
            m_allTimuList.Add(item);
        }

        for (int i = 0; i < strConfuse.Length; i++)
        {
            TimuItem_PD item = new TimuItem_PD(strConfuse[i], true);
            m_timuList.Add(item);
            m_allTimuList.Add(item);
        }

        GameObject goLeftContainer = GameObject.Find("Canvas/timu_panel/left_container");
        GameObject goRightContainer = GameObject.Find("Canvas/timu_panel/right_container");

        GameObject pd_chipMould = Resources.Load("prefabs/pd_chip") as GameObject;
        // Names follow the pattern chip_left{i} / chip_right{i}; createTimuGroup's removal and
        // PD_Chip's left/right test both rely on these names.
        for (int i = 0; i < m_timuList.Count; i++)
        {
            bool bConfuse = m_timuList[i].m_bConfuse;

            GameObject goPd_chipLeft = Instantiate(pd_chipMould);
            goPd_chipLeft.transform.SetParent(goLeftContainer.transform);
            goPd_chipLeft.transform.localScale = new Vector3(1, 1, 1);
            goPd_chipLeft.name = "chip_left" + i;
            PD_Chip chipLeft = goPd_chipLeft.GetComponent<PD_Chip>();
            chipLeft.init(m_timuList[i].m_left, bConfuse);
            m_leftChipObjList.Add(goPd_chipLeft);

            GameObject goPd_chipRight = Instantiate(pd_chipMould);
            goPd_chipRight.transform.SetParent(goRightContainer.transform);
            goPd_chipRight.transform.localScale = new Vector3(1, 1, 1);
            goPd_chipRight.name = "chip_right" + i;
            PD_Chip chipRight = goPd_chipRight.GetComponent<PD_Chip>();
            chipRight.init(m_timuList[i].m_right, bConfuse);
            m_rightChipObjList.Add(goPd_chipRight);
        }
    }

    /// <summary>
    /// Gives each side its own independently reordered order of slots, so an item's two halves
    /// usually sit at different heights.
    /// </summary>
    void randomTiMuPosition() //随机两边题目位置
    {
        int num = m_leftChipObjList.Count;

        int[] randoms_l = new int[num];
        int[] randoms_r = new int[num];
        for (int i = 0; i < num; i++)
        {
            randoms_l[i] = i;
            randoms_r[i] = i;
        }

        Global.g_randomArr(ref randoms_l, num);
        Global.g_randomArr(ref randoms_r, num);

        int beginY = -320;
        int space = 120;
        for (int i = 0; i < num; i++)
        {
            int rl = randoms_l[i];
            int rr = randoms_r[i];

            // Slot rl maps to y = -320 + 120 * rl: slot 0 is at -320 and slot 3 is at 40.
            Vector3 tarPosL = new Vector3(0, beginY + space * rl, 0);
            Vector3 tarPosR = new Vector3(0, beginY + space * rr, 0);

            m_leftChipObjList[i].transform.localPosition = tarPosL + new Vector3(0, 1000, 0);
            m_rightChipObjList[i].transform.localPosition = tarPosR + new Vector3(0, 1000, 0);

            m_leftChipObjList[i].GetComponent<PD_Chip>().m_posIndex = rl;
            m_rightChipObjList[i].GetComponent<PD_Chip>().m_posIndex = rr;

            // Chips start 1000 units above their slot and drop into place over 0.5 s plus 0.1 s
            // per slot, so slot 3 lands after 0.8 s. m_posIndex keeps the slot for the gap-closing
            // step in check.
            m_leftChipObjList[i].transform.DOLocalMove(tarPosL, 0.5f + randoms_l[i] * 0.1f);
            m_rightChipObjList[i].transform.DOLocalMove(tarPosR, 0.5f + randoms_r[i] * 0.1f);
        }
    }

    /// <summary>
    /// Keeps only the prizes that UserDBHandler does not report as finished; the filtered list then
    /// drives treasure creation, the appearance flags and the finish dialog.
    /// </summary>
    void checkPrizeData()
    {
        List<string> valList = new List<string>();

        for (int i = 0; i < m_rawMapData.prizeList.Count; i++)
        {
            if (!UserDBHandler.bFinishInPrizeTB(m_rawMapData.prizeList[i]))
            {
                valList.Add(m_rawMapData.prizeList[i]);
            }
        }

        m_rawMapData.prizeList = valList;
    }

    //获取数据
    void getData()
    {
        // Reads the level file named in Global.g_loadingLevelInfo.
        m_rawMapData = MapData_PD.readData(Global.g_loadingLevelInfo.m_dataFileName);

        checkPrizeData();
    }

    //爆炸干扰词条
    void bombConfuseItems()
    {
        // Called once all real items in a group are matched; it blows up every distractor chip on
        // both sides and plays one explosion sound per distractor.
        for (int i = 0; i < m_leftChipObjList.Count; i++)
        {
            if (m_leftChipObjList[i].GetComponent<PD_Chip>().m_bConfuse)
            {
                m_leftChipObjList[i].GetComponent<PD_Chip>().bombAsConfuse();

                Global.g_playSound("pd_explosion");
            }
        }

        for (int i = 0; i < m_rightChipObjList.Count; i++)
        {
            if (m_rightChipObjList[i].GetComponent<PD_Chip>().m_bConfuse)
            {
                m_rightChipObjList[i].GetComponent<PD_Chip>().bombAsConfuse();

                Global.g_playSound("pd_explosion");
            }
        }
    }

    /// <summary>
    /// 如果绑定了未提取的宝物则提取
    /// </summary>
    bool checkTreasurePicked()
    {
        // Only the first showing treasure is considered. It counts as picked only if it is bound
        // to the left or right chip of the pair just matched, and then picked adds to
        // m_prizeGotList through the ref argument.
        Treasure t = null;
        for (int i = 0; i < m_treasureList.Count; i++)
        {
            if (m_treasureList[i].GetComponent<Treasure>().m_bAppear)
            {
                t = m_treasureList[i].GetComponent<Treasure>();
                break;
            }
        }

        if (t != null)
        {
            if (t.m_bind_object == m_currSelChipLeft ||
                t.m_bind_object == m_currSelChipRight)
            {
                t.picked(ref m_prizeGotList, GameObject.Find("Canvas/treasurePanel").transform);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Runs on the PD_Chip that completed the pair. m_isChecking blocks further chip clicks until
    /// the last line resets it, so both selection fields stay set for the whole coroutine.
    /// </summary>
    public IEnumerator check() //判断是否匹配
    {
        m_isChecking = true;

        bool bFind = false;
        // The answer is the left text followed by the right text, so order matters: left "ab" with
        // right "cd" matches only an answer of "abcd".
        string strCombine = m_currSelChipLeft.GetComponent<PD_Chip>().getTxt() + m_currSelChipRight.GetComponent<PD_Chip>().getTxt();
        TimuItem_PD foundItem = null;

        // Only the first unfinished real item with that answer is marked done, so a repeated
        // answer needs one match per copy; distractors can never match.
        for (int i = 0; i < m_timuList.Count; i++)
        {
            if (m_timuList[i].m_state == 0) //处于未完成状态
            {
                if (!m_timuList[i].m_bConfuse)
                {
                    if (m_timuList[i].m_answer == strCombine)
                    {
                        m_timuList[i].m_state = 1;
                        foundItem = m_timuList[i];
                        bFind = true;
                        break;
                    }
                }
            }
        }

        if (bFind)
        {
            m_currSelChipLeft.GetComponent<PD_Chip>().bomb();
            m_currSelChipRight.GetComponent<PD_Chip>().bomb();

            CiTiao ciTiao = DBHandler.searchCiTiao(foundItem.m_answer);

            // The chips fade over 0.4 s in PD_Chip.bomb; the effect and treasure check come after
            // this 0.3 s pause.
            yield return new WaitForSeconds(0.3f);

            //爆炸的同时播放特效
            Effect.createPD_CYBomb_Ef(GameObject.Find("Canvas/ciyu_panel/success").transform.position);

            //提取宝物
            bool bTreasurePicked = checkTreasurePicked();
            // When a treasure was picked, both the explosion sound and the success sound are
            // skipped.
            if (!bTreasurePicked)
            {
                Global.g_playSound("pd_explosion");
            }

            yield return new WaitForSeconds(0.5f);

            // Closes the gap: every chip on a side in a higher slot than the matched chip moves
            // down one slot spacing (120) and lowers its m_posIndex. For a match in slot 2, chips
            // in slots 3 and 4 move to 2 and 3.
            int indexLeft = m_currSelChipLeft.GetComponent<PD_Chip>().m_posIndex;
            int indexRight = m_currSelChipRight.GetComponent<PD_Chip>().m_posIndex;

            int delDis = 120;

            for (int i = 0; i < m_leftChipObjList.Count; i++)
            {
                if (m_leftChipObjList[i].GetComponent<PD_Chip>().m_posIndex > indexLeft)
                {
                    m_leftChipObjList[i].transform.DOLocalMoveY(m_leftChipObjList[i].transform.localPosition.y - delDis, 0.5f);
                    m_leftChipObjList[i].GetComponent<PD_Chip>().m_posIndex--;
                }
            }

            for (int i = 0; i < m_rightChipObjList.Count; i++)
            {
                if (m_rightChipObjList[i].GetComponent<PD_Chip>().m_posIndex > indexRight)
                {
                    m_rightChipObjList[i].transform.DOLocalMoveY(m_rightChipObjList[i].transform.localPosition.y - delDis, 0.5f);
                    m_rightChipObjList[i].GetComponent<PD_Chip>().m_posIndex--;
                }
            }
            m_currSelChipLeft.GetComponent<PD_Chip>().disappear();
            m_currSelChipRight.GetComponent<PD_Chip>().disappear();


            // Clearing the selection here means the next click starts a fresh pair.
            m_currSelChipLeft = null;
            m_currSelChipRight = null;

            if (!bTreasurePicked)
            {
                Global.g_playSound("pd_right");
            }

            //出现正确说明
            GameObject goRightExp = GameObject.Find("Canvas/ciyu_panel/success");

            //匹配的两个item移走
            GameObject goLeft = GameObject.Find("Canvas/ciyu_panel/left_patch");
            GameObject goRight = GameObject.Find("Canvas/ciyu_panel/right_patch");

            goLeft.transform.localPosition = Global.FAR_AWAY;
            goRight.transform.localPosition = Global.FAR_AWAY;

            goRightExp.SetActive(true);
            // The explanation text comes from the DBHandler entry looked up by the matched answer.
            goRightExp.transform.Find("name").GetComponent<Text>().text = ciTiao.chengyu;
            goRightExp.transform.Find("pinyin").GetComponent<Text>().text = ciTiao.pinyin;
            goRightExp.transform.Find("mean").GetComponent<Text>().text = ciTiao.mean;
            goRightExp.transform.localScale = new Vector3(0, 0, 0);
            goRightExp.transform.DOScale(Vector3.one, 0.5f);

            //判断是否可通关
            bool bCheckedFinish = true;
            // The group is finished only when no item in m_timuList, distractors included, is
            // still in state 0.
            for (int i = 0; i < m_timuList.Count; i++)
            {
                if (m_timuList[i].m_state == 0)
                {
                    bCheckedFinish = false;
                    break;
                }
            }
            if (bCheckedFinish)
            {
                //爆炸干扰词条
                bombConfuseItems();

                m_currGroupIndex++;
                // After group 2, input stays disabled until showFinishDlg re-enables it one second
                // later.
                if (m_currGroupIndex == 3)
                {
                    Global.g_disableInput();
                    //显示通关Dlg
                    Invoke("showFinishDlg", 1.0f);
                }
                else
                {
                    createTimuGroup(m_currGroupIndex);
                }
            }
        }
        else
        {
            // Wrong pair: after the effect and sound, the two preview patches slide out to x =
            // ±600 and both chips are deselected.
            yield return new WaitForSeconds(0.3f);

            Effect.createPD_Sad_Ef(GameObject.Find("Canvas/ciyu_panel/success").transform.position + new Vector3(0, 0.7f, 0));

            Global.g_playSound("pd_false");

            yield return new WaitForSeconds(0.8f);

            GameObject goLeft = GameObject.Find("Canvas/ciyu_panel/left_patch");
            GameObject goRight = GameObject.Find("Canvas/ciyu_panel/right_patch");

            goLeft.transform.DOLocalMoveX(-600, 0.2f);
            goRight.transform.DOLocalMoveX(600, 0.2f);

            m_currSelChipLeft.GetComponent<PD_Chip>().setSelectState(false);
            m_currSelChipRight.GetComponent<PD_Chip>().setSelectState(false);

            m_currSelChipLeft = null;
            m_currSelChipRight = null;

            // At zero lives, input is disabled and the fail dialog opens; showFailDlg turns input
            // back on.
            m_lifeNum--;
            m_falseNum++;
            updateLifeIcon();

            showToast("你气急败坏地干着，不小心被小刺所伤。");

            //游戏失败
            if (m_lifeNum == 0)
            {
                Global.g_disableInput();
                StartCoroutine(showFailDlg());
            }
        }

        m_isChecking = false;
    }


    void showFinishDlg() //显示结束对话框
    {
        // Passes the filtered prize list, the prizes picked and the seconds left to the finish
        // dialog, which slides in from 1500 units above the centre.
        CancelInvoke("OnTime"); //暂停计时器

        Global.g_playSound("gamepass");

        GameObject goDlg = GameObject.Find("Canvas/FINISH_DLG");
        PD_FinishDlg dlg = goDlg.GetComponent<PD_FinishDlg>();
        dlg.init(m_rawMapData.prizeList, m_prizeGotList, m_remainTime);
        goDlg.transform.localPosition = Vector3.zero + new Vector3(0, 1500, 0);
        goDlg.transform.DOLocalMove(Vector3.zero, 0.5f);

        Global.g_enableInput();
    }

    public IEnumerator showFailDlg()
    {
        // Stops the timer at once, then waits two seconds before sliding the fail dialog in.
        CancelInvoke("OnTime"); //暂停计时器
        Global.g_playSound("fail");

        yield return new WaitForSeconds(2.0f);

        GameObject goDlg = GameObject.Find("Canvas/FAIL_DLG");
        goDlg.transform.localPosition = Vector3.zero + new Vector3(0, 1500, 0);
        goDlg.transform.DOLocalMove(Vector3.zero, 0.5f);

        Global.g_enableInput();
    }

    void updateLifeIcon() //更新生命图标
    {
        // Icons are named life_icon1 to life_icon5; the first m_lifeNum of them are shown and
        // shaken, and the rest are hidden.
        int TOTAL_NUM = 5;
        for (int i = 0; i < TOTAL_NUM; i++)
        {
            string strName = string.Format("Canvas/title_panel/life_icon{0}", i + 1);

            GameObject goIcon = GameObject.Find(strName);
            if (i < m_lifeNum)
            {
                goIcon.SetActive(true);
                goIcon.transform.DOShakeScale(1, 0.5f, 10, 90, true);
            }
            else
            {
                goIcon.SetActive(false);
            }
        }
    }

    void showToast(string str) //Toast tishi
    {
        // Spawns the toast under toastPanel at world position (0, 2.4, 0) and floats it up 150
        // local units over 3 s.
        Vector3 pos = new Vector3(0, 2.4f, 0);

        GameObject goToast = Instantiate(Resources.Load("prefabs/toast") as GameObject, pos, Quaternion.Euler(0, 0, 0), GameObject.Find("Canvas/toastPanel").transform);
        goToast.GetComponent<ToastHandler>().m_str = str;
        goToast.transform.DOLocalMoveY(goToast.transform.localPosition.y + 150, 3);
    }

    //加时器
    public void OnTeaClick()
    {
        if (UserData.g_teaNum <= 0)
        {
            Global.g_playSound("alert");
            return;
        }

        // Adds half of the total time, capped at the total: with m_allTime 100, 30 seconds left
        // becomes 80, while 70 would become 120 and is cut to 100.
        m_remainTime += m_allTime / 2;
        if (m_remainTime > m_allTime)
        {
            m_remainTime = m_allTime;
        }
        Global.g_playSound("tea");

        // 扣除一个瓶
        UserData.g_teaNum--;
        PlayerPrefs.SetInt("tea_num", UserData.g_teaNum);

        updateTeaBtn();
        showToast("你喝了一壶茶，顿时感觉精力充沛起来。");
    }

    //人参
    public void OnHealthFoodClick()
    {
        if (UserData.g_shengNum <= 0)
        {
            Global.g_playSound("alert");
            return;
        }
        // No ginseng is used when lives are already at 5.
        if (m_lifeNum < 5)
        {
            m_lifeNum++;
            updateLifeIcon();
            Global.g_playSound("tea");

            // 扣除一份
            UserData.g_shengNum--;
            PlayerPrefs.SetInt("sheng_num", UserData.g_shengNum);

            updateShengBtn();

            showToast("你吃下点人参，脸色顿时红润了不少。");
        }
        else
        {
            showToast("老大，虽然咱家大业大不缺钱，可人参也不能当饭吃啊！");
        }
    }

    //日记
    public void OnTipClick()
    {
        if (UserData.g_fuNum <= 0)
        {
            Global.g_playSound("alert");
            return;
        }

        string strTip = "";
        // Shows the answer of the first item still in state 0, in list order, where real items
        // come before distractors.
        for (int i = 0; i < m_timuList.Count; i++)
        {
            if (m_timuList[i].m_state == 0)
            {
                strTip = m_timuList[i].m_answer;
                break;
            }
        }

        // With nothing left to hint, it returns before spending a charm.
        if (strTip == "")
        {
            return;
        }

        // Moves the charm to y = 750 and restarts its DOTweenPath, so it plays its path from the
        // top each time.
        GameObject.Find("Canvas/fu/Text").GetComponent<Text>().text = strTip;
        GameObject.Find("Canvas/fu").transform.localPosition = new Vector3(0, 750, 0);
        GameObject.Find("Canvas/fu").GetComponent<DOTweenPath>().DORestart();

        Global.g_playSound("tip");

        // 扣除一张
        UserData.g_fuNum--;
        PlayerPrefs.SetInt("fu_num", UserData.g_fuNum);

        updateTipBtn();

        showToast("你掏出锦囊，只见天空远远飘来一张符。");
    }

    void updateTipBtn()
    {
        GameObject.Find("Canvas/title_panel/fuBtn/Text").GetComponent<Text>().text = UserData.g_fuNum.ToString();
    }

    void updateTeaBtn()
    {
        GameObject.Find("Canvas/title_panel/teaBtn/Text").GetComponent<Text>().text = UserData.g_teaNum.ToString();
    }

    void updateShengBtn()
    {
        GameObject.Find("Canvas/title_panel/shengBtn/Text").GetComponent<Text>().text = UserData.g_shengNum.ToString();
    }

    /// <summary>
    /// Opens the cloud dialog with the left and right cloud images in play mode 0.
    /// </summary>
    void showCloudDLG()
    {
        GameObject goDlg = Instantiate(Resources.Load("prefabs/CLOUD_DLG")) as GameObject;
        goDlg.transform.parent = GameObject.Find("Canvas").transform;
        goDlg.transform.localScale = Vector3.one;
        goDlg.transform.localPosition = new Vector3(0, 0, 0);

        goDlg.GetComponent<MoveCloudDLG>().initByPicName("pic/ui/left_cloud", "pic/ui/right_cloud");
        goDlg.GetComponent<MoveCloudDLG>().movePlayMode(0);
    }
}
