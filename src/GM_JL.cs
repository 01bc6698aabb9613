/*
 * Runs one level of an idiom chain game in Unity: it loads the level's idioms and gap map, builds
 * a path-following chain of character balls, feeds a queue of option balls to a shooter, and fills
 * gaps when a fired ball matches them. Start pools balls, loads the level and then shows a story
 * dialog or goes straight to storyDlgFinishHandler, which activates the object and starts
 * internalNextPass to build everything and switch to running. While running, each Update tests
 * hits, moves the chain according to mAttackState, checks the failure point and repositions chain
 * and option balls. Finishing every idiom leads to the finish animation and dialog; losing the
 * last lap leads to the fail dialog. mSnakeSegment, mAllBallList with mNewBallIndex, and
 * m_gameState are the state shared by all of this.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using UnityEngine.SceneManagement;


/// <summary>
/// Update returns at once in gamefinish, only moves the finish effect in gameOverAnimation, and
/// runs gameplay only in running; none lasts until internalNextPass has built the level.
/// </summary>
enum JL_GAME_STATE
{
    none,
    running,
    gamefinish,
    gameOverAnimation
}
public class GM_JL : MonoBehaviour
{
    /// <summary>
    /// Prefab cloned by NewInstanceBall for every Ball the pool creates.
    /// </summary>
    public GameObject mBallMold;

    /// <summary>
    /// Both paths are initialised and handed to GameHome in Awake; the rest of the class reads
    /// positions through GameHome.g_jlPath and GameHome.g_optPath.
    /// </summary>
    public JLPath mPath;
    public JLPath mOptPath;


    private Transform ballContainer;
    Transform optContainer;

    /// <summary>
    /// mOptBallList holds the options still in play in queue order, with index 0 at the front, and
    /// loses entries when they are shot or matched; mOptBallListBackup keeps every option created,
    /// including the trailing empty one, so readyOptBall can rebuild the queue.
    /// </summary>
    public List<BoxOpt> mOptBallList;
    public List<BoxOpt> mOptBallListBackup;

    /// <summary>
    /// Each entry is the first ball of one chain segment; the rest of that segment is reached
    /// through Next. The loops here walk this list from its last entry to its first.
    /// </summary>
    List<Ball> mSnakeSegment;

    /// <summary>
    /// 1 advances the chain and checks the failure point, -1 pulls the last segment back after a
    /// lap is lost, and 0 advances without the failure check after the last lap is gone.
    /// </summary>
    int mAttackState = 1;
    /// <summary>
    /// Process-index units per second added to the head ball each frame: start_speed for the
    /// opening rush and the pull-back, normal_speed in play, end_speed after the last lap.
    /// </summary>
    float mAttackSpeed = start_speed;

    public SCObjectPool<Ball> BallPool { get; private set; }

    /// <summary>
    /// Only CheckEliminate and CheckFallBackBall read or fill these two queues.
    /// </summary>
    List<Ball> EliminateQueue = new List<Ball>();
    List<Ball> FallbackQueue = new List<Ball>();

    /// <summary>
    /// Every chain ball in creation order; balls are released into the chain in this order, so
    /// index 0 ends up farthest along the path.
    /// </summary>
    List<Ball> mAllBallList = new List<Ball>();

    /// <summary>
    /// Number of balls released so far; CheckLastSegmentAttack lowers it for each ball it pulls
    /// back so getActiveBall releases them again in the same order.
    /// </summary>
    int mNewBallIndex;

    public BoxOpt mSelectOpt;

    /// <summary>
    /// State 1 is the opening roll-in where options appear one by one, state 2 the advance after
    /// each shot; mOptListMoving false freezes the queue until refreshOptListForShooted or
    /// readyOptBall sets it again.
    /// </summary>
    public bool mOptListMoving = true;
    int mOptListState = 1;

    /// <summary>
    /// Laps left; CheckGameFailurePoint takes one each time the tail reaches the failure point and
    /// starts the fail sequence at 0.
    /// </summary>
    int m_lifeNum = 4;
    static float start_speed = 20, end_speed = 40;
    static float normal_speed = 0.5f;
    /// <summary>
    /// Idioms of the level in data order, filled by ReadCyFromDB; the ball and option builders
    /// index it in the same order.
    /// </summary>
    public List<ChengYu_JL> m_currChengyuList = new List<ChengYu_JL>();

    JL_GAME_STATE m_gameState = JL_GAME_STATE.none;
    /// <summary>
    /// Path index of the finish effect, and the last ball count at which it spawned an idiom burst,
    /// so each burst fires only once.
    /// </summary>
    float m_ef_finish_ball_posIndex;
    int m_ef_finish_ball_currInt;

    private void Awake()
    {
        // Awake runs before Start, so the paths are initialised and GameHome holds this manager
        // and both paths before Start builds anything.
        ballContainer = this.transform.Find("BallContainer");
        optContainer = this.transform.Find("OptContainer");

        mPath.InitRunning();
        mOptPath.InitRunning();

        GameHome.SetGameManager(this);
        GameHome.SetJLPath(mPath);
        GameHome.SetOptPath(mOptPath);

        mSnakeSegment = new List<Ball>();
        mOptBallList = new List<BoxOpt>();

        Global.g_playBGMusic("bgm_jl", 1);
    }
    /// <summary>
    /// Rebuilds the queue from the backup, leaving out options whose m_bFinish was set by a hit.
    /// Every kept option goes back to index 0 and only the first stays active, and state 1 replays
    /// the roll-in. With no option left the method returns early and the movement flags keep their
    /// values.
    /// </summary>
    public void readyOptBall()
    {
        mOptBallList.Clear();
        for(int i=0;i<mOptBallListBackup.Count;i++)
        {
            if(!mOptBallListBackup[i].m_bFinish)
            {
                mOptBallList.Add(mOptBallListBackup[i]);
            }
        }
        if (mOptBallList.Count == 0)
        {
            return;
        }
        for (int i = 0; i < mOptBallList.Count; i++)
        {
            mOptBallList[i].setMyActive(i == 0);

            mOptBallList[i].processIndex = 0;
            mOptBallList[i].UpdateBall();
        }
        mOptListMoving = true;
        mOptListState = 1;
    }
    void Start()
    {
        // The pool must exist before createAllBalls draws from it.
        InitObjectPool();

        // Keeps Update off during the story dialog; initPass runs next because showNpcDialog reads
        // m_rawMapData.
        gameObject.SetActive(false);
	    initPass();

        if(Global.g_bEnableDialog)
        {
            showNpcDialog();
        }else
        {
            storyDlgFinishHandler();
        }
    }

    void showNpcDialog()
    {
        // The dialog is parented to Canvas and reset to unit scale at the origin, and calls
        // storyDlgFinishHandler when it ends.
        GameObject dlg = GameObject.Instantiate(Resources.Load("prefabs/StoryDLG")) as GameObject;
        dlg.transform.parent = GameObject.Find("Canvas").transform;
        dlg.transform.localScale = Vector3.one;
        dlg.transform.localPosition = new Vector3(0,0,0);
        dlg.GetComponent<StoryDLG>().show(m_rawMapData.dlgData, storyDlgFinishHandler);   
    }

    /// <summary>
    /// Spawns the cloud transition dialog in the same way and starts its mode-0 motion.
    /// </summary>
    void showCloudDLG()
    {
        GameObject dlg = GameObject.Instantiate(Resources.Load("prefabs/CLOUD_DLG")) as GameObject;
        dlg.transform.parent = GameObject.Find("Canvas").transform;
        dlg.transform.localScale = Vector3.one;
        dlg.transform.localPosition = new Vector3(0,0,0);
        dlg.GetComponent<MoveCloudDLG>().initByPicName("pic/ui/left_cloud","pic/ui/right_cloud");
        dlg.GetComponent<MoveCloudDLG>().movePlayMode(0);
    }
    void storyDlgFinishHandler()
    {
        showCloudDLG();
        Global.g_playSound("pd_start");
        // The object must be active before StartCoroutine, since Unity cannot start a coroutine on
        // an inactive GameObject.
        gameObject.SetActive(true);
        StartCoroutine(internalNextPass());    
    }
    /// <summary>
    /// Converts the NPCFire world position into a canvas offset from screen centre: with
    /// screenPos.y 900 on a 1920-high screen and a canvas 1280 high, offset.y is -60 and finalPos.y
    /// is -60/1920*1280 = -40. The x result is then forced to 0, so only the vertical place follows
    /// the NPC.
    /// </summary>
    void putToolPanelToPos()
    {
        Vector2 canvasSize = GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta;
        Vector3 fireNpcPos = GameObject.Find("GameManager/NPCFire").transform.position;
        Vector2 screenPos = Camera.main.WorldToScreenPoint(fireNpcPos);
        Vector2 offset;
        offset.x = screenPos.x - Screen.width/2;
        offset.y =  screenPos.y - Screen.height/2;

        Vector2 finalPos;
        finalPos.x = offset.x / Screen.width * canvasSize.x;
        finalPos.y = offset.y / Screen.height * canvasSize.y;
        finalPos.x = 0;
        GameObject.Find("Canvas/toolPanel").GetComponent<RectTransform>().anchoredPosition = finalPos;
    }

    IEnumerator internalNextPass()
    {
        putToolPanelToPos();

        // The vortex, chain balls and option balls are built before the state turns to running,
        // because Update starts moving them as soon as it does.
        createVortex();
        createAllBalls();
        createAllOptBalls();

        m_gameState = JL_GAME_STATE.running;

        mOptListMoving = true;
        mOptListState = 1;

        yield return new WaitForSeconds(0.2f);

        // The chain rushes in at start_speed for about 1.2 seconds, roughly 24 ball spacings,
        // before dropping to normal_speed.
        mAttackSpeed = start_speed;

        yield return new WaitForSeconds(1);

        mAttackSpeed = normal_speed;

        // Treasures are placed only after the opening rush.
        initTreasureSystem();
    }
    /// <summary>
    /// Set at finish to shots fired minus gaps (m_fireNum - m_fillNum) and passed to the finish
    /// dialog.
    /// </summary>
    int m_falseNum = 0;
    void Update()
    {
        if (m_gameState == JL_GAME_STATE.gamefinish)
            return;
        if(m_gameState == JL_GAME_STATE.gameOverAnimation)
        {
            UpdateFinishBallRender();
            return;
        }
        if(m_gameState == JL_GAME_STATE.running)
        {
            // Hits are tested before the chain moves, against this frame's starting positions.
            CheckFireBallCross();


            if (mAttackState == 1)
            {
                CheckFirstSegmentAttack();
                CheckGameFailurePoint();
            }
            else if (mAttackState == -1)
            {
                CheckLastSegmentAttack();
            }
            else if (mAttackState == 0)
            {
                CheckFirstSegmentAttack();
            }
            UpdateBallRender();

            updateOptBallRender();
        }


        // Only reached in none and running, since the other two states return earlier.
        if (Input.GetKeyDown((KeyCode.Escape)))
        {
            SceneManager.LoadScene("SelectLevel");
        }
    }
    /// <summary>
    /// Lays out a grid of the gap characters. For chained idioms, each idiom but the last adds only
    /// its first three characters because its fourth is the next idiom's first. mapStr is read in
    /// step with these characters, and '0' marks a hidden one.
    /// </summary>
    void createOptPanel()
    {
        #region 字符相关
        string mapCode = m_rawMapData.mapStr;
        string cyChars = "";
        for (int i = 0; i < m_currChengyuList.Count; i++)
        {
            if (i == m_currChengyuList.Count - 1)
            {
                cyChars += m_currChengyuList[i].mChengYu.Name;
            }else
            {
                cyChars += m_currChengyuList[i].mChengYu.Name.Substring(0,3);
            }
        }

        List<string> gapChars = new List<string>();
        for (int i = 0; i < cyChars.Length; i++)
        {
            if (mapCode[i] == '0') 
            {
                gapChars.Add(cyChars[i].ToString());
            }
        }
        int gapCount = gapChars.Count;
        int[] originArr = new int[gapCount];
        for (int i = 0; i < gapCount; i++)
        {
            originArr[i] = i;
        }
        // originArr becomes the display order: slot i shows gapChars[originArr[i]].
        Global.g_randomArr(ref originArr, gapCount);
        #endregion
        #region 界面显示相关
        Vector3 tempVec = new Vector3(-320, 80, 0);
        int offset = 71;
        GameObject otherContainer = GameObject.Find("Canvas/gm_ctrl");
        GameObject objMold = Resources.Load("prefabs/opt") as GameObject;
        for (int i = 0; i < gapCount; i++)
        {
            GameObject obj = GameObject.Instantiate(objMold);
            obj.transform.SetParent(otherContainer.transform, false);
            // Ten per row, 71 apart: slot 13 goes to x = -320 + 3*71 = -107 and y = 80 - 71 = 9.
            obj.transform.localPosition = tempVec + new Vector3((i % 10 * offset), 0 - i / 10 * offset, 0);
            obj.transform.Find("Text").GetComponent<Text>().text = gapChars[originArr[i]];
        }


        #endregion
    }

    public void setBullet(BoxOpt opt , bool bGuang = false)
    {
        GameHome.NPCFire.RefreshNewBallOpt(opt , bGuang);
    }
    void InitObjectPool()
    {
        // Pool of Balls created on demand by NewInstanceBall, with 100 passed as its size
        // argument.
        BallPool = new SCObjectPool<Ball>(NewInstanceBall, 100);
    }
    /// <summary>
    /// Each pooled Ball wraps a fresh clone of mBallMold kept under ballContainer.
    /// </summary>
    Ball NewInstanceBall()
    {
        GameObject obj = GameObject.Instantiate(mBallMold);
        obj.transform.parent = ballContainer;
        return new Ball(obj);
    }
    /// <summary>
    /// Builds one option ball per hidden character plus one trailing empty option. In jl_jl the
    /// shared link characters are not repeated, in jl_other full names are joined, and any other
    /// taskType gives no characters and so only the empty option. Example: two jl_jl idioms give 3
    /// + 4 = 7 characters; with mapStr "1101110" the gaps are 2 and 6, giving two lettered options
    /// and the empty one.
    /// </summary>
    void createAllOptBalls()
    {
        #region 字符相关

        string mapCode = m_rawMapData.mapStr;
        string cyChars = "";
        for (int i = 0; i < m_currChengyuList.Count; i++)
        {
            if(m_rawMapData.taskType=="jl_jl")
            {
                if (i == m_currChengyuList.Count - 1)
                {
                    cyChars += m_currChengyuList[i].mChengYu.Name;
                }else
                {
                    cyChars += m_currChengyuList[i].mChengYu.Name.Substring(0,3);
                }
            }else if(m_rawMapData.taskType == "jl_other")
            {
                cyChars += m_currChengyuList[i].mChengYu.Name;
            }
        }

        List<string> gapChars = new List<string>();
        for (int i = 0; i < cyChars.Length; i++)
        {
            if (mapCode[i] == '0') 
            {
                gapChars.Add(cyChars[i].ToString());
            }
        }
        int gapCount = gapChars.Count;
        int[] originArr = new int[gapCount];
        for (int i = 0; i < gapCount; i++)
        {
            originArr[i] = i;
        }
        Global.g_randomArr(ref originArr, gapCount);
        #endregion
        #region 界面显示相关
        Vector3 tempVec = new Vector3(-3, 0, 0);
        GameObject otherContainer = GameObject.Find("Canvas/gm_ctrl");
        GameObject objMold = Resources.Load("prefabs/optBall") as GameObject;
        // Both lists are cleared and get the same objects, so the backup starts as an exact copy
        // of the queue.
        mOptBallList.Clear();
        mOptBallListBackup.Clear();
        for (int i = 0; i < gapCount; i++)
        {
            GameObject obj = GameObject.Instantiate(objMold);
            BoxOpt opt = obj.GetComponent<BoxOpt>();
            obj.transform.SetParent(optContainer, false);
            // Every option starts at the first point of the option path; only the first one is
            // visible, and updateOptBallForBegin reveals the others one by one.
            obj.transform.localPosition = GameHome.g_optPath.GetPoint(0);
            if(i!=0)
            {
                opt.setMyActive(false);
            }
            opt.processIndex = 0;
            obj.transform.Find("cy").GetComponent<TextMesh>().text= gapChars[originArr[i]];
            mOptBallList.Add(opt);
            mOptBallListBackup.Add(opt);
        }
        //添加最后的空状态.
        GameObject objEnd = GameObject.Instantiate(objMold);
        BoxOpt optEnd = objEnd.GetComponent<BoxOpt>();
        objEnd.transform.SetParent(optContainer, false);
        objEnd.transform.localPosition = GameHome.g_optPath.GetPoint(0);
        optEnd.setMyActive(false);
        optEnd.setIsWanYong();
        optEnd.processIndex = 0;
        objEnd.transform.Find("cy").GetComponent<TextMesh>().text=  "";
        mOptBallList.Add(optEnd);
        mOptBallListBackup.Add(optEnd);
        #endregion
    }

    void createVortex()
    {
        // The vortex sits at the last point of the chain path's map.
        Vector3 vortexPos = GameHome.g_jlPath.GetMapPointInfo(GameHome.g_jlPath.MapInfo.Length-1);
        GameObject vortex = GameObject.Find("GameManager/BallContainer/Vortex");
        vortex.transform.localPosition = vortexPos;


        // Adds 270 degrees per second with Incremental loops and linear easing, so it spins
        // without stopping.
        vortex.transform.DOLocalRotate(new Vector3(0,0,270), 1, RotateMode.Fast).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
    }
    /// <summary>
    /// Creates four balls per idiom. In jl_jl, every idiom after the first reuses the previous
    /// idiom's fourth ball as its first, so that link ball belongs to both idioms. mapStr is
    /// indexed only for balls actually created, which keeps it aligned with the option characters.
    /// Example: three jl_jl idioms give 4 + 3 + 3 = 10 balls, with the link balls at indices 3 and
    /// 6.
    /// </summary>
    void createAllBalls()
    {
        mAllBallList.Clear();
        string mapCode = m_rawMapData.mapStr;
        Ball lastBall = null;
        int index =0;
        for(int i = 0;i<m_currChengyuList.Count;i++)
        {
            for(int j = 0;j<4;j++)
            {
                if (m_rawMapData.taskType == "jl_jl" && j == 0 && lastBall != null)//第一个和前一个榫头
                {
                    lastBall.mCYList.Add(m_currChengyuList[i]);
                    lastBall.setIsLinkBall();
                    m_currChengyuList[i].mBallList.Add(lastBall);
                    continue;
                }
                
                bool bTxtVisiable = false;
                if(mapCode[index].ToString()=="1")
                {
                    bTxtVisiable = true;
                }
                if(!bTxtVisiable)
                {
                    // Counts hidden balls, which the finish dialog uses to work out wrong shots.
                    m_fillNum++;
                }
                Ball ball = BallPool.GetObject().OnInit(BallType.yellow,m_currChengyuList[i].mChengYu.Name[j].ToString(),bTxtVisiable);
                ball.mCYList.Add(m_currChengyuList[i]);
                m_currChengyuList[i].mBallList.Add(ball);
                mAllBallList.Add(ball);
                index++;
                if(j==3)
                {
                    lastBall = ball;
                }
            }
        }

    }

    /// <summary>
    /// Returns null once every ball has been released.
    /// </summary>
    Ball getActiveBall()
    {
        if (mNewBallIndex >= mAllBallList.Count)
        {
            return null;
        }
        Ball newball = mAllBallList[mNewBallIndex];
        newball.setActive(true);
        mNewBallIndex++;
        return newball;
    }
    /// <summary>
    /// Drives only the first segment. An empty list gets its first ball and nothing moves that
    /// frame. Once the head has left the hole, the next ball is put one unit behind it. The head
    /// then advances and each follower is pushed to at least one unit past its predecessor but
    /// never pulled back: with the head going from 5.2 to 5.3, a next ball at 6.1 moves to 6.3 and
    /// one at 7.5 stays put.
    /// </summary>
    void CheckFirstSegmentAttack()
    {
        if (mSnakeSegment.Count == 0)
        {
            mSnakeSegment.Add(getActiveBall());
            return;
        }
        var head = mSnakeSegment[0];
        if (head.IsNotHoleExit())
        {
            Ball newball = getActiveBall();
            if (newball != null)
            {
                newball.processIndex = head.processIndex - 1;
                newball.SetNext(head);
                head.SetPre(newball);
                mSnakeSegment[0] = newball;
                head = newball;
            }
        }

        head.processIndex += Time.deltaTime * mAttackSpeed;

        var ball = head;
        while (ball.Next != null)
        {
            if (ball.Next.processIndex < ball.processIndex + 1)
            {
                ball.Next.processIndex = ball.processIndex + 1;
            }
            ball = ball.Next;
        }
    }

    /// <summary>
    /// Moves the last segment's tail backward and pulls each predecessor to at most one unit behind
    /// its follower. The first predecessor to drop below 0, and every ball before it, is
    /// deactivated and given back to getActiveBall, and its Next becomes the segment entry. Only
    /// predecessors of the tail are checked, so that Next always exists.
    /// </summary>
    void CheckLastSegmentAttack()
    {
        int count = mSnakeSegment.Count;
        if (count == 0)
            return;
        var tail = mSnakeSegment[count - 1].Tail;
        Ball needRemove = null;
        tail.processIndex -= Time.deltaTime * mAttackSpeed;

        var ball = tail;
        while (ball.Pre != null)
        {
            if (ball.Pre.processIndex > ball.processIndex - 1)
            {
                ball.Pre.processIndex = ball.processIndex - 1;
            }

            ball = ball.Pre;
            if (ball.processIndex < 0)
            {
                needRemove = ball;
                break;
            }
        }
        if (needRemove != null)
        {
            ball = needRemove;
            mSnakeSegment[count - 1] = ball.Next;
            ball.Next.SetPre(null);
            do
            {
                needRemove = ball;
                ball.setActive(false);
                mNewBallIndex--;
                ball = ball.Pre;


            } while (ball != null);



        }
    }

    //检查是否失败
    void CheckGameFailurePoint()
    {
        // When the last segment's tail reaches the failure point, a lap and a treasure are lost.
        // On the last lap the chain speeds to end_speed in state 0 and the fail dialog follows
        // after 1.5 s. Otherwise it pulls back for 2 s and then resumes; state -1 in the meantime
        // stops this check from firing again.
        int count = mSnakeSegment.Count;
        if (count == 0)
        {
            return;
        }
        if (mSnakeSegment[count - 1].Tail.IsArriveFailurePoint())
        {
            m_lifeNum--;
            
            loseTreasure();
            updateLifeNumTxt();
            if(m_lifeNum==0)
            {
                mAttackSpeed = end_speed;
                mAttackState = 0;
                ScheduleOnce.CreateActive(this,1.5f, ()=>{showFailDlg();});
            }
            else
            {
                mAttackSpeed = start_speed;
                mAttackState = -1;
                ScheduleOnce.CreateActive(this,2f,()=>{
                     mAttackSpeed = normal_speed;
                      mAttackState = 1;
                });
            }
        }
    }

    /// <summary>
    /// Refills mAllBallList by walking Pre from the last tail, so index 0 is again the ball
    /// farthest along.
    /// </summary>
    void rebuildAllBallListFromTail()
    {
        int count = mSnakeSegment.Count;
        if (count == 0)
            return;
        var ball = mSnakeSegment[count - 1].Tail;
        mAllBallList.Clear();
        while (ball != null)
        {
            mAllBallList.Add(ball);
            ball = ball.Pre;
        }
    }
    /// <summary>
    /// For every active fire ball, segments are scanned from last to first. The first ball within
    /// 0.235 ends that segment's scan whether or not it matches. A match fills the ball, finishes
    /// and removes its option, and checks each idiom that owns the ball. A link ball that completes
    /// two idioms stacks their bursts at offsets 0 and 1 and may start the finish animation. A bomb
    /// respaces that segment and ends the search for this fire ball.
    /// </summary>
    void CheckFireBallCross() 
    {
        List<FireBall> fireBallList = GameHome.FireBallManager.GetActiveFireList();
        float ballCrossOffset = 0.235f;
        int fireBallCount = fireBallList.Count;

        while (fireBallCount-- > 0)
        {
            FireBall fireBall = fireBallList[fireBallCount];
            bool isBomb = false;

            int ballSegmentCount = mSnakeSegment.Count;
            while (ballSegmentCount-- > 0)
            {
                var ball = mSnakeSegment[ballSegmentCount];
                while (ball != null)
                {
                    if (fireBall.IsCross(ball.getPosition(), ballCrossOffset))
                    {
                        if((fireBall.Type == BallType.wanyong && ball.mbFinish == false) ||
                        (ball.getTxt()==fireBall.getTxt() && ball.mbFinish == false))
                        {
                            ball.setTxt(ball.getTxt());
                            ball.mbFinish = true;
                            fireBall.mLinkOptBox.m_bFinish = true;
                            mOptBallList.Remove(fireBall.mLinkOptBox);
                            bool bFinishCy = false;
                            string finishCyTxt = "";
                            Vector3 ballPos = ball.getPosition();
                            int cyIndex = -1;
                            for(int i = 0;i<ball.mCYList.Count;i++)
                            {
                                if(ball.mCYList[i].checkCyFinish())
                                {
                                    ball.mCYList[i].setCyFinishState();

                                    finishCyTxt = ball.mCYList[i].mChengYu.Name;
                                    bFinishCy = true;
                                    cyIndex++;
                                    Effect.createJL_CYBomb_Ef(GameHome.GameManager.gameObject.transform, ballPos + new Vector3(0,cyIndex,-5),finishCyTxt);
                                    updateTaskPanel();
                                    if(checkFinish())
                                    {
                                        handleFinishAnimation();
                                    }
                                }
                            }
                            GameHome.FireBallManager.OnBomb(fireBall);
                            if(bFinishCy)
                            {
                                Global.g_playSound("jl_cy_ok");
                            }
                            else
                            {
                                Global.g_playSound("jl_ball_ok");

                                Effect.createJL_BallBomb_Ef(GameHome.GameManager.gameObject.transform, ballPos+ new Vector3(0,0,-5));
                            }
                            isBomb = true;
                        }
                        break;
                    }

                    ball = ball.Next;
                }

                if (isBomb)
                {
                    UpdateBallAndBallDistance(mSnakeSegment[ballSegmentCount]);
                    break;
                }
                
            }
        }

    }
    /// <summary>
    /// Each queued ball with a run of at least three of the same type marks that run IsNextDelete.
    /// Each segment then destroys its marked balls and unlinks their neighbours. If the surviving
    /// pieces meet with equal types, the later piece's head is queued to fall back toward the
    /// earlier tail. The segment list then keeps the head piece, adds the tail piece after it,
    /// keeps only the tail piece, or drops the entry.
    /// </summary>
    void CheckEliminate()
    {
        bool bEliminate = false;
        int eliminateCount = EliminateQueue.Count;

        while (eliminateCount-- > 0)
        {
            Ball head, tail;
            if (EliminateQueue[eliminateCount].TheSameColorQueue(out head, out tail) >= 3)
            {
                bEliminate = true;
                tail.IsNextDelete = true;
                while (head != tail)
                {
                    head.IsNextDelete = true;
                    head = head.Next;
                }
            }
        }
        EliminateQueue.Clear();

        if (!bEliminate)
        {
            return;
        }

        int snakeCount = mSnakeSegment.Count;
        while (snakeCount-- > 0)
        {
            Ball first = mSnakeSegment[snakeCount];
            Ball head = first.Head;
            Ball tail = first.Tail;
            bool needReLink = false;
            while (first != null)//查看每一个段落中间是否需要删除
            {
                if (first.IsNextDelete)
                {
                    needReLink = true;
                    if (first.Pre != null)
                        first.Pre.SetNext(null);
                    if (first.Next != null)
                        first.Next.SetPre(null);
                    if (first == head)
                        head = null;
                    if (first == tail)
                        tail = null;

                    first.OnDestroy();
                }
                first = first.Next;
            }

            if (needReLink)
            {
                //需要合并
                Ball needlinkTail = null;
                if (head != null)  //当前头部完好
                {
                    needlinkTail = head.Tail;
                }
                else if (snakeCount > 0)
                {
                    needlinkTail = mSnakeSegment[snakeCount - 1].Tail;
                }

                if (needlinkTail != null)//上面有尾巴
                {
                    Ball needlinkHead = null;
                    if (tail != null)
                    {
                        needlinkHead = tail.Head;
                    }
                    else if (snakeCount + 1 <= mSnakeSegment.Count - 1)
                    {
                        needlinkHead = mSnakeSegment[snakeCount + 1];
                    }
                    if (needlinkHead != null)
                    {
                        if (needlinkTail.Type == needlinkHead.Type)
                        {
                            needlinkHead.BallTowards = needlinkTail;
                            FallbackQueue.Add(needlinkHead);
                        }

                    }
                }

                if (head != null) //头部尾巴处理
                {
                    mSnakeSegment[snakeCount] = head;
                    if (tail != null && head != tail.Head)
                    {
                        mSnakeSegment.Insert(snakeCount + 1, tail.Head);
                    }
                }
                else if (tail != null)
                {
                    tail = tail.Head;
                    mSnakeSegment[snakeCount] = tail;
                }
                else
                {
                    mSnakeSegment.RemoveAt(snakeCount);
                }
            }
        }
    }

    /// <summary>
    /// Ascending by processIndex: -1, 1, or 0 when equal.
    /// </summary>
    static int SortCompare(Ball a, Ball b)
    {
        if (a.processIndex < b.processIndex)
            return -1;
        else if (a.processIndex > b.processIndex)
            return 1;
        return 0;
    }

    /// <summary>
    /// Merges a segment into the one before it once its head comes within one unit of that
    /// segment's tail. With a tail at 12.4 and a head at 13.2, the head snaps to 13.4, its
    /// followers are respaced and the two are linked. Going from the end means RemoveAt never
    /// shifts an index still to be visited.
    /// </summary>
    void CheckSnakeConnect()
    {
        int snakeCount = mSnakeSegment.Count;
        while (snakeCount-- > 1)
        {
            Ball head = mSnakeSegment[snakeCount];
            Ball tail = mSnakeSegment[snakeCount - 1].Tail;
            if (tail.processIndex + 1 >= head.processIndex)
            {
                head.processIndex = tail.processIndex + 1;
                UpdateBallAndBallDistance(head);
                tail.SetNext(head);
                head.SetPre(tail);
                mSnakeSegment.RemoveAt(snakeCount);
            }
        }
    }

    /// <summary>
    /// True only when every idiom is finished, and also when the list is empty.
    /// </summary>
    public  bool checkFinish()
    {
        for(int i = 0 ;i<m_currChengyuList.Count;i++)
        {
            if(!m_currChengyuList[i].bFinish)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Switching the state stops gameplay; the finish effect starts on mAllBallList[0], the ball
    /// farthest along, and UpdateFinishBallRender walks it back along the path.
    /// </summary>
    public  void handleFinishAnimation()
    {
        m_gameState = JL_GAME_STATE.gameOverAnimation;
        m_ef_finish_ball_posIndex = mAllBallList[0].processIndex;
        m_ef_finish_ball_currInt = -1;
        GameObject finishEffect = transform.Find("ef_ball_finish").gameObject;
        finishEffect.SetActive(true);
        finishEffect.transform.localPosition = mAllBallList[0].getPosition();
    }

    /// <summary>
    /// Push-only spacing: a follower moves up to one unit past its predecessor but is never pulled
    /// back.
    /// </summary>
    void UpdateBallAndBallDistance(Ball b)
    {
        while (b != null)
        {
            if (b.Next != null && b.Next.processIndex < b.processIndex + 1)
            {
                b.Next.processIndex = b.processIndex + 1;
            }
            b = b.Next;
        }
    }
    /// <summary>
    /// Sets each follower exactly one unit past its predecessor, so the whole tail is dragged along
    /// when the first ball moves back.
    /// </summary>
    void UpdateBallConnectDistance(Ball b)
    {
        while (b != null)
        {
            if (b.Next != null)
            {
                b.Next.processIndex = b.processIndex + 1;
            }
            b = b.Next;
        }
    }

    void updateOptBallRender()
    {
        if (mOptListState == 1)
        {
            updateOptBallForBegin();
        }else if (mOptListState == 2)
        {
            updateOptBallForShoot();
        }

    }
    /// <summary>
    /// Active options advance 10 units per second. One that passes the path end is held just short
    /// of it at Length - 1.01, becomes mSelectOpt, is loaded into the shooter through setBullet,
    /// and stops the queue.
    /// </summary>
    void updateOptBallForShoot()
    {
        if(!mOptListMoving)
        {
            return;
        }
        int speed = 10;

        for (int i = 0; i < mOptBallList.Count; i++)
        {
            if(mOptBallList[i].getMyActiveState())
            {
                float newIndex = mOptBallList[i].processIndex + Time.deltaTime * speed;
                if(newIndex > (GameHome.g_optPath.Length - 1))
                {
                    newIndex = GameHome.g_optPath.Length - 1.01f;
                    mSelectOpt = mOptBallList[i];
                    GameHome.GameManager.setBullet(mSelectOpt);
                    mOptListMoving = false;
                }
                mOptBallList[i].processIndex = newIndex;
                mOptBallList[i].UpdateBall();
            }
        }

    }
    /// <summary>
    /// Whenever the front option crosses a whole index this frame, the first hidden option is shown
    /// one unit behind the option before it, so options appear one unit apart. Example: front at
    /// 2.9 moving 0.2 gives curInt 4 against beforeInt 3, so one more appears. Reaching the path
    /// end hands the option to NPCFire and switches the queue to state 2.
    /// </summary>
    void updateOptBallForBegin()
    {
        if (!mOptListMoving)
        {
            return;
        }
        int speed = 10;
        int curInt = Mathf.FloorToInt(mOptBallList[0].processIndex+Time.deltaTime*speed) + 1;
        int beforeInt = Mathf.FloorToInt(mOptBallList[0].processIndex) + 1;
        if(curInt>beforeInt)
        {
            for (int i = 0; i < mOptBallList.Count; i++)
            {
                if(!mOptBallList[i].getMyActiveState())
                {
                    mOptBallList[i].setMyActive(true);
                    mOptBallList[i].processIndex = mOptBallList[i-1].processIndex-1;
                    break;
                }
            }
        }
        for (int i = 0; i < mOptBallList.Count; i++)
        {
            if (mOptBallList[i].getMyActiveState())
            {
                float newIndex = mOptBallList[i].processIndex + Time.deltaTime * speed;
                if (newIndex > (GameHome.g_optPath.Length - 1))
                {
                    newIndex = GameHome.g_optPath.Length - 1.01f;
                    mSelectOpt = mOptBallList[i];
                    GameHome.NPCFire.RefreshNewBall();
                    mOptListMoving = false;
                    mOptListState = 2;
                }
                mOptBallList[i].processIndex = newIndex;
                mOptBallList[i].UpdateBall();
            }
        }
    }

    public void setSelectOptBall(BoxOpt opt)
    {
        for (int i = 0; i < mOptBallList.Count; i++)
        {
            if(mOptBallList[i] == mSelectOpt)
            {
                break;
            }
        }
        for(int i = 0;i<mOptBallList.Count; i++)
        {
            // A chosen option other than the front trades list slots and path positions with the
            // front, so the chosen one takes the firing spot.
            if(mOptBallList[i] == opt && i!=0)
            {
                BoxOpt first = mOptBallList[0];
                float temp = opt.processIndex;
                opt.processIndex = first.processIndex;
                first.processIndex = temp;
                mOptBallList[0] = opt;
                mOptBallList[0].UpdateBall();
                mOptBallList[i] = first;
                mOptBallList[i].UpdateBall();
                // DOKill(true) completes any running tween before the new shake, so scale changes
                // do not add up.
                mOptBallList[i].transform.DOKill(true);
                mOptBallList[i].transform.DOShakeScale(0.5f,0.5f,10,90,true);
                break;
            }
        }
        
        mSelectOpt = opt;
    }

    /// <summary>
    /// Hides the shot option, removes it from the queue and restarts movement, so
    /// updateOptBallForShoot brings the next option to the path end.
    /// </summary>
    public void refreshOptListForShooted()
    {
        mSelectOpt.setMyActive(false);
        GameHome.GameManager.mOptBallList.Remove(mSelectOpt);
        GameHome.GameManager.mOptListMoving = true;
    }

    /// <summary>
    /// Moves the finish effect back along the path at 10 units per second from the farthest ball,
    /// and shows the finish dialog once it passes index 0. That dialog sets gamefinish, so this
    /// method is not called again.
    /// </summary>
    void UpdateFinishBallRender()
    {
        int speed = 10;

        m_ef_finish_ball_posIndex -= Time.deltaTime * speed;
        if(m_ef_finish_ball_posIndex<0)
        {
            showFinishDlg();
            return;
        }
        GameObject finishEffect= transform.Find("ef_ball_finish").gameObject;
        finishEffect.transform.localPosition =GameHome.g_jlPath.GetPoint(m_ef_finish_ball_posIndex);

        // curr counts the balls passed since the effect started. Every third ball ("jl_jl", where
        // idioms share a ball) or every fourth ball triggers an idiom burst, showing the second
        // idiom of a shared ball. Example: a start of 40.0 and a current position of 33.5 give
        // curr = 6.
        int curr = Mathf.FloorToInt(mAllBallList[0].processIndex - m_ef_finish_ball_posIndex);
        // Past the next-to-last ball no burst is spawned, which keeps mAllBallList[curr] in range
        // while the effect keeps moving.
        if(curr >= mAllBallList.Count-1)
        {
            return;
        }
        if(curr%(m_rawMapData.taskType == "jl_jl" ? 3 : 4)==0 && curr!=m_ef_finish_ball_currInt)
        {
            m_ef_finish_ball_currInt = curr;
            string txt = "";
            if(mAllBallList[curr].mCYList.Count>1)
            {
                txt = mAllBallList[curr].mCYList[1].mChengYu.Name;
            }else
            {
                txt = mAllBallList[curr].mCYList[0].mChengYu.Name;
            }
            
            Effect.createJL_CYBomb_Ef(GameHome.GameManager.gameObject.transform,finishEffect.transform.localPosition + new Vector3(0, 0, -5), txt);
        }
    }
    /// <summary>
    /// Redraws every segment, each walked from its entry through Next.
    /// </summary>
    void UpdateBallRender()
    {
        int snakeCount = mSnakeSegment.Count;
        while (snakeCount-- > 0)
        {
            Ball ball = mSnakeSegment[snakeCount];
            while (ball != null)
            {
                ball.UpdateBall();
                ball = ball.Next;
            }
        }
    }
    /// <summary>
    /// Each queued ball moves back 16 units per second, dragging its followers at exact spacing. It
    /// leaves the queue if it or its target is destroyed, or once it is within one unit of the
    /// target, in which case it goes to EliminateQueue. Walking backward keeps RemoveAt from
    /// skipping entries.
    /// </summary>
    void CheckFallBackBall()
    {
        int queueCount = FallbackQueue.Count;
        while (queueCount-- > 0)
        {
            Ball fallback = FallbackQueue[queueCount];
            if (fallback.IsDestroy() || fallback.BallTowards.IsDestroy())
            {
                FallbackQueue.RemoveAt(queueCount);
                continue;
            }
            fallback.processIndex -= Time.deltaTime * 16;
            UpdateBallConnectDistance(fallback);
            if (fallback.processIndex <= fallback.BallTowards.processIndex + 1)
            {
                EliminateQueue.Add(fallback);
                FallbackQueue.RemoveAt(queueCount);
            }
        }
    }
    /// <summary>
    /// Splits the level's comma list and looks each name up for meaning, source and pinyin; results
    /// are appended, so dataList is not cleared first.
    /// </summary>
    public void ReadCyFromDB(ref List<ChengYu_JL> dataList)
    {

        string[] arr = m_rawMapData.cy.Split(new char[] { ',' });
        for(int i = 0;i<arr.Length;i++)
        {
            ChengYu_JL cy = new ChengYu_JL();
            cy.mChengYu.Name = arr[i];

            CiTiao ciTiao = DBHandler.searchCiTiao(cy.mChengYu.Name);

            cy.mChengYu.Mean = ciTiao.mean;
            cy.mChengYu.Chuchu = ciTiao.chuchu;
            cy.mChengYu.PinYin = ciTiao.pinyin;
            dataList.Add(cy);
        }
    }
    private MapData_JL m_rawMapData;

    /// <summary>
    /// Map data is loaded first because every later step reads it, and prizes are filtered before
    /// the treasure row is built from them.
    /// </summary>
    void initPass()
    {
        m_rawMapData = getMapData();
        checkPrizeData();
        ReadCyFromDB(ref m_currChengyuList);
        updateTaskPanel();
        updateLifeNumTxt();
        updateTipBtn();
        updateTeaBtn();
    }
    void updateLifeNumTxt()
    {
        string str = string.Format("剩余圈数："+m_lifeNum);
        GameObject.Find("Canvas/titlePanel/lifeNumTxt").GetComponent<Text>().text = str;

    }
    /// <summary>
    /// The badge shows idioms still open, so 5 idioms with 2 done shows 3. The detail text depends
    /// on taskType and is empty for any other type.
    /// </summary>
    void updateTaskPanel()
    {
        int cyCount = m_currChengyuList.Count;
        int finishCount = 0;
        for(int i = 0;i<m_currChengyuList.Count;i++)
        {
            if(m_currChengyuList[i].bFinish)
            {
                finishCount++;
            }
        }
        GameObject.Find("Canvas/titlePanel/task_btn/num").GetComponent<Text>().text = (cyCount - finishCount).ToString();

        Text txt = GameObject.Find("Canvas/titlePanel/task_btn/task_detail/Text").GetComponent<Text>();
        string taskStr = "";
        if(m_rawMapData.taskType == "jl_jl")
        {
            taskStr = "选择龙珠填入成语，使成语首尾相接。";
        }else if(m_rawMapData.taskType == "jl_other")
        {
            taskStr = "选择龙珠填入成语，使所有成语完整。";
        }
        txt.text = string.Format(taskStr + "\r\n" + "一共需要完成{0}个成语， 已经完成{1}个成语",cyCount,finishCount);
    }

    public void showTaskDetailPanel()
    {
        GameObject taskPanel = GameObject.Find("Canvas/titlePanel/task_btn/task_detail");
        // Toggles the task detail panel on each call.
        taskPanel.SetActive(!taskPanel.activeSelf);
    }

    public void hideTaskDetailPanel()
    {
        GameObject taskPanel = GameObject.Find("Canvas/titlePanel/task_btn/task_detail");
        taskPanel.SetActive(false);
    }
    /// <summary>
    /// Keeps only prizes not yet recorded in the user's prize table, so treasures and the finish
    /// dialog show only unclaimed ones.
    /// </summary>
    void checkPrizeData()
    {
        List<string> prizeList = new List<string>();
        for(int i =0;i<m_rawMapData.prizeList.Count;i++)
        {
            if(!UserDBHandler.bFinishInPrizeTB(m_rawMapData.prizeList[i]))
            {
                prizeList.Add(m_rawMapData.prizeList[i]);
            }
        }
        m_rawMapData.prizeList = prizeList;
    }
    MapData_JL getMapData()
    {      
        return MapData_JL.readData(Global.g_loadingLevelInfo.m_dataFileName);
    }

    /// <summary>
    /// Returns the character at index from a built-in string and sets visibility from a parallel
    /// flag string. Out of range it returns an empty string and leaves bVisiable unchanged.
    /// </summary>
    string GetBallTxt(int index,ref bool bVisiable)
    {
       string TxtArray = "骑虎难下里巴人浮于事在人为富不仁至义尽心尽力透纸背信弃义薄云天伦之乐不思蜀犬吠日新月异军突起死回生不逢时";

        string VisiableArray = "1110110110110110110110110110110110110110110110110110";
        if (index >= VisiableArray.Length || index >= TxtArray.Length)
        {
            return "";
        }
        if (VisiableArray[index].ToString() == "1")
        {
            bVisiable = true;
        }
        else
        {
            bVisiable = false;
        }
        return TxtArray[index].ToString();
    }

    /// <summary>
    /// Shots fired, read at finish; m_fillNum counts hidden balls. For example, 12 shots over 9
    /// gaps give a wrong-shot count of 3.
    /// </summary>
    public int m_fireNum = 0;
    int m_fillNum = 0;

    #region state

    /// <summary>
    /// One object per unclaimed prize; those still active at finish count as won.
    /// </summary>
    List<GameObject> m_treasureList = new List<GameObject>();
    #endregion

    #region jumper
    public void showFinishDlg()
    {
        // Setting gamefinish first makes Update stop before the dialog coroutine starts.
        m_gameState = JL_GAME_STATE.gamefinish;
        StartCoroutine(showFinishDlgInternal());
    }
    public void showFailDlg()
    {
        m_gameState = JL_GAME_STATE.gamefinish;
        // Moving the GameManager object far away takes the play field off screen behind the fail
        // dialog.
        GameObject.Find("GameManager").transform.position = new Vector3(1000,1000,0);
        StartCoroutine(showFailDlgInternal());
    }
    public IEnumerator showFinishDlgInternal()
    {
       
        gameObject.transform.localPosition = new Vector3(0,0,-100);

        #region jumper 
        GameObject jumper = GameObject.Find("Canvas/jumper");
        // The jumper makes one jump of height 1000 lasting 3 s back to its own position, and the
        // dialog starts after 2 s of it.
        jumper.transform.DOLocalJump(jumper.transform.localPosition,1000,1,3,false);
        #endregion
        yield return new WaitForSeconds(2);

        #region finish_dlg 
        GameObject finishDlg = GameObject.Find("Canvas/FINISH_DLG");


        List<string> finishCyList = new List<string>();
        for(int i =0 ;i<m_currChengyuList.Count;i++)
        {
            finishCyList.Add(m_currChengyuList[i].mChengYu.Name);
        }
        m_falseNum = m_fireNum - m_fillNum;
        // Treasures still active were never lost, so their prize codes count as won.
        for(int i = 0;i<m_treasureList.Count;i++)
        {
            if(m_treasureList[i].activeSelf)
            {
                m_prizeGotList.Add(m_treasureList[i].GetComponent<Treasure>().m_prizeCode);
            }
        }
        finishDlg.GetComponent<JL_FinishDlg>().init(finishCyList,m_rawMapData.prizeList,m_prizeGotList,m_falseNum);
        // The dialog starts 1500 units above its place and slides to the centre in 0.5 s.
        finishDlg.transform.localPosition = Vector3.zero + new Vector3(0,1500,0);
        finishDlg.transform.DOLocalMove(Vector3.zero,0.5f,false);
        #endregion

    }


    public IEnumerator showFailDlgInternal()
    {
        Global.g_playSound("fail");
        yield return new WaitForSeconds(1);
        #region finish_dlg
        GameObject failDlg = GameObject.Find("Canvas/FAIL_DLG");
        failDlg.transform.localPosition = Vector3.zero + new Vector3(0,1500,0);
        failDlg.transform.DOLocalMove(Vector3.zero,0.5f,false);
        #endregion
    }

    #endregion
    public void OnReturnClick()
    {
        SceneManager.LoadScene("SelectLevel");
    }

    /// <summary>
    /// Refused with an alert when no charge is left; otherwise one charge is spent, saved under
    /// "fu_num", and the button count refreshed.
    /// </summary>
    public void OnTipBtnClick()
    {
        if(UserData.g_fuNum<=0)
        {
            Global.g_playSound("alert");
            return;
        }
        tip();
        Global.g_playSound("tip");
        UserData.g_fuNum--;
        PlayerPrefs.SetInt("fu_num",UserData.g_fuNum);
        updateTipBtn();
        
    }

    /// <summary>
    /// Drops a card for each of the first two unfinished idioms from y 8 to -8 over 5 s, the second
    /// 0.6 s after the first. Random.Range(-3,4) gives an integer from -3 to 3, so x is one of -0.6
    /// to 0.6. Each card is destroyed when its fall ends.
    /// </summary>
    void tip()
    {
        int tipNum = 0;
        for(int i = 0;i<m_currChengyuList.Count;i++)
        {
            if(tipNum >=2)
            {
                return;
            }
            ChengYu_JL cy = m_currChengyuList[i];
            if(!cy.bFinish)
            {
                GameObject objMold = GameObject.Find("GameManager/OtherContainer/fu");
                GameObject obj = GameObject.Instantiate(objMold);
                obj.transform.Find("text").GetComponent<TextMesh>().text = cy.mChengYu.Name;
                obj.transform.parent = objMold.transform.parent;
                obj.transform.localScale = Vector3.one;
                int offset = UnityEngine.Random.Range(-3,4);
                obj.transform.localPosition = new Vector3(offset*0.2f,8,0);
                obj.transform.DOLocalMoveY(-8,5).SetEase(Ease.Linear).SetDelay(tipNum*0.6f).OnComplete(()=>{Object.Destroy(obj);});
                tipNum++;
            }
        }
    }
    /// <summary>
    /// A successful use spends one charge saved under "tea_num", adds a lap, and refreshes the
    /// button, toast and lap text.
    /// </summary>
    public void teaBtnClick()
    {
        // Refused once the last life is lost, since the fail dialog is already on its way.
        if(UserData.g_teaNum<=0 || m_lifeNum<=0)
        {
            Global.g_playSound("alert");
            return;
        }
        // An extra life raises m_lifeNum with no upper limit.
        m_lifeNum++;
        Global.g_playSound("tea");
        UserData.g_teaNum--;
        PlayerPrefs.SetInt("tea_num",UserData.g_teaNum);
        updateTeaBtn();
        showToast("你喝了一壶茶，顿时感觉精力充沛起来。");
        updateLifeNumTxt();
    }

    void updateTipBtn()
    {
        GameObject.Find("Canvas/toolPanel/fuBtn/Text").GetComponent<Text>().text = UserData.g_fuNum.ToString();
    }

    void updateTeaBtn()
    {
        GameObject.Find("Canvas/toolPanel/teaBtn/Text").GetComponent<Text>().text = UserData.g_teaNum.ToString();
    }


    /// <summary>
    /// Toasts sit under toastPanel and float up 150 units over 3 s; the treasure variant first
    /// shifts by (250, -650) to appear near the treasure row.
    /// </summary>
    void showToast(string str , bool bTreasurePos = false)
    {
        Vector3 from = new Vector3(0 , 2.4f, 0);
        GameObject obj = GameObject.Instantiate(Resources.Load("prefabs/toast") as GameObject,from,Quaternion.Euler(0,0,0),GameObject.Find("Canvas/toastPanel").transform);
        obj.GetComponent<ToastHandler>().m_str = str;
        if(bTreasurePos)
        {
            obj.transform.localPosition += new Vector3(250,-650,0);
            obj.transform.DOLocalMoveY(obj.transform.localPosition.y+150,3);
        }else
        {
            obj.transform.DOLocalMoveY(obj.transform.localPosition.y+150,3);
        }
        
    }
    #region 宝物系统
    /// <summary>
    /// Clones the template once per prize into a row at (200, -300) spaced 90 apart, so the third
    /// lands at (380, -300). Each drops from 1000 above in one second, and the last one's arrival
    /// shows a toast.
    /// </summary>
    void initTreasureSystem()
    {
        GameObject originObj = GameObject.Find("Canvas/treasurePanel/Treasure");
        Vector3 offsetVec = new Vector3(200,-300,0);
        for(int i = 0;i<m_rawMapData.prizeList.Count;i++)
        {
            GameObject curObj = GameObject.Instantiate(originObj);
            curObj.transform.SetParent(originObj.transform.parent);
            curObj.transform.localScale = new Vector3(1,1,1);
            Treasure t = curObj.GetComponent<Treasure>();
            t.initPrizeCode(m_rawMapData.prizeList[i]);
            Vector3 finalVec = offsetVec + new Vector3(90*i,0,0);
            curObj.transform.localPosition = finalVec + new Vector3(0,1000,0);
            if(i==m_rawMapData.prizeList.Count-1)
            {
                curObj.transform.DOLocalMove(finalVec,1).OnComplete(()=>{
                     showToast("这是过关宝物~",true);
                });;
            }else
            {
                curObj.transform.DOLocalMove(finalVec,1);
            }
            
            m_treasureList.Add(curObj);
        }
    }
    
    #endregion

    /// <summary>
    /// Filled at finish with the prize codes of treasures still held.
    /// </summary>
    List<string> m_prizeGotList = new List<string>();
    /// <summary>
    /// 失去宝物
    /// </summary>
    void loseTreasure()
    {
        // Only the first active treasure is taken per lost lap: it spins, flies to (30, 220) over
        // 1.5 s, and is deactivated when it arrives.
        for(int i = 0;i<m_treasureList.Count;i++)
        {
            if(m_treasureList[i].activeSelf)
            {
                m_treasureList[i].transform.DOLocalRotate(new Vector3(0,0,90),0.2f,RotateMode.Fast).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
                m_treasureList[i].transform.DOLocalMove(new Vector3(30,220,0),1.5f).OnComplete(()=>{
                    m_treasureList[i].SetActive(false);
                });
                
                showToast("一个宝物被吸走~",true);
                break;
            }
        }
    }
}
