/*
 * Runs a matching level on a canvas: word pairs from the level data are split into left and right
 * leaves, and the player drags a line from one leaf to another to match them. Start loads the
 * data, optionally plays a story dialog, then builds the bridge, lives, treasures, countdown and
 * the first leaf group. Update handles the drag. A correct match adds a bridge tile and moves the
 * scene along, and a wrong one costs a life. The fifth match loads the second group, and the tenth
 * opens the finish dialog. Input is blocked while match and miss animations run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class GM_LX : MonoBehaviour
{
    /// <summary>
    /// Leaf under the pointer. This class only reads it: whatever it holds at mouse-down becomes
    /// the first leaf of a drag.
    /// </summary>
    public static GameObject g_currEnterLeaf;
    /// <summary>
    /// One item per pair of the current group; both leaves of a pair are initialised with the same
    /// item object, which is what checkTimu compares.
    /// </summary>
    public List<TimuItem_LX> m_timuList = new List<TimuItem_LX>();
    /// <summary>
    /// Two leaves per item, added left then right; rebuilt by createTimu for each group.
    /// </summary>
    List<GameObject> m_leafList = new List<GameObject>();
    GameObject m_firstLeaf, m_secondLeaf;

    /// <summary>
    /// Spacing of bridge tiles in local units: tile clones, the placed tiles and each bridge or
    /// role step use it. Raised to 260 at the last match so the role's final step is longer.
    /// </summary>
    int body_len = 170;
    MapData_LX m_rawMapData;
    List<GameObject> m_treasureList = new List<GameObject>();
    List<string> m_prizeGotList = new List<string>();
    List<string> m_gotRelatedCY = new List<string>();
    /// <summary>
    /// Count of wrong matches.
    /// </summary>
    int m_falseNum=0;
    /// <summary>
    /// While true, Update ignores everything except Escape.
    /// </summary>
    bool m_blocked=false;
    /// <summary>
    /// Index of the last completed match; -1 means none yet, so the first match makes it 0 and
    /// lands on tile slot 0.
    /// </summary>
    int m_indexFinshed = -1;
    int m_lifeNum = 2;
    /// <summary>
    /// One flag per group, index 0 for the first and 1 for the second; filled by initPrizeFlagList
    /// and read in createTimu.
    /// </summary>
    List<bool> m_bTreasureAppearFlag = new List<bool>();

    /// <summary>
    /// Countdown length in OnTime ticks, one per second; also the slider's maximum.
    /// </summary>
    public int m_allTime = 100;
    int m_remainTime;
    // Start is called before the first frame update
    void Start()
    {
        // getData must run before either branch, because the dialog and the setup both read
        // m_rawMapData.
        Global.g_playBGMusic("river", 1.0f);
        getData();
        if (Global.g_bEnableDialog)
            showNpcDialog();
        else
            storyDlgFinishHandler();
    }
    /// <summary>
    /// Shows the stored count of tip items.
    /// </summary>
    void updateTipBtn()
    {
        GameObject.Find("Canvas/Image/titlePanel/fuBtn/Text").GetComponent<Text>().text = UserData.g_fuNum.ToString();
    }
    /// <summary>
    /// Shows the stored count of life items.
    /// </summary>
    void updateShengBtn()
    {
        GameObject.Find("Canvas/Image/titlePanel/shengBtn/Text").GetComponent<Text>().text = UserData.g_shengNum.ToString();

    }

    /// <summary>
    /// Spawns the cloud prefab in the canvas centre and starts its play mode 0.
    /// </summary>
    void showCloudDLG()
    {
        GameObject dlg = Instantiate(Resources.Load("prefabs/CLOUD_DLG")as GameObject);
        dlg.transform.parent = GameObject.Find("Canvas").transform;
        dlg.transform.localScale = Vector3.one;
        dlg.transform.localPosition = new Vector3(0, 0, 0);
        dlg.GetComponent<MoveCloudDLG>().initByPicName("pic/ui/left_cloud", "pic/ui/right_cloud");
        dlg.GetComponent<MoveCloudDLG>().movePlayMode(0);
    }

    /// <summary>
    /// Sets up the first group. createTimu needs m_bTreasureAppearFlag, so initPrizeFlagList must
    /// have run first. It also restarts the countdown, with OnTime called at once and then every
    /// second.
    /// </summary>
    void internalNextPass()
    {
        Global.g_playSound("pd_start");
        showCloudDLG();
        createBridge();
        createTimu(true);
        updateLifeIcon();
        updateShengBtn();
        updateTipBtn();
        randomTiMuPosition();
        m_remainTime = m_allTime;
        GameObject.Find("Canvas/Image/titlePanel/MPSlider").GetComponent<Slider>().maxValue = m_allTime;
        InvokeRepeating("OnTime", 0, 1);
    }

    /// <summary>
    /// Shows the first m_lifeNum of the five icons lifeIcon1..lifeIcon5 and hides the rest; e.g. 2
    /// lives show icons 1 and 2, and each shown icon shakes.
    /// </summary>
    void updateLifeIcon()
    {
        int len = 5;
        for (int i=0; i < len; ++i)
        {
            GameObject icon = GameObject.Find(string.Format("Canvas/Image/titlePanel/lifeDis/lifeIcon{0}", (i + 1)));
            if(i<m_lifeNum)
            {
                icon.SetActive(true);
                icon.transform.DOShakeScale(1.0f, 0.5f, 10, 90f, true);
            }
            else
            {
                icon.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Replaces the leaves with the second group from the left2/right2/tip2 data and scatters them;
    /// lives are kept.
    /// </summary>
    void nextGroupTimu()
    {
        createTimu(false);
        randomTiMuPosition();
    }

    /// <summary>
    /// Shows the story lines from the level data; storyDlgFinishHandler is passed as the callback
    /// for when it ends.
    /// </summary>
    void showNpcDialog()
    {
        GameObject doc = Instantiate(Resources.Load("prefabs/StoryDLG") as GameObject);
        doc.transform.parent = GameObject.Find("Canvas").transform;
        doc.transform.localScale = Vector3.one;
        doc.transform.localPosition = new Vector3(0, 0, 0);
        doc.GetComponent<StoryDLG>().show(m_rawMapData.dlgData, new FinishHandler(storyDlgFinishHandler));
    }

    /// <summary>
    /// Shared entry after the story, or straight from Start when dialogs are off; the order matters
    /// because flags and treasures must exist before createTimu runs.
    /// </summary>
    void storyDlgFinishHandler()
    {
        gameObject.SetActive(true);
        initTreasureSystem();
        initPrizeFlagList();
        internalNextPass();
    }

    /// <summary>
    /// Blocks input and puts every active leaf except the two being matched into the lock state, so
    /// the pair keeps its look during the animation.
    /// </summary>
    void lockUserAction()
    {
        m_blocked = true;
        for (int i = 0; i < m_leafList.Count; ++i)
        {
            if(m_leafList[i].gameObject.activeSelf&&(m_firstLeaf!=m_leafList[i])&&(m_secondLeaf!=m_leafList[i]))
            {
                m_leafList[i].GetComponent<LX_Leaf>().setLockState();
            }
        }
    }

    /// <summary>
    /// Clears the block and unlocks every active leaf, the last matched pair included.
    /// </summary>
    void unlockUserAction()
    {
        m_blocked = false;
        for (int i = 0; i < m_leafList.Count; ++i)
        {
            if(m_leafList[i].gameObject.activeSelf)
            {
                m_leafList[i].GetComponent<LX_Leaf>().setUnLockState();
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Escape leaves the level even while input is blocked.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            OnReturnClick();
            return;
        }
        if (m_blocked)
            return;
        //down
        if(Input.GetMouseButtonDown(0))
        {
            // A press only starts a drag when a leaf is under the pointer; the line effect is then
            // shown.
            if (g_currEnterLeaf != null)
            {
                m_firstLeaf = g_currEnterLeaf;
                GameObject.Find("Canvas/Image/LineParticle").SetActive(true);
            }
        }

        //move
        if (Input.GetMouseButton(0))
        {
            // While held, the line runs from the first leaf to the pointer converted to world
            // space, with z forced to 0.
            if(m_firstLeaf!=null)
            {
                Vector3 firstPos = new Vector3(m_firstLeaf.transform.position.x,m_firstLeaf.transform.position.y,0);
                Vector3 curPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Vector3 secondPos = new Vector3(curPos.x, curPos.y,0);

                LineParticle line = GameObject.Find("Canvas/Image/LineParticle").GetComponent<LineParticle>();
                line.SetPosition(0, firstPos);
                line.SetPosition(1, secondPos);

            }
        }

        //up
        if (Input.GetMouseButtonUp(0))
        {
            // On release, looks for the leaf under the pointer. A hit only counts if it is a
            // different, active leaf and a first leaf exists. Otherwise the loop goes on, and the
            // line is hidden at the end.
            for(int i=0;i<m_leafList.Count;++i)
            {
                if(RectTransformUtility.RectangleContainsScreenPoint(m_leafList[i].GetComponent<Image>().rectTransform,Input.mousePosition,Camera.main))
                {
                    m_secondLeaf = m_leafList[i];
                    if((m_firstLeaf!=m_secondLeaf)&&m_firstLeaf&&m_secondLeaf&&m_firstLeaf.activeSelf&&m_secondLeaf.activeSelf)
                    {
                        // Snaps the line end to the second leaf's centre instead of the pointer.
                        Vector3 firstPos = new Vector3(m_firstLeaf.transform.position.x, m_firstLeaf.transform.position.y, 0);
                        Vector3 secondPos = new Vector3(m_secondLeaf.transform.position.x, m_secondLeaf.transform.position.y, 0);
                        LineParticle line = GameObject.Find("Canvas/Image/LineParticle").GetComponent<LineParticle>();
                        line.SetPosition(0, firstPos);
                        line.SetPosition(1, secondPos);
                        if (checkTimu())
                        {
                            // Locks input and marks the item solved (state 1) at once, so
                            // OnTipClick no longer offers it.
                            lockUserAction();
                            m_firstLeaf.GetComponent<LX_Leaf>().m_timuItem.m_state = 1;
                            m_indexFinshed++;

                            // Tip and related word are read now because both leaf fields are
                            // cleared at the end of the tween callback.
                            string result = m_firstLeaf.GetComponent<LX_Leaf>().m_timuItem.m_tip;
                            string relatedCY = m_firstLeaf.GetComponent<LX_Leaf>().m_timuItem.m_relatedCY;

                            // Both leaves meet at the midpoint; the last-sibling calls draw them
                            // above the other leaves.
                            Vector3 targetPos = new Vector3((firstPos.x + secondPos.x)/2, (firstPos.y + secondPos.y) / 2f, 0);
                            m_secondLeaf.transform.SetAsLastSibling();
                            m_firstLeaf.transform.SetAsLastSibling();
                            m_firstLeaf.transform.DOMove(targetPos, 0.5f);
                            m_secondLeaf.transform.DOMove(targetPos,0.5f).OnComplete(()=> {
                                Global.g_playSound("get2");
                                // Leaf position plus its parent's local offset, used to place the
                                // burst, the tip text and the hammer in the parent's space.
                                Vector3 pos = m_firstLeaf.transform.localPosition + m_firstLeaf.transform.parent.localPosition;
                                Effect.createLX_LeafBomb_Ef(GameObject.Find("Canvas").transform, pos);
                                // Must run before m_firstLeaf and m_secondLeaf are set to null
                                // below, since it compares the treasure's bound object with them.
                                checkTreasurePicked();
                                m_gotRelatedCY.Add(relatedCY);
                                GameObject txt = GameObject.Find("Canvas/Image/result_txt");
                                GameObject txtObj = Instantiate(txt);
                                txtObj.transform.parent = txt.transform.parent;
                                txtObj.transform.localScale = Vector3.one;
                                txtObj.transform.localPosition = pos;
                                txtObj.GetComponent<Text>().text = result;
                                // The solved tip text floats up 700 units over 3 seconds and is
                                // then destroyed.
                                txtObj.transform.DOLocalMoveY(txtObj.transform.localPosition.y + 700, 3f).OnComplete(()=> {
                                    Destroy(txtObj);
                                });
                                // A clone of the hidden b_body tile flies from the first leaf to
                                // slot m_indexFinshed, e.g. match index 3 lands at x = -124 +
                                // 170*3 = 386, y = 440.
                                GameObject tmpBridgeBody = GameObject.Find("Canvas/Image/bridge/b_body");
                                GameObject bridgeBodyObj = Instantiate(tmpBridgeBody);
                                bridgeBodyObj.transform.SetParent(tmpBridgeBody.transform.parent);
                                bridgeBodyObj.transform.localScale = Vector3.one;
                                bridgeBodyObj.SetActive(true);
                                bridgeBodyObj.transform.position = m_firstLeaf.transform.position;

                                Vector3 pos_bridge0 = new Vector3(-124, 440, 0);
                                bridgeBodyObj.transform.DOLocalMove(pos_bridge0 + new Vector3(body_len * m_indexFinshed, 0, 0), 0.5f).OnComplete(()=> {
                                    GameObject role = GameObject.Find("Canvas/Image/role");
                                    role.GetComponent<Animator>().SetInteger("status", 1);
                                    // For match indices 0 to 7 the bridge scrolls left by one tile
                                    // and the role walks in place. At 8 and 9 the role itself
                                    // walks right, 170 units and then 170+90 = 260 units. Input
                                    // comes back only after that walk.
                                    if(m_indexFinshed<8)
                                    {
                                        GameObject bridge = GameObject.Find("Canvas/Image/bridge");
                                        bridge.transform.DOLocalMoveX(bridge.transform.localPosition.x - body_len, 1.5f).SetEase(Ease.Linear).OnComplete(()=> {
                                            unlockUserAction();
                                            role.GetComponent<Animator>().SetInteger("status", 0);
                                        });
                                    }
                                    else
                                    {
                                        if(m_indexFinshed==9)
                                        {
                                            body_len += 90;
                                        }
                                        role.transform.DOLocalMoveX(role.transform.localPosition.x + body_len, 1.5f).SetEase(Ease.Linear).OnComplete(()=> {
                                            unlockUserAction();
                                            role.GetComponent<Animator>().SetInteger("status", 0);
                                        });
                                    }
                                    // The fifth match (index 4) swaps in the second group while
                                    // the walk is still running.
                                    if(m_indexFinshed==4)
                                    {
                                        nextGroupTimu();
                                    }
                                });

                                m_firstLeaf.GetComponent<LX_Leaf>().bomb();
                                m_secondLeaf.GetComponent<LX_Leaf>().bomb();
                                m_firstLeaf = null;
                                m_secondLeaf = null;

                                // The tenth match (index 9) ends the level: the finish dialog
                                // appears 3 seconds later.
                                if(m_indexFinshed==9)
                                {
                                    Global.g_playSound("gamepass");
                                    Invoke("showFinishDlg",3.0f);
                                }
                            });
                        }
                        else
                        {
                            m_falseNum++;
                            lockUserAction();
                            // A wrong pair also meets at the midpoint; the first leaf is drawn
                            // last and the second just under it.
                            Vector3 targetPos = new Vector3((firstPos.x + secondPos.x) / 2, (firstPos.y + secondPos.y) / 2f, 0);

                            int siblingCount = m_firstLeaf.transform.parent.childCount;
                            m_firstLeaf.transform.SetSiblingIndex(siblingCount-1);
                            m_secondLeaf.transform.SetSiblingIndex(siblingCount-2);

                            // Original positions are saved so both leaves can return after the
                            // collision.
                            Vector3 srcPot1 = m_firstLeaf.transform.localPosition;
                            Vector3 srcPot2 = m_secondLeaf.transform.localPosition;
                            m_firstLeaf.transform.DOMove(targetPos, 0.5f);
                            m_secondLeaf.transform.DOMove(targetPos, 0.5f).OnComplete(()=> {
                                Vector3 pos = m_firstLeaf.transform.localPosition + m_firstLeaf.transform.parent.localPosition;
                                Effect.createLX_LeafFailBomb_Ef(GameObject.Find("Canvas").transform, pos);
                                //把role向下按一下[手拿锤子]

                                GameObject role = GameObject.Find("Canvas/Image/role");
                                GameObject hammerObj = GameObject.Find("Canvas/Image/hammer");
                                GameObject hammer = Instantiate(hammerObj);
                                hammer.transform.parent = hammerObj.transform.parent;
                                hammer.transform.localScale = Vector3.one;
                                hammer.transform.localPosition = pos;
                                // A hammer clone flies to the role, offset by (30,60), and swings
                                // to 100 degrees. Only then is a life lost; at zero lives the fail
                                // dialog opens.
                                hammer.transform.DOLocalMove(role.transform.localPosition+new Vector3(30,60,0),0.5f).OnComplete(()=> {
                                    hammer.transform.DOLocalRotate(new Vector3(0, 0, 100), 0.1f).OnComplete(() => {
                                        role.transform.DOShakeScale(0.5f, 0.2f, 10, 90f, true);
                                        Destroy(hammer);
                                        m_lifeNum--;
                                        Global.g_playSound("lx_hurt");
                                        updateLifeIcon();
                                        if (m_lifeNum == 0)
                                            showFailDlg();
                                    });
                                });


                                // Leaves return and input is unlocked here, before the hammer
                                // lands, so the player can keep dragging during the hit.
                                m_firstLeaf.transform.DOLocalMove(srcPot1, 0.5f);
                                m_secondLeaf.transform.DOLocalMove(srcPot2, 0.5f);
                                m_firstLeaf = null;
                                m_secondLeaf = null;
                                unlockUserAction();
                            });
                        }
                        GameObject.Find("Canvas/Image/LineParticle").SetActive(false);
                        return;
                    }
                }
            }
            GameObject.Find("Canvas/Image/LineParticle").SetActive(false);
        }
    }

    /// <summary>
    /// Passes the level's full related-word list, the prizes still open, the prizes collected and
    /// the remaining time. The dialog starts 1500 units above the centre and slides in over 0.5
    /// seconds.
    /// </summary>
    void showFinishDlg()
    {
        GameObject finishDlg = GameObject.Find("Canvas/FINISH_DLG");
        var arr1 = m_rawMapData.relateCY.Split(';');
        finishDlg.GetComponent<LX_FinishDlg>().init(arr1, m_rawMapData.prizeList, m_prizeGotList,m_remainTime);
        finishDlg.transform.localPosition = Vector3.zero+new Vector3(0,1500,0);
        finishDlg.transform.DOLocalMove(Vector3.zero, 0.5f);
    }

    void showFailDlg()
    {
        GameObject failDlg = GameObject.Find("Canvas/FAIL_DLG");
        // The fail dialog only gets the related words of the pairs that were matched.
        failDlg.GetComponent<LX_FinishDlg>().initForFail(m_gotRelatedCY.ToArray());
        failDlg.transform.localPosition = Vector3.zero + new Vector3(0, 1500, 0);
        failDlg.transform.DOLocalMove(Vector3.zero, 0.5f);
    }

    public void OnReturnClick()
    {
        SceneManager.LoadScene("SelectLevel");
    }

    public void OnItemClick()
    {
        GameObject wordObj = GameObject.Find("Canvas/Image/grid/Item1");
    }

    /// <summary>
    /// Restores the focus object's scale and moves it 2000 units up.
    /// </summary>
    void OnFocusFinish()
    {
        GameObject focusObj = GameObject.Find("Canvas/focus");
        focusObj.transform.localScale = new Vector3(1, 1, 1);
        focusObj.transform.localPosition += new Vector3(0, 2000,0);
    }

    /// <summary>
    /// Lays nine copies of bridge_body2 at 170, 340 … 1530 units to its right and puts the end
    /// piece bridge_body3 at 170*10+50 = 1750.
    /// </summary>
    void createBridge()
    {
        int count = 10;
        GameObject tmpBridgeBody = GameObject.Find("Canvas/Image/bridge/bridge_body2");
        for(int i=0;i<count-1;++i)
        {
            GameObject bridgeBodyObj = Instantiate(tmpBridgeBody);
            bridgeBodyObj.transform.SetParent(tmpBridgeBody.transform.parent);
            bridgeBodyObj.transform.localScale = Vector3.one;
            bridgeBodyObj.transform.localPosition = tmpBridgeBody.transform.localPosition+new Vector3(body_len*(i+1),0,0);
        }
        GameObject tmpBridgeBody2 = GameObject.Find("Canvas/Image/bridge/bridge_body3");
        tmpBridgeBody2.transform.localPosition = tmpBridgeBody.transform.localPosition + new Vector3(body_len*count+50, 0, 0);
    }
    /// <summary>
    /// Rebuilds m_timuList and m_leafList for one group. Lives reset to 2 only for the first group.
    /// </summary>
    void createTimu(bool bfirstGroup)
    {
        m_timuList.Clear();
        for(int i=0;i<m_leafList.Count;++i)
        {
            Destroy(m_leafList[i]);
        }
        m_leafList.Clear();
        m_firstLeaf = null;
        m_secondLeaf = null;
        // The first group starts with 2 lives; the second keeps the lives left, items included.
        if (bfirstGroup)
        {
            m_lifeNum = 2;
        }

        string[] arrLeft = new string[] { };
        string[] arrRigth = new string[] { };
        string[] arrTips = new string[] { };
        string[] arrRelated = new string[] { };
        arrLeft = m_rawMapData.left.Split(',');
        arrRigth = m_rawMapData.right.Split(',');
        arrTips = m_rawMapData.tip.Split(';');
        // The related-word list is shared by both groups: the second group's item i reads entry i
        // plus the group size, e.g. with five pairs it reads entries 5 to 9.
        arrRelated = m_rawMapData.relateCY.Split(';');
        if(!bfirstGroup)
        {
            arrLeft = m_rawMapData.left2.Split(',');
            arrRigth = m_rawMapData.right2.Split(',');
            arrTips = m_rawMapData.tip2.Split(';');
        }

        string relateCY = "";
        for (int i=0;i<arrLeft.Length;++i)
        {
            if(bfirstGroup)
                relateCY = arrRelated[i];
            else
                relateCY = arrRelated[i+ arrLeft.Length];

            // Left, right and tip entries are taken by the same index, so the three lists are
            // expected to have equal length.
            TimuItem_LX item = new TimuItem_LX(arrLeft[i],arrRigth[i],arrTips[i], relateCY);
            m_timuList.Add(item);
        }

        GameObject gridObj = GameObject.Find("Canvas/Image/grid");
        GameObject leafMould = Resources.Load("prefabs/lx_leaf")as GameObject;
        for(int i=0;i<m_timuList.Count;++i)
        {
            GameObject leafObj = Instantiate(leafMould);
            leafObj.transform.SetParent(gridObj.transform);
            leafObj.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
            leafObj.name = "leaf_left" + i.ToString();
            // The second init argument is the side, 0 for left and 1 for right; randomTiMuPosition
            // splits leaves by it.
            leafObj.GetComponent<LX_Leaf>().init(m_timuList[i], 0);
            m_leafList.Add(leafObj);

            GameObject rightObj = Instantiate(leafMould);
            rightObj.transform.SetParent(gridObj.transform);
            rightObj.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            rightObj.name = "leaf_right" + i.ToString();
            rightObj.GetComponent<LX_Leaf>().init(m_timuList[i], 1);
            m_leafList.Add(rightObj);
        }
        int index = 0;
        if (!bfirstGroup)
            index = 1;
        // If this group is flagged for a treasure, one appears 1 second after the leaves.
        if(m_bTreasureAppearFlag[index])
        {
            Invoke("appearTreasure",1.0f);
        }
    }
    /// <summary>
    /// Chooses which groups show a treasure: none for 0 prizes, one random group for 1
    /// (Random.Range(0,2) yields 0 or 1), both for 2.
    /// </summary>
    void initPrizeFlagList()
    {
        int prizeLen = m_rawMapData.prizeList.Count;
        if (prizeLen == 0)
        {
            m_bTreasureAppearFlag.Add(false);
            m_bTreasureAppearFlag.Add(false);
        }
        else if(prizeLen==1)
        {
            m_bTreasureAppearFlag.Add(false);
            m_bTreasureAppearFlag.Add(false);
            m_bTreasureAppearFlag[Random.Range(0,2)] = true;
        }
        else if(prizeLen==2)
        {
            m_bTreasureAppearFlag.Add(true);
            m_bTreasureAppearFlag.Add(true);
        }
    }

    /// <summary>
    /// Shuffles row slots separately for each side, then places leaves in columns at x -180 and 180
    /// and rows at y = -360 + 180*slot, each with up to 20 units of jitter. For five pairs the rows
    /// are at -360, -180, 0, 180 and 360. Leaves start 300 units to the right and slide in over 1
    /// second.
    /// </summary>
    void randomTiMuPosition()
    {
        List<GameObject> leftList = new List<GameObject>();
        List<GameObject> rightList = new List<GameObject>();
        int len = m_timuList.Count;
        int[] leftPosArr = new int[len];
        int[] rightPosArr = new int[len];
        for (int i=0;i<len;++i)
        {
            leftPosArr[i] = i;
            rightPosArr[i] = i;
        }
        // The index arrays start as 0..len-1 and are passed by ref to Global.g_randomArr before
        // use as row slots.
        Global.g_randomArr(ref leftPosArr, len);
        Global.g_randomArr(ref rightPosArr, len);
        for (int i = 0; i < m_leafList.Count; ++i)
        {
            if(m_leafList[i].GetComponent<LX_Leaf>().m_direction==0)
            {
                leftList.Add(m_leafList[i]);
            }
            else
            {
                rightList.Add(m_leafList[i]);
            }
        }
        Vector3 offset = new Vector3(300,0,0);
        for(int i=0;i<len;++i)
        {
            leftList[i].transform.localPosition = new Vector3(-180 + Random.Range(-20, 20), -360 + 180 * leftPosArr[i] + Random.Range(-20, 20), 0)+offset;
            rightList[i].transform.localPosition = new Vector3(180 + Random.Range(-20, 20), -360 + 180 * rightPosArr[i] + Random.Range(-20, 20), 0)+offset;

            leftList[i].transform.DOBlendableLocalMoveBy(Vector3.zero-offset, 1.0f);
            rightList[i].transform.DOBlendableLocalMoveBy(Vector3.zero - offset, 1.0f);
        }
    }

    /// <summary>
    /// A pair matches when both leaves hold the same item, i.e. they are the left and right leaf of
    /// one pair; a missing leaf is no match.
    /// </summary>
    bool checkTimu()
    {
        if(m_firstLeaf==null||m_secondLeaf==null)
        {
            return false;
        }
        if (m_firstLeaf.GetComponent<LX_Leaf>().m_timuItem == m_secondLeaf.GetComponent<LX_Leaf>().m_timuItem)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Loads the level file named by the level chosen earlier, then drops prizes already won.
    /// </summary>
    void getData()
    {
        m_rawMapData = MapData_LX.readData(Global.g_loadingLevelInfo.m_dataFileName);
        checkPrizeData();
    }

    /// <summary>
    /// Keeps only prizes for which UserDBHandler.bFinishInPrizeTB returns false; the treasures, the
    /// flags and the finish dialog all see this filtered list.
    /// </summary>
    void checkPrizeData()
    {
        List<string> resPrizeList = new List<string>();
        for (int i = 0; i < m_rawMapData.prizeList.Count; ++i)
        {
            if (!UserDBHandler.bFinishInPrizeTB(m_rawMapData.prizeList[i]))
                resPrizeList.Add(m_rawMapData.prizeList[i]);
        }
        m_rawMapData.prizeList = resPrizeList;
    }
    /// <summary>
    /// Uses one life item to add a life, up to five to match the five icons. The new count is
    /// written to PlayerPrefs at once. At five lives nothing is used and only a toast appears.
    /// </summary>
    public void OnEatFoodClick()
    {
        if(UserData.g_shengNum<=0)
        {
            Global.g_playSound("alert");
            return;
        }
        if(m_lifeNum<5)
        {
            m_lifeNum++;
            updateLifeIcon();
            Global.g_playSound("tea");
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

    /// <summary>
    /// Shows the tip of the first unsolved item in list order, not one chosen by the player. It
    /// refuses while an earlier tip is still falling, and one tip item is used and saved. If every
    /// item is solved, nothing happens and nothing is used.
    /// </summary>
    public void OnTipClick()
    {
        if (UserData.g_fuNum <= 0)
        {
            Global.g_playSound("alert");
            return;
        }
        GameObject tipObj = GameObject.Find("Canvas/Image/fu");
        GameObject txt = tipObj.transform.Find("Text").gameObject;
        if(tipObj.activeSelf)
        {
            showToast("别着急，你的提示还在显示啊");
            return;
        }
        for (int i=0;i< m_timuList.Count;++i)
        {
            if(m_timuList[i].m_state==0)
            {
                txt.GetComponent<Text>().text = m_timuList[i].m_tip;
                tipObj.SetActive(true);
                tipObj.transform.localPosition = new Vector3(0,850,0);
                // The tip falls from y 850 to -850 over 5 seconds and then hides, which lets the
                // next tip be shown.
                tipObj.transform.DOLocalMoveY(-850, 5f).SetEase(Ease.Linear).OnComplete(() => {
                    tipObj.SetActive(false);
                });
                Global.g_playSound("tip");
                UserData.g_fuNum--;
                PlayerPrefs.SetInt("fu_num", UserData.g_fuNum);
                updateTipBtn();
                showToast("远处飘来一张符，有高人指点你");
                break;
            }
        }
    }

    void showToast(string str)
    {
        // Position given in world space; the toast rises 150 units over 3 seconds inside
        // toastPanel.
        Vector3 pos = new Vector3(0, 2.4f, 0);
        var go = Instantiate(Resources.Load("prefabs/toast") as GameObject, pos, Quaternion.Euler(0, 0, 0), GameObject.Find("Canvas/toastPanel").transform);
        go.GetComponent<ToastHandler>().m_str = str;
        go.transform.DOLocalMoveY(go.transform.localPosition.y+150,3f);
    }

    /// <summary>
    /// Fills the slider as time passes: with m_allTime 100 and 75 left, value = 100 - 75/100*100 =
    /// 25. The timer stops when it reaches 0.
    /// </summary>
    void OnTime()
    {
        m_remainTime--;
        Slider slider = GameObject.Find("Canvas/Image/titlePanel/MPSlider").GetComponent<Slider>();
        slider.value =slider.maxValue - (float)m_remainTime / m_allTime * slider.maxValue;
        if (m_remainTime == 0)
            CancelInvoke("OnTime");
    }

    public void removeTreasure(GameObject obj)
    {
        m_treasureList.Remove(obj);
    }
    /// <summary>
    /// Creates one hidden treasure per prize still open, beside the template in treasurePanel.
    /// </summary>
    void initTreasureSystem()
    {
        var curPrizeList = m_rawMapData.prizeList;
        var treasureMould = GameObject.Find("Canvas/treasurePanel/Treasure");
        for(int i=0;i< curPrizeList.Count;++i)
        {
            var itemObj = Instantiate(treasureMould);
            itemObj.transform.localPosition = treasureMould.transform.localPosition;
            itemObj.transform.SetParent(treasureMould.transform.parent);
            itemObj.transform.localScale = new Vector3(1,1,1);
            itemObj.GetComponent<Treasure>().initPrizeCode(curPrizeList[i]);
            m_treasureList.Add(itemObj);
        }
    }
    /// <summary>
    /// Only the first treasure in the list is bound to a random active leaf, because the loop
    /// breaks after one. The meaning of 0.8 and 0.0 is left to Treasure.
    /// </summary>
    void appearTreasure()
    {
        //先检查有没有正在漂浮的宝物，只有没有漂浮的宝物时，才出现新宝物
        for(int i=0;i< m_treasureList.Count;++i)
        {
            if(m_treasureList[i].GetComponent<Treasure>().m_bAppear)
                return;
        }

        for (int i=0;i< m_treasureList.Count;++i)
        {
            m_treasureList[i].GetComponent<Treasure>().startBindToObject(getRandomUnFinshLeaf(),0.8f,0.0f);
            break;
        }
    }

    /// <summary>
    /// Picks an active leaf with Random.Range(0,100) mod the count, e.g. 37 with 10 active leaves
    /// gives index 7.
    /// </summary>
    GameObject getRandomUnFinshLeaf()
    {
        List<GameObject> tmpLeafList = new List<GameObject>();
        for(int i=0;i< m_leafList.Count;++i)
        {
            if (m_leafList[i].activeSelf)
                tmpLeafList.Add(m_leafList[i]);
        }
        
        int index = Random.Range(0, 100) % tmpLeafList.Count;
        return tmpLeafList[index];
    }

    /// <summary>
    /// Finds the first treasure that is showing. If it is bound to either leaf of the current
    /// match, picked is called with m_prizeGotList by ref, and that list later goes to the finish
    /// dialog.
    /// </summary>
    void checkTreasurePicked()
    {
        Treasure obj = null;
        for (int i = 0; i < m_treasureList.Count; ++i)
        {
            if(m_treasureList[i].GetComponent<Treasure>().m_bAppear)
            {
                obj = m_treasureList[i].GetComponent<Treasure>();
                break;
            }
        }
        if(obj!=null)
        {
            if (obj.m_bind_object == m_firstLeaf||obj.m_bind_object == m_secondLeaf)
            {
                obj.picked(ref m_prizeGotList,GameObject.Find("Canvas/treasurePanel").transform);
                return;
            }
        }
    }
}
