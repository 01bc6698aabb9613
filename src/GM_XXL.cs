/*
 * Runs one level of a four-character tile game on an 8x8 grid. Start and OnRenewClick reset the
 * level in initPass from the map data, prize records and the word list. internalNextPass then
 * builds the tiles, drops them into place and starts a one-second countdown. Selected tiles are
 * checked in groups of four against the unfinished idioms. A match explodes the tiles, wakes or
 * triggers neighbouring special tiles and advances the task; finishing the task, or the countdown
 * reaching zero, ends the level with a dialog. Most methods share the grid mapping, the tile lists
 * and the parsed map string, and find UI objects by fixed Canvas paths.
 */
using DG.Tweening;
using Mono.Data.Sqlite;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;


public class GM_XXL : MonoBehaviour
{
    public Camera m_guiCamera;

    /// <summary>
    /// Tiles are parented directly under this object, and its "gridBg" child holds the background
    /// cells that initPass destroys and createBoxBgs rebuilds.
    /// </summary>
    public GameObject m_gridObj;
    /// <summary>
    /// Must carry an npc component; shakeHulu makes it speak a random line after a match.
    /// </summary>
    public GameObject m_npc; 

    /// <summary>
    /// Grid size; the bounds in getOccupiedNeighbours assume these 8x8 values.
    /// </summary>
    public const int GRID_W = 8;
    /// <summary>
    /// Bounds for the row and column scans in crossBombing; GRID_W also decodes the row-major patch
    /// positions in placeBoxes.
    /// </summary>
    private const int GRID_H = 8;


    /// <summary>
    /// Indexed [row, column], that is [y, x]. Holds the root MyBox object of every placed tile
    /// (idiom, special and treasure), so callers reach the Box component through
    /// transform.Find("box"). crossBombing sets a detonated bomb's cell to null.
    /// </summary>
    GameObject[,] m_gridMapping = new GameObject[GRID_H, GRID_W];
    /// <summary>
    /// Parsed level data. mapStr is read row-major, one character per cell: '0' is empty, '1' takes
    /// an idiom tile, and characters outside '0'..'5' become special tiles. createTreasureBoxes
    /// rewrites chosen empty cells to 'p' in place.
    /// </summary>
    MapData_XXL m_rawMapData;
    /// <summary>
    /// Filled in map order by ReadCyFromDB. Matching, hints and the final collection all scan it in
    /// this order, so an earlier idiom wins when two are possible.
    /// </summary>
    List<ChengYu> m_currChengyuList = new List<ChengYu>();
    /// <summary>
    /// Root objects of the idiom tiles only, four per idiom, in creation order; special and
    /// treasure tiles live in m_specialBoxList.
    /// </summary>
    List<GameObject> m_boxList = new List<GameObject>();
    List<GameObject> m_specialBoxList = new List<GameObject>();
    /// <summary>
    /// Holds the inner objects that carry the Box component, not the MyBox roots, and is capped at
    /// four by canAddToSelectList.
    /// </summary>
    List<GameObject> m_selectdBoxList = new List<GameObject>();
    public GameObject m_currStarBox;

    Task m_task = new Task();
    public int m_allTime = 100;
    /// <summary>
    /// Seconds left. It starts at m_allTime, OnTime lowers it by one each tick, and tea raises it
    /// up to m_allTime.
    /// </summary>
    int m_remainTime;
    /// <summary>
    /// Prize codes opened from treasure tiles this round, passed to the finish dialog next to the
    /// full prize list.
    /// </summary>
    List<string> m_prizeGotList = new List<string>();

    int m_falseNum;
    /// <summary>
    /// Ticks left before OnTime hides the paper strip; updatePaper resets it to 5 each time new
    /// text is shown.
    /// </summary>
    int m_paperDisplaySecond;

    public bool bSelectBoxesIsFour()
    {
        // Exactly four, the length of every idiom; CheckChengYuInternal does nothing for any other
        // count.
        return m_selectdBoxList.Count == 4;
    }

    /// <summary>
    /// Slides the two cloud halves 1000 units apart over two seconds. It expects an object
    /// reachable at Canvas/CLOUD_DLG with children "left" and "right".
    /// </summary>
    public void cloudMove()
    {
        GameObject left = GameObject.Find("Canvas/CLOUD_DLG/left");
        GameObject right = GameObject.Find("Canvas/CLOUD_DLG/right");
        left.transform.DOLocalMoveX(left.transform.localPosition.x - 1000.0f, 2.0f);
        right.transform.DOLocalMoveX(right.transform.localPosition.x + 1000.0f, 2.0f);
    }

    /// <summary>
    /// Opens the story dialog with the level's dialog data. Its finish callback is what starts
    /// play, so Start does not call internalNextPass itself on this path.
    /// </summary>
    private void showNpcDialog()
    {
        GameObject obj = Instantiate(Resources.Load("prefabs/StoryDLG")) as GameObject;
        obj.transform.parent = GameObject.Find("Canvas").transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = new Vector3(0.0f, 0, 0);

        StoryDLG dlg = obj.GetComponent<StoryDLG>();
        dlg.show(m_rawMapData.dlgData, storyDlgFinishHandler);
    }

    private void storyDlgFinishHandler()
    {
        internalNextPass();
    }

    /// <summary>
    /// Creates the cloud overlay under Canvas at the origin with unit scale, sets its two half
    /// images and starts play mode 0.
    /// </summary>
    private void showCloudDLG()
    {
        GameObject obj = Instantiate(Resources.Load("prefabs/CLOUD_DLG")) as GameObject;
        obj.transform.parent = GameObject.Find("Canvas").transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = new Vector3(0.0f, 0, 0);
        // 初始动画
        MoveCloudDLG dlg = obj.GetComponent<MoveCloudDLG>();
        dlg.initByPicName("pic/ui/left_cloud", "pic/ui/right_cloud");
        dlg.movePlayMode(0);
    }

    /// <summary>
    /// Brings the level back to a blank state before any tiles exist. The old tiles, specials and
    /// backgrounds are destroyed, and the lists, prizes, selection and task are emptied. The map is
    /// then reloaded. checkPrizeData must run before tiles are built, because createTreasureBoxes
    /// makes one treasure per remaining prize. ReadCyFromDB appends to the list, which is why the
    /// list is cleared first.
    /// </summary>
    private void initPass()
    {
        // 清空内存中上一轮的数据
        for (int i = 0; i < m_boxList.Count; i++)
        {
            Destroy(m_boxList[i]);
        }
        m_currChengyuList.Clear();
        m_boxList.Clear();
        for (int i = 0; i < m_specialBoxList.Count; i++)
        {
            Destroy(m_specialBoxList[i]);
        }
        m_specialBoxList.Clear();
        foreach (Transform bg in m_gridObj.transform.Find("gridBg"))
        {
            Destroy(bg.gameObject);
        }
        m_selectdBoxList.Clear();
        m_prizeGotList.Clear();
        // A fresh Task, so progress from the previous attempt does not carry into readTask.
        m_task = new Task();

        m_paperDisplaySecond = 5;
        m_remainTime = m_allTime;
        m_rawMapData = getMapData();
        this.checkPrizeData();
        m_task.readTask(m_rawMapData.taskDesc, m_rawMapData.taskType, m_rawMapData.taskValue);
        this.ReadCyFromDB(ref m_currChengyuList);
    }

    private void Start()
    {
        // Clears pooled effects from any earlier scene, before playBombEfInternal starts recycling
        // into the pool.
        ObjectPool.GetInstance().reset();

        initPass();

        // Built after initPass so that the task type and counts come from the newly read task.
        createTaskPanel();

        if (Global.g_bEnableDialog)
        {
            showNpcDialog();
        }
        else
        {
            internalNextPass();
        }
        Global.g_playBGMusic("bgm_xxl", 1.0f);
    }

    private void Update()
    {
        // The back key leaves for the level select scene, as the return button does.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnReturnClick();
        }
    }

    /// <summary>
    /// Places a background under every non-'0' cell, including cells createTreasureBoxes has just
    /// marked 'p'. It has to run after createBoxes, or treasure cells would have none. The sprite
    /// alternates like a checkerboard: type 1 when x and y have the same parity, else type 2. For
    /// example, (0,0) and (1,1) get grid_bg1, and (1,0) and (0,1) get grid_bg2.
    /// </summary>
    private void createBoxBgs()
    {
        int total = MapData_XXL.gridHeight * MapData_XXL.gridWidth;
        int width = MapData_XXL.gridWidth;

        for (int i = 0; i < total; i++)
        {
            // Row-major decode: with width 8, index 19 gives x = 19 % 8 = 3 and y = 19 / 8 = 2.
            Vector2 cellPos = new Vector2(i % width, i / width);

            if (m_rawMapData.mapStr[i] != '0')
            {
                GameObject bg = Instantiate(Resources.Load("prefabs/boxBg")) as GameObject;
                bg.transform.SetParent(m_gridObj.transform.Find("gridBg").transform, false);
                // Centre of the cell: column x starts at offsetx + x*(w+gap), and half a cell
                // width is added. The tile code below uses the same formula, so tiles sit on their
                // backgrounds.
                bg.transform.localPosition = new Vector3(
                    MapData_XXL.offsetx + cellPos.x * (MapData_XXL.w + MapData_XXL.gap) + MapData_XXL.w / 2,
                    MapData_XXL.offsety + cellPos.y * (MapData_XXL.h + MapData_XXL.gap) + MapData_XXL.h / 2,
                    0);

                Image img = bg.GetComponent<Image>();
                int type = 1;
                if (cellPos.y % 2 == 0)
                {
                    if (cellPos.x % 2 == 0)
                    {
                        type = 1;
                    }
                    else
                    {
                        type = 2;
                    }
                }
                else
                {
                    if (cellPos.x % 2 == 1)
                    {
                        type = 1;
                    }
                    else
                    {
                        type = 2;
                    }
                }

                string sprPath = string.Format("box/grid_bg{0}", type);
                img.sprite = Resources.Load<Sprite>(sprPath);
            }
        }
    }

    MapData_XXL getMapData()
    {
        return MapData_XXL.readData(Global.g_loadingLevelInfo.m_dataFileName);
    }


    /// <summary>
    /// Builds and shows the board and starts the clock. Both the story dialog callback and
    /// OnRenewClick end up here, so each caller must cancel any running OnTime first, or ticks
    /// would double.
    /// </summary>
    public void internalNextPass()
    {
        Global.g_playSound("pd_start");

        showCloudDLG();
        CreateTiMu(); // 乱序排列
        updateTipBtn();
        updateTeaBtn();

        // The slider range equals the total time, so OnTime can map elapsed seconds straight onto
        // it.
        GameObject.Find("Canvas/Image/top_panel/MPSlider").GetComponent<Slider>().maxValue = m_allTime;
        // Zero delay, so the first tick runs at once. With m_allTime = 100, the hundredth tick
        // (about 99 seconds in) brings m_remainTime to 0.
        InvokeRepeating("OnTime", 0.0f, 1.0f);
    }

    /// <summary>
    /// One-second tick. It does nothing while the global pause flag is set, hides the paper strip
    /// once its countdown ends, updates the slider and triggers failure on reaching zero.
    /// </summary>
    private void OnTime()
    {
        if (Global.g_onTimePause)
        {
            return;
        }
        GameObject paperObj = GameObject.Find("Canvas/Image/top_panel/paper");
        m_paperDisplaySecond--;
        if (m_paperDisplaySecond <= 0)
        {
            if (paperObj.activeSelf)
            {
                paperObj.SetActive(false);
            }
        }
        m_remainTime--;

        var sd = GameObject.Find("Canvas/Image/top_panel/MPSlider").GetComponent<Slider>();
        // Shows elapsed time, not remaining: with max 100 and 70 seconds left, the value is 100 -
        // 0.7*100 = 30.
        sd.value = sd.maxValue - ((float)m_remainTime / m_allTime) * sd.maxValue;
        // Exact comparison. showFailDlg cancels further ticks, so it fires once.
        if (m_remainTime == 0)
        {
            StartCoroutine(showFailDlg());
        }
    }

    /// <summary>
    /// Splits the level's comma-separated word list and fills each ChengYu with mean, chuchu and
    /// pinyin from DBHandler.searchCiTiao. List order follows the map data, and nothing is cleared
    /// here.
    /// </summary>
    public void ReadCyFromDB(ref List<ChengYu> dataList)
    {
        string[] cyNames = m_rawMapData.cy.Split(',');

        for (int i = 0; i < cyNames.Length; i++)
        {
            ChengYu cy = new ChengYu();
            cy.Name =  cyNames[i];
            CiTiao ct = DBHandler.searchCiTiao(cy.Name);
            cy.Mean = ct.mean;
            cy.Chuchu = ct.chuchu;
            cy.PinYin = ct.pinyin;

            dataList.Add(cy);
        }
    }

    /// <summary>
    /// The order matters. Special tiles are read from the map before createTreasureBoxes writes 'p'
    /// cells, so treasures are not also built as special tiles.
    /// </summary>
    void createBoxes()
    {
        createNormalBoxes();
        createSpecialBoxs();
        createTreasureBoxes();
    }

    /// <summary>
    /// True if any of the four orthogonal cells in the map string is non-'0'. Each neighbour is
    /// first bounds-checked so that edge cells do not index past the row or grid.
    /// </summary>
    private bool bSideWithValidBox(int x, int y)
    {
        if ((x + 1) < MapData_XXL.gridWidth)
        {
            if (m_rawMapData.mapStr[y * MapData_XXL.gridWidth + x + 1] != '0')
            {
                return true;
            }
        }
        if ((x - 1) >= 0)
        {
            if (m_rawMapData.mapStr[y * MapData_XXL.gridWidth + x - 1] != '0')
            {
                return true;
            }
        }
        if ((y + 1) < MapData_XXL.gridHeight)
        {
            if (m_rawMapData.mapStr[((y + 1) * MapData_XXL.gridWidth + x)] != '0')
            {
                return true;
            }
        }
        if ((y - 1) >= 0)
        {
            if (m_rawMapData.mapStr[(y - 1) * MapData_XXL.gridWidth + x] != '0')
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Collects every empty cell that touches a non-empty cell, shuffles the candidates and puts
    /// one treasure tile on the first prizeList.Count of them. There must be at least as many
    /// candidates as prizes. Each chosen cell is rewritten to 'p' in mapStr, so later steps treat
    /// it as occupied.
    /// </summary>
    void createTreasureBoxes()
    {
        List<Vector2> tmpBoxes = new List<Vector2>();
        // 先统计有多少个符合条件的
        for (int y = 0; y < MapData_XXL.gridHeight; y++)
        {
            for (int x = 0; x < MapData_XXL.gridWidth; x++)
            {
                // Subtracting '0' turns the digit character into its number, so this selects
                // exactly the '0' cells.
                if ((m_rawMapData.mapStr[y * MapData_XXL.gridWidth + x] - '0') == 0)
                {   // 空的格子，此处应放置宝箱  
                    // 判断上下左右是否有有效格子                   
                    if (this.bSideWithValidBox(x, y))
                    {
                        tmpBoxes.Add(new Vector2(x, y));
                    }
                }
            }
        }
        int sum = tmpBoxes.Count;
        // 生成随机数组
        int[] randomIndexArr = new int[sum];
        for (int i = 0; i < sum; i++)
        {
            randomIndexArr[i] = i;
        }
        // Shuffled indices into tmpBoxes, so taking the first entries in order picks distinct
        // random cells.
        Global.g_randomArr(ref randomIndexArr, sum);
        // 从随机表中取出需要的个数乱序排列              
        for (int i = 0; i < m_rawMapData.prizeList.Count; i++)
        {
            Vector2 cellPos = tmpBoxes[randomIndexArr[i]];
            GameObject box = Instantiate(Resources.Load("prefabs/MyBox")) as GameObject;
            box.transform.SetParent(m_gridObj.transform, false);
            Vector3 boxPos = new Vector3(
                    MapData_XXL.offsetx + cellPos.x * (MapData_XXL.w + MapData_XXL.gap) + MapData_XXL.w / 2,
                    MapData_XXL.offsety + cellPos.y * (MapData_XXL.h + MapData_XXL.gap) + MapData_XXL.h / 2,
                    0);
            box.transform.localPosition = boxPos;
            Box boxData = box.transform.Find("box").GetComponent<Box>();
            boxData.SetPosIndex(cellPos);
            boxData.initByType(Box.BoxType.TYPE_TREASURE, m_rawMapData.prizeList[i]);
            m_specialBoxList.Add(box);
            m_gridMapping[(int)cellPos.y, (int)cellPos.x] = box;
            // 修改地图数据字符串                
            char[] tmpCharArr = m_rawMapData.mapStr.ToCharArray();
            tmpCharArr[(int)cellPos.y * MapData_XXL.gridWidth + (int)cellPos.x] = 'p';
            m_rawMapData.mapStr = new string(tmpCharArr);
        }
    }

    /// <summary>
    /// Tiles are created, backgrounds are laid, and only then are tiles positioned and dropped in.
    /// </summary>
    void CreateTiMu()
    {
        createBoxes();
        createBoxBgs();
        placeBoxes();            
    }

    /// <summary>
    /// Every character outside '0'..'5' ('0' is character code 48) gets a tile. 'a' makes a cross
    /// bomb; any other such character makes a tile of normal type with empty text. These tiles are
    /// positioned here, while idiom tiles wait for placeBoxes.
    /// </summary>
    private void createSpecialBoxs()
    {
        int total = MapData_XXL.gridHeight * MapData_XXL.gridWidth;

        int width = MapData_XXL.gridWidth;

        for (int i = 0; i < total; i++)
        {
            char cellChar = m_rawMapData.mapStr[i];

            Vector2 cellPos = new Vector2(i % width, i / width);

            if (cellChar - 48 < 0 || cellChar - 48 > 5)
            {
                Box.BoxType type = Box.BoxType.TYPE_NORMAL;

                if (cellChar == 'a')
                {
                    type = Box.BoxType.TYPE_BOMB_CROSS;   // 十字雷
                }

                GameObject box = Instantiate(Resources.Load("prefabs/MyBox")) as GameObject;
                box.transform.SetParent(m_gridObj.transform, false);
                Vector3 boxPos = new Vector3(
                    MapData_XXL.offsetx + cellPos.x * (MapData_XXL.w + MapData_XXL.gap) + MapData_XXL.w / 2,
                    MapData_XXL.offsety + cellPos.y * (MapData_XXL.h + MapData_XXL.gap) + MapData_XXL.h / 2,
                    0);
                box.transform.localPosition = boxPos;

                Box boxData = box.transform.Find("box").GetComponent<Box>(); 
                boxData.SetPosIndex(cellPos);
                boxData.initByType(type, "");

                m_specialBoxList.Add(box);
                m_gridMapping[(int)cellPos.y, (int)cellPos.x] = box;
            }
        }
    }

    /// <summary>
    /// Makes four tiles per idiom, one per character, so each name needs at least four characters.
    /// Tiles are not positioned here; placeBoxes does that.
    /// </summary>
    void createNormalBoxes()
    {
        // Reseeds Unity's random generator from the current ticks.
        UnityEngine.Random.seed = (int)System.DateTime.Now.Ticks;
        int randInt = UnityEngine.Random.Range(0, 100) % 3;

        int tileCount = 0;
        GameObject prefabBox = Resources.Load("prefabs/MyBox") as GameObject;
        for (int i = 0; i < m_currChengyuList.Count; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                GameObject box = Instantiate(prefabBox);
                box.transform.SetParent(m_gridObj.transform, false);
                Box boxData = box.transform.Find("box").GetComponent<Box>();                
                // The trail is switched off on every new tile.
                box.transform.Find("box").GetComponent<TrailRenderer>().enabled = false;

                string cyChar = m_currChengyuList[i].Name.Substring(j, 1);

                // The first nine tiles created (tileCount 0..8) are normal and every tile after that
                // is a monster. For example, 3 idioms give 12 tiles, so tiles 10, 11 and 12 start as
                // monsters.
                if (tileCount > 8)
                {                           
                    boxData.initByType(Box.BoxType.TYPE_MONSTER, cyChar);
                }
                else
                {
                    boxData.initByType(Box.BoxType.TYPE_NORMAL, cyChar);
                }
                m_boxList.Add(box);
                tileCount++;
            }
        }
    }

    /// <summary>
    /// Moves the idiom tiles onto the '1' cells in random order. The map needs at least as many '1'
    /// cells as there are tiles. Each tile starts 1000 units above its cell and tweens down over
    /// 0.8 seconds. Patch markers are then turned on, and the special tiles get the same drop.
    /// </summary>
    public void placeBoxes()
    {
        int N = m_boxList.Count;
        int[] randomIndexArr = new int[N];
        for (int i = 0; i < N; i++)
        {
            randomIndexArr[i] = i;
        }
        Global.g_randomArr(ref randomIndexArr, N);

        List<Vector2> posList = new List<Vector2>();

        int width = MapData_XXL.gridWidth;
        // 找到标记为1的位置数据，用来放置汉字宝石
        int total = MapData_XXL.gridHeight * MapData_XXL.gridWidth;

        for (int i = 0; i < total; i++)
        {
            Vector2 cellPos = new Vector2(i % width, i / width);

            if (m_rawMapData.mapStr[i] == '1')
            {
                posList.Add(cellPos);
            } 
         } 

        // Tile randomIndexArr[i] goes to the i-th '1' cell, so the shuffled randomIndexArr is what
        // scatters the idiom characters across the grid.
        for (int i = 0; i < N; i++)
        {            
            Vector3 resPos = new Vector3(
                   MapData_XXL.offsetx + posList[i].x * (MapData_XXL.w + MapData_XXL.gap) + MapData_XXL.w / 2,
                   MapData_XXL.offsety + posList[i].y * (MapData_XXL.h + MapData_XXL.gap) + MapData_XXL.h / 2,
                   0);        
            Vector3 tmpPos = resPos + new Vector3(0, 1000, 0);

            GameObject box = m_boxList[randomIndexArr[i]];
            box.transform.localPosition = tmpPos;
            // Moved to the end of the sibling list, so it is drawn above the backgrounds and
            // earlier tiles while falling.
            box.transform.SetAsLastSibling();
            box.transform.Find("box").GetComponent<Box>().SetPosIndex(posList[i]);
            m_gridMapping[(int)posList[i].y, (int)posList[i].x] = box;
            box.transform.DOLocalMove(resPos, 0.8f);
                                
        }

        // 顺便把任务处理一下
        if (m_task.m_taskType == Task.TASK_TYPE.PATCH)
        {
            for (int i = 0; i < m_task.m_patchItemList.Count; i++)
            {
                int pos = m_task.m_patchItemList[i].posIndex;
                // posIndex is row-major over 8 columns: 19 gives row 2, column 3. That cell must
                // hold a tile, since its "patch" child is looked up directly.
                m_gridMapping[pos / GRID_W, pos % GRID_W].transform.Find("patch").gameObject.SetActive(true);
            }
        }

        for (int i = 0; i < m_specialBoxList.Count; i++)
        {
            // Uses the position the create methods already gave, so the tile drops back onto its
            // own cell.
            Vector3 resPos = m_specialBoxList[i].transform.localPosition;
            Vector3 tmpPos = resPos + new Vector3(0, 1000, 0);
            m_specialBoxList[i].transform.localPosition = tmpPos;
            m_specialBoxList[i].transform.DOLocalMove(resPos, 0.8f);
        }
    }

    public void addToSelectedBoxList(GameObject go)
    {
        m_selectdBoxList.Add(go);
    }

    public void removeFromSelectdBoxList(GameObject go)
    {
        m_selectdBoxList.Remove(go);
    }
    
    /// <summary>
    /// Stops the clock, plays the win jump, and after two seconds slides the finish dialog in from
    /// 1000 units above. The dialog gets the prize list, the prizes opened and the seconds left.
    /// </summary>
    public IEnumerator showFinishDlg()
    {
        CancelInvoke("OnTime");
        Global.g_playSound("gamepass");

        GameObject gobj = GameObject.Find("Canvas/Image/jumper");

        gobj.transform.DOLocalJump(gobj.transform.localPosition, 1200.0f, 1, 3.0f);
        yield return new WaitForSeconds(2.0f);

        GameObject finishDlg = GameObject.Find("Canvas/FINISH_DLG");
        finishDlg.GetComponent<XXL_FinishDlg>().init(m_rawMapData.prizeList, m_prizeGotList, m_remainTime);
        finishDlg.transform.localPosition = Vector3.zero + new Vector3(0, 1000.0f, 0);

        finishDlg.transform.DOLocalMove(Vector3.zero, 0.5f);
    }

    /// <summary>
    /// Stops the clock, drops the loser image 2000 units over two seconds, then slides the fail
    /// dialog in from above. The fail dialog reuses the XXL_FinishDlg component through
    /// initForFail.
    /// </summary>
    public IEnumerator showFailDlg()
    {
        CancelInvoke("OnTime");
        Global.g_playSound("fail");

        GameObject gobj = GameObject.Find("Canvas/Image/loser");
  
        gobj.transform.DOLocalMoveY(gobj.transform.localPosition.y - 2000.0f, 2.0f);
        yield return new WaitForSeconds(2.0f);

        GameObject failDlg = GameObject.Find("Canvas/FAIL_DLG");
        failDlg.GetComponent<XXL_FinishDlg>().initForFail();
        failDlg.transform.localPosition = Vector3.zero + new Vector3(0, 1000.0f, 0);

        failDlg.transform.DOLocalMove(Vector3.zero, 0.5f);
    }

    public bool canAddToSelectList()
    {
        if ((m_selectdBoxList.Count >= 4))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Delays the check by name with Invoke; CheckChengYu then runs the check as a coroutine.
    /// </summary>
    public void CheckChengYuDelay(float time)
    {
        Invoke("CheckChengYu", time);
    }

    public void CheckChengYu()
    {
        StartCoroutine(CheckChengYuInternal());
    }

    /// <summary>
    /// Keeps only the prizes UserDBHandler does not report as finished, so each level gives a prize
    /// at most once and createTreasureBoxes places treasures only for the rest.
    /// </summary>
    private void checkPrizeData()
    {
        List<string> resList = new List<string>();
        for (int i = 0; i < m_rawMapData.prizeList.Count; i++)
        {
            if (!UserDBHandler.bFinishInPrizeTB(m_rawMapData.prizeList[i]))
            {
                resList.Add(m_rawMapData.prizeList[i]);
            }
        }
        m_rawMapData.prizeList = resList;
    }

    /// <summary>
    /// Checks the four selected tiles. The text is joined in selection order and compared with each
    /// unfinished idiom in list order, so the same characters picked in another order do not match.
    /// If two unfinished idioms share the name, only the first is marked. After 0.3 seconds a match
    /// explodes the tiles and checks the task; a miss returns each tile to its unselected look.
    /// </summary>
    IEnumerator CheckChengYuInternal()
    {
        bool bOk = false;
        string cyName = "";
        if (m_selectdBoxList.Count == 4)
        {            
            // The selection is copied and cleared before the wait, so tiles tapped during the 0.3
            // seconds start a new group.
            List<GameObject> selectBoxList = new List<GameObject>(m_selectdBoxList);
            m_selectdBoxList.Clear();

            string selectedTxt = "";
            for (int i = 0; i < selectBoxList.Count; i++)
            {
                selectedTxt += selectBoxList[i].GetComponent<Box>().m_txt;
            }
            Debug.Log(selectedTxt);

            for (int i = 0; i < m_currChengyuList.Count; i++)
            {
                if (!m_currChengyuList[i].bFinished)
                {
                    if (m_currChengyuList[i].Name == selectedTxt)
                    {
                        m_currChengyuList[i].bFinished = true;
                        cyName = m_currChengyuList[i].Name;
                        bOk = true;
                        break;
                    }
                }
            }
            
            yield return new WaitForSeconds(0.3f);

            if (bOk)
            {               
                bombChengYu(selectBoxList);
                bool bTaskFinish = false;
                // Patch tasks are judged by which cells were cleared; the other task types are
                // judged by which idiom was found.
                if (m_task.m_taskType == Task.TASK_TYPE.PATCH)
                {                    
                    bTaskFinish = m_task.checkTask(selectBoxList);
                }
                else
                {                    
                    bTaskFinish = m_task.checkTask(m_currChengyuList, cyName);
                }

                if (bTaskFinish)
                {
                    Global.g_playSound("ok");
                    yield return new WaitForSeconds(1.0f);
                    // A finished task sweeps the remaining idioms automatically and then shows the
                    // finish dialog.
                    StartCoroutine(collectRemainCy());
                }
            }
            else
            {
                // 还原
                for (int i = 0; i < selectBoxList.Count; i++)
                {
                    selectBoxList[i].GetComponent<Box>().unselectAction();
                }
            }
        }
    }

    /// <summary>
    /// Sets the task icon, the counter and the detail text from the task type. Related and count
    /// tasks show how many are still needed; a patch task shows its total patch count, with a
    /// collected count in the detail. A treasure task keeps the counter at 0 and the plain detail
    /// text.
    /// </summary>
    private void createTaskPanel()
    {
        string taskImg = "";
        int num = 0;
        if (m_task.m_taskType == Task.TASK_TYPE.RELATED)
        {
            taskImg = "task_type_relate";
            num = m_task.m_relatedCYList.Count - m_task.m_finishCYList.Count;
        }
        else if (m_task.m_taskType == Task.TASK_TYPE.CY_NUM)
        {
            taskImg = "task_type_num";
            num = m_task.m_cyNum - m_task.m_finishCYList.Count;
        }
        else if (m_task.m_taskType == Task.TASK_TYPE.PATCH)
        {
            taskImg = "task_type_patch";
            num = m_task.m_patchItemList.Count;
        }
        else if (m_task.m_taskType == Task.TASK_TYPE.TREASURE)
        {
            taskImg = "task_type_treasure";
        }

        GameObject.Find("Canvas/Image/top_panel/task_btn/requestImg").GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/xxl/" + taskImg);
        GameObject.Find("Canvas/Image/top_panel/task_btn/num").GetComponent<Text>().text = num.ToString();

        Text taskText = GameObject.Find("Canvas/Image/top_panel/task_btn/task_detail/Text").GetComponent<Text>();
        string detail = string.Format("{0}\r\n当前已经收集{1}个", m_task.m_taskDesc, m_task.m_finishCYList.Count);

        if (m_task.m_taskType == Task.TASK_TYPE.PATCH)
        {
            int cnt = 0;
            for (int i = 0; i < m_task.m_patchItemList.Count; i++)
            {
                if (m_task.m_patchItemList[i].bFinish)
                {
                    cnt++;
                }
            }
            detail = string.Format("{0},一共{1}个。\r\n当前已经收集{2}个", m_task.m_taskDesc, num, cnt);
        }
        taskText.text = detail;
    }

    /// <summary>
    /// Refreshes the counter and detail after a match. It is invoked 2.3 seconds after bombChengYu,
    /// so the task has already been checked. There is no treasure branch, so that panel keeps what
    /// createTaskPanel wrote.
    /// </summary>
    private void updateTaskPanel()
    {
        Text numText = GameObject.Find("Canvas/Image/top_panel/task_btn/num").GetComponent<Text>();

        Text taskText = GameObject.Find("Canvas/Image/top_panel/task_btn/task_detail/Text").GetComponent<Text>();
        
        if (m_task.m_taskType == Task.TASK_TYPE.RELATED)
        {            
            int num = m_task.m_relatedCYList.Count - m_task.m_finishCYList.Count;
            numText.text = num.ToString();

            string detail = string.Format("{0}\r\n当前已经收集{1}个", m_task.m_taskDesc, m_task.m_finishCYList.Count);
            taskText.text = detail;
        }
        else if (m_task.m_taskType == Task.TASK_TYPE.CY_NUM)
        {            
            int num = m_task.m_cyNum - m_task.m_finishCYList.Count;
            numText.text = num.ToString();

            string detail = string.Format("{0}\r\n当前已经收集{1}个", m_task.m_taskDesc, m_task.m_finishCYList.Count);
            taskText.text = detail;
        }
        else if (m_task.m_taskType == Task.TASK_TYPE.PATCH)
        {
            int num = 0;
            for (int i = 0; i < m_task.m_patchItemList.Count; i++)
            {
                if (m_task.m_patchItemList[i].bFinish)
                {
                    num++;
                }
            }
            // Counts down: with 5 patches and 2 finished, the counter shows 3.
            numText.text = (m_task.m_patchItemList.Count - num).ToString();

            string detail = string.Format("{0},一共{1}个。\r\n当前已经收集{2}个",
                m_task.m_taskDesc, m_task.m_patchItemList.Count, num);
            taskText.text = detail;
        }
    }
    
    /// <summary>
    /// Ends the level by exploding every idiom not yet found. A spinning effect loops with no end,
    /// and each unfinished idiom's four tiles explode after 0.1 seconds. Each is then shown on the
    /// paper strip, with half a second between idioms. Three seconds after the last one,
    /// showFinishDlg runs.
    /// </summary>
    public IEnumerator collectRemainCy()
    {
        GameObject ef = GameObject.Find("Canvas/Image/top_panel/hulu/ef_rotate");
        ef.SetActive(true);
        ef.transform.DOLocalRotate(new Vector3(0, 0, 90), 1.0f).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);

        for (int i = 0; i < m_currChengyuList.Count; i++)
        {
            if (!m_currChengyuList[i].bFinished)
            {
                ChengYu tmp = m_currChengyuList[i];
                // 把这个成语给爆了。
                List<GameObject> boxList = findBoxesByCy(tmp);
                for (int j = 0; j < boxList.Count; j++)
                {
                    boxList[j].GetComponentInChildren<Box>().bombOnlyForDelay(0.1f);
                }

                yield return new WaitForSeconds(0.5f);
                shakeHulu(false);
                StartCoroutine(updatePaper(tmp.Name));
            }
        }
        yield return new WaitForSeconds(3.0f);
        StartCoroutine(showFinishDlg());
    }

    /// <summary>
    /// Opens a treasure at most once. It must have a non-empty prize code and not be finished. The
    /// finished state is set before the effect, so a second hit from a row or column scan or a
    /// neighbour blast adds no duplicate prize.
    /// </summary>
    private void treasureBomb(Box box)
    {
        if (box.m_state != Box.BoxState.State_FINISH)
        {
            if (box.m_prizeCode != "")
            {
                box.m_state = Box.BoxState.State_FINISH;
                box.bombAndEffectForDelay(0.0f);
                m_prizeGotList.Add(box.m_prizeCode);
            }
        }
    }

    public void crossBomb(Box bomb)
    {
        StartCoroutine(crossBombing(bomb));
    }

    /// <summary>
    /// Finds, for each position in the idiom, an unfinished idiom tile whose character matches.
    /// Tiles are scanned in m_boxList order, inactive ones included. Each tile goes to the earliest
    /// empty slot it matches, and the continue keeps one tile from filling two slots. For a name
    /// whose first and third characters are equal, the first such tile fills slot one and the next
    /// fills slot three. Four entries are always returned, null where nothing matched.
    /// </summary>
    private List<GameObject> findBoxesByCy(ChengYu cy)
    {
        GameObject first = null;
        GameObject second = null;
        GameObject third = null;
        GameObject fourth = null;
        for (int i = 0; i < m_boxList.Count; i++)
        {
            Box b = m_boxList[i].GetComponentInChildren<Box>(true);
            if (b.bIsCyBox())
            {
                if (b.m_state != Box.BoxState.State_FINISH)
                {
                    if (first == null)
                    {
                        if (b.m_txt[0] == cy.Name[0])
                        {
                            first = m_boxList[i];
                            continue;
                        }
                    }
                    if (second == null)
                    {
                        if (b.m_txt[0] == cy.Name[1])
                        {
                            second = m_boxList[i];
                            continue;
                        }
                    }
                    if (third == null)
                    {
                        if (b.m_txt[0] == cy.Name[2])
                        {
                            third = m_boxList[i];
                            continue;
                        }
                    }
                    if (fourth == null)
                    {
                        if (b.m_txt[0] == cy.Name[3])
                        {
                            fourth = m_boxList[i];
                            continue;
                        }
                    }
                }
            }

            // Stops the scan as soon as all four slots are filled.
            if (first != null && second != null && third != null && fourth != null)
            {
                break;
            }
        }
        List<GameObject> res = new List<GameObject>();
        res.Add(first);
        res.Add(second);
        res.Add(third);
        res.Add(fourth);
        return res;
    }

    /// <summary>
    /// Reacts to an exploded tile on its four orthogonal neighbours: monsters become normal, cross
    /// bombs go off and treasures open. Normal and finished tiles are left alone.
    /// </summary>
    public void bombAroundBlocks(GameObject cyBlock)
    {
        List<Vector2> baseList = new List<Vector2>();
        baseList.Add(cyBlock.GetComponent<Box>().m_posIndex);
        List<Vector2> resList = getOccupiedNeighbours(baseList);
        for (int i = 0; i < resList.Count; i++)
        {
            GameObject go = m_gridMapping[(int)resList[i].y, (int)resList[i].x];

            if (go != null)
            {
                Box box = go.transform.Find("box").GetComponent<Box>();

                if (box.m_type == Box.BoxType.TYPE_MONSTER)
                {
                    box.monsterToNormalAction();
                }
                else if (box.m_type == Box.BoxType.TYPE_BOMB_CROSS)
                {
                    crossBomb(box);
                }
                else if (box.m_type == Box.BoxType.TYPE_TREASURE)
                {
                    treasureBomb(box);
                }
            }
        }
    }

    /// <summary>
    /// Marks each tile finished and staggers the explosions 0.3 seconds apart (0, 0.3, 0.6, 0.9).
    /// The gourd shake and NPC line follow at 2 seconds, and updatePaper waits its own 2 seconds,
    /// so they appear together after the explosions. The task panel refresh comes last at 2.3
    /// seconds.
    /// </summary>
    private void bombChengYu(List<GameObject> selectdBoxList)
    {
        string cyTxt = "";
        for (int i = 0; i < selectdBoxList.Count; i++)
        {
            selectdBoxList[i].GetComponent<Box>().m_state = Box.BoxState.State_FINISH;
            selectdBoxList[i].GetComponent<Box>().bombAndEffectForDelay(i * 0.3f);
            cyTxt += selectdBoxList[i].GetComponent<Box>().m_txt;
        }
        // The parameterless wrapper lets Invoke call shakeHulu by name with the NPC line enabled.
        Invoke("shakeHuLuAndTalk", 2.0f);
        StartCoroutine(updatePaper(cyTxt));
        Invoke("updateTaskPanel", 2.3f);
    }

    private void updateTipBtn()
    {
        GameObject.Find("Canvas/Image/tool_panel/fuBtn/Text").GetComponent<Text>().text = UserData.g_fuNum.ToString();
    }

    private void updateTeaBtn()
    {
        GameObject.Find("Canvas/Image/tool_panel/teaBtn/Text").GetComponent<Text>().text = UserData.g_teaNum.ToString();
    }

    /// <summary>
    /// After two seconds, shows the given text on the paper strip. The countdown is reset so OnTime
    /// hides it five ticks later. The object is toggled off and on and the opening animation
    /// replayed from frame 0, and the text is set 0.2 seconds later.
    /// </summary>
    IEnumerator updatePaper(string cyTxt)
    {
        yield return new WaitForSeconds(2.0f);
        GameObject paperObj = GameObject.Find("Canvas/Image/top_panel/paper");
        m_paperDisplaySecond = 5;
        paperObj.SetActive(false);
        paperObj.SetActive(true);

        GameObject txtObj = GameObject.Find("Canvas/Image/top_panel/paper/Text");
        txtObj.GetComponent<Text>().text = "";

        paperObj.GetComponent<Animator>().Play("paper_open", 0, 0);

        yield return new WaitForSeconds(0.2f);

        txtObj.GetComponent<Text>().text = cyTxt;
    }

    void shakeHuLuAndTalk()
    {
        shakeHulu();
    }

    /// <summary>
    /// DOKill(true) completes any running shake first, so quick repeated matches do not stack scale
    /// changes. collectRemainCy passes false so the automatic sweep runs without NPC lines.
    /// </summary>
    void shakeHulu(bool bNpcTalk = true)
    {
        GameObject o = GameObject.Find("Canvas/Image/top_panel/hulu/huluImg");
        o.transform.DOKill(true);
        o.transform.DOShakeScale(1.5f, 0.5f);
        Global.g_playSound("get");

        if (bNpcTalk)
        {
            string[] talks = new string[] { "干得好，漂亮。", "哇，又一个。你真是厉害。", "孺子可教也。", "看来我等会得送你点什么礼物。", "成语和美酒都不可或缺，:)" };

            m_npc.transform.GetComponent<npc>().talk(talks[UnityEngine.Random.Range(0, talks.Length)]);
        }
        
    }

    /// <summary>
    /// After a shake, an effect and 0.2 seconds, the bomb acts on every tile in its row and then
    /// its column. Monsters become normal, other cross bombs go off, and treasures open. Skipping b
    /// == bomb keeps the bomb from setting itself off again when a scan reaches its own cell.
    /// </summary>
    private IEnumerator crossBombing(Box bomb)
    {
        GameObject bombObj = bomb.gameObject;

        bombObj.transform.DOShakeScale(1.0f, 0.5f);
        Effect.createCrossBomb_Ef(bomb.transform.parent.position);

        yield return new WaitForSeconds(0.2f);

        // 横向行
        int row = (int)bomb.m_posIndex.y;
        int column = (int)bomb.m_posIndex.x;
        for (int i = 0; i < GRID_W; i++)
        {
            if (m_gridMapping[row, i] != null)
            {
                Box b = m_gridMapping[row, i].transform.Find("box").GetComponent<Box>();
                if (b.m_type == Box.BoxType.TYPE_MONSTER)
                {
                    b.monsterToNormalAction();
                }
                else if (b != bomb)
                {
                    if (b.m_type == Box.BoxType.TYPE_BOMB_CROSS)
                    {
                        crossBomb(b);
                    }
                    else if (b.m_type == Box.BoxType.TYPE_TREASURE)
                    {
                        treasureBomb(b);
                    }
                }
            }
        }
        // 纵向行
        for (int i = 0; i < GRID_H; i++)
        {
            if (m_gridMapping[i, column] != null)
            {
                Box b = m_gridMapping[i, column].transform.Find("box").GetComponent<Box>();
                if (b.m_type == Box.BoxType.TYPE_MONSTER)
                {
                    b.monsterToNormalAction();
                }
                else if (b != bomb)
                {
                    if (b.m_type == Box.BoxType.TYPE_BOMB_CROSS)
                    {
                        crossBomb(b);
                    }
                    else if (b.m_type == Box.BoxType.TYPE_TREASURE)
                    {
                        treasureBomb(b);
                    }
                }
            }
        }
        // The bomb is hidden and its cell cleared at once, in the same step as the scans. A
        // chained bomb therefore finds this cell empty after its 0.2 second wait and does not set
        // this one off again.
        bombObj.transform.parent.gameObject.SetActive(false);
        m_gridMapping[row, column] = null;

        yield return new WaitForSeconds(1.0f);
    }

    /// <summary>
    /// For each base cell, returns occupied neighbours in the order below, above, left, right,
    /// keeping only those inside 0..7 on both axes. A cell shared by several base cells is returned
    /// once per base cell.
    /// </summary>
    private List<Vector2> getOccupiedNeighbours(List<Vector2> baseBlocks)
    {
        List<Vector2> ret = new List<Vector2>();
        for (int i = 0; i < baseBlocks.Count; i++)
        {
            Vector2 neighbour = new Vector2(baseBlocks[i].x, baseBlocks[i].y + 1);
            if (neighbour.x >= 0 && neighbour.y >= 0 && neighbour.x <= 7 && neighbour.y <= 7)
            {
                if (m_gridMapping[(int)neighbour.y, (int)neighbour.x] != null)
                {
                    ret.Add(neighbour);
                }
            }

            neighbour = new Vector2(baseBlocks[i].x, baseBlocks[i].y - 1);
            if (neighbour.x >= 0 && neighbour.y >= 0 && neighbour.x <= 7 && neighbour.y <= 7)
            {
                if (m_gridMapping[(int)neighbour.y, (int)neighbour.x] != null)
                {
                    ret.Add(neighbour);
                }
            }

            neighbour = new Vector2(baseBlocks[i].x - 1, baseBlocks[i].y);
            if (neighbour.x >= 0 && neighbour.y >= 0 && neighbour.x <= 7 && neighbour.y <= 7)
            {
                if (m_gridMapping[(int)neighbour.y, (int)neighbour.x] != null)
                {
                    ret.Add(neighbour);
                }
            }

            neighbour = new Vector2(baseBlocks[i].x + 1, baseBlocks[i].y);
            if (neighbour.x >= 0 && neighbour.y >= 0 && neighbour.x <= 7 && neighbour.y <= 7)
            {
                if (m_gridMapping[(int)neighbour.y, (int)neighbour.x] != null)
                {
                    ret.Add(neighbour);
                }
            }
        }
        return ret;
    }

    public void playBombEf(Box box)
    {
        StartCoroutine(playBombEfInternal(box));
    }

    /// <summary>
    /// Spawns the explosion effect on the grid object at the tile's position, moved 1000 units
    /// along z. Half a second later it affects the neighbours, and 2.8 seconds after that it
    /// returns the effect to the pool reset in Start.
    /// </summary>
    private IEnumerator playBombEfInternal(Box box)
    {
        Vector3 efPos = box.transform.parent.localPosition - new Vector3(0, 0, 1000);
        GameObject obj = Effect.createBoxBomb_Ef(box.transform.parent.parent, efPos);
        yield return new WaitForSeconds(0.5f);
        bombAroundBlocks(box.gameObject);

        yield return new WaitForSeconds(2.8f);
        ObjectPool.GetInstance().RecycleObj(obj);
    }

    public void OnTipClick()
    {
        Global.g_showAdmobPopAD();
    }

    /// <summary>
    /// Restarts the current level without the story dialog. The clock is cancelled before initPass,
    /// so no tick runs on half-reset data and internalNextPass does not start a second repeating
    /// timer.
    /// </summary>
    public void OnRenewClick()
    {
        CancelInvoke("OnTime");
        initPass();
        createTaskPanel();
        internalNextPass();
    }

    public void OnShareClick()
    {
    }

    public void OnMarketClick()
    {
        Global.g_marketClick();
    }

    public void OnReturnClick()
    {
        SceneManager.LoadScene("SelectLevel");
    }

    /// <summary>
    /// Hint tool: needs at least one charge. It highlights the four tiles of the first unfinished
    /// idiom in list order. It takes a charge and saves the new count to PlayerPrefs only when an
    /// unfinished idiom exists.
    /// </summary>
    public void OnToolFindClick()
    {
        if( UserData.g_fuNum <= 0 )
        {
            Global.g_playSound("alert");
            return;
        }

        for (int i = 0; i < m_currChengyuList.Count; i++)
        {
            if (!m_currChengyuList[i].bFinished)
            {
                ChengYu tmp = m_currChengyuList[i];
                // 提示这个成语
                List<GameObject> boxList = findBoxesByCy(tmp);
                for (int j = 0; j < boxList.Count; j++)
                {
                    boxList[j].GetComponentInChildren<Box>().tipAction();
                }

                Global.g_playSound("tip");
                UserData.g_fuNum--;
                PlayerPrefs.SetInt("fu_num", UserData.g_fuNum);
                updateTipBtn();
                break;
            }
        }
    }

    private void showToast(string str)
    {
        Vector3 initPos = new Vector3(0.0f, 2.4f, 0);
        // This Instantiate overload takes a world-space position, so the toast starts at (0, 2.4)
        // in world space under the toast panel and then rises 150 local units over 3 seconds.
        GameObject toast = Instantiate(Resources.Load("prefabs/toast"), initPos, Quaternion.Euler(0, 0, 0), GameObject.Find("Canvas/toastPanel").transform) as GameObject;
        toast.GetComponent<ToastHandler>().m_str = str;
        toast.transform.DOLocalMoveY(toast.transform.localPosition.y + 150, 3.0f);
    }

    /// <summary>
    /// Tea tool: adds half the total time, rounded down, without going over the total. With 100
    /// total and 70 left: 70 + 50 = 120, capped to 100. It uses one tea, saves the count to
    /// PlayerPrefs, and shows a toast.
    /// </summary>
    public void OnToolTeaClick()
    {
       if( UserData.g_teaNum <= 0 )
        {
            Global.g_playSound("alert");
            return;
        }

       m_remainTime += m_allTime / 2;
        if (m_remainTime > m_allTime)
        {
            m_remainTime = m_allTime;
        }
     
        Global.g_playSound("tea");

        UserData.g_teaNum--;
        PlayerPrefs.SetInt("tea_num", UserData.g_teaNum);
        updateTeaBtn();
        
        // 弹出toast提示
        showToast("你喝了一壶茶，顿时感觉精力充沛起来。");
    }

    /// <summary>
    /// Monster tiles turned normal by the Ling tool, kept so disableToolLing can turn them back.
    /// </summary>
    List<GameObject> m_tmpMonsterBoxList = new List<GameObject>();
    /// <summary>
    /// Turns the Ling tool's tiles back into monsters, skipping any finished in the meantime, and
    /// empties the list.
    /// </summary>
    private void disableToolLing()
    {
        for (int i = 0; i < m_tmpMonsterBoxList.Count; i++)
        {
            Box box = m_tmpMonsterBoxList[i].transform.Find("box").GetComponent<Box>();
            if (box.m_state != Box.BoxState.State_FINISH)
            {
                box.changeToMonster();
            }
        }
        m_tmpMonsterBoxList.Clear();
    }
    /// <summary>
    /// Turns every unfinished monster idiom tile normal and, if there were any, schedules them to
    /// turn back two seconds later.
    /// </summary>
    public void OnToolLingClick()
    {
        m_tmpMonsterBoxList.Clear();
        for (int i = 0; i < m_boxList.Count; i++)
        {
            GameObject box = m_boxList[i];
            Box b = box.transform.Find("box").GetComponent<Box>();
            if (b.m_type == Box.BoxType.TYPE_MONSTER && 
                b.m_state != Box.BoxState.State_FINISH)
            {
                m_tmpMonsterBoxList.Add(box);
                b.changeToNormal();
            }
        }
        if (m_tmpMonsterBoxList.Count > 0)
        {
            Invoke("disableToolLing", 2.0f);
        }
    }

    public void showTaskDetailPanel()
    {
        GameObject obj = GameObject.Find("Canvas/Image/top_panel/task_btn/task_detail");
        obj.SetActive(!obj.activeSelf);
    }

    public void hideTaskDetailPanel()
    {
        GameObject obj = GameObject.Find("Canvas/Image/top_panel/task_btn/task_detail");
        obj.SetActive(false);
    }

    /// <summary>
    /// Lists only the idioms found so far. For related tasks, only those in the task's related list
    /// are highlighted; for count and patch tasks every found idiom is highlighted; treasure tasks
    /// give an empty list. It reuses the dialog under Canvas by name, or creates and names it so
    /// the next Find succeeds, and pauses the game clock.
    /// </summary>
    public void showHuLuContent()
    {
        List<ReuseScroller.DicViewItemData> detailList = new List<ReuseScroller.DicViewItemData>();

        if (m_task.m_taskType == Task.TASK_TYPE.RELATED)
        {
            for (int i = 0; i < m_currChengyuList.Count; i++)
            {
                if (m_currChengyuList[i].bFinished)
                {
                    ReuseScroller.DicViewItemData d = new ReuseScroller.DicViewItemData();
                    d.name = m_currChengyuList[i].Name;

                    if (m_task.m_relatedCYList.Exists(p => p == m_currChengyuList[i].Name))
                    {
                        d.bHighlight = true;
                    }
                    else
                    {
                        d.bHighlight = false;
                    }
                    d.bItemLoveFlag = true;
                    d.bLove = UserDBHandler.bExistInMyCyBook(d.name);
                    detailList.Add(d);
                }
            }
        }
        else if (m_task.m_taskType == Task.TASK_TYPE.CY_NUM || m_task.m_taskType == Task.TASK_TYPE.PATCH)
        {
            for (int i = 0; i < m_currChengyuList.Count; i++)
            {
                if (m_currChengyuList[i].bFinished)
                {
                    ReuseScroller.DicViewItemData d = new ReuseScroller.DicViewItemData();
                    d.name = m_currChengyuList[i].Name;
                    d.bHighlight = true;
                    d.bItemLoveFlag = true;
                    d.bLove = UserDBHandler.bExistInMyCyBook(d.name);
                    detailList.Add(d);
                }
            }
        }
       
        GameObject obj = GameObject.Find("Canvas/RelatedCYList_DLG");
        if (obj == null)
        {
            obj = Instantiate(Resources.Load("prefabs/RelatedCYList_DLG")) as GameObject;
            obj.name = "RelatedCYList_DLG";
            obj.transform.parent = GameObject.Find("Canvas").transform;
            obj.transform.localScale = Vector3.one;
        }
        RelatedCYListDLG dlg = obj.GetComponent<RelatedCYListDLG>();

        obj.transform.localPosition = Vector3.zero;

        dlg.displayCyList(detailList);

        Global.g_myTimePause();
    }

    /// <summary>
    /// Same dialog as showHuLuContent but lists every idiom, found or not, and does not pause the
    /// clock. In related tasks, found idioms leave bHighlight at its default.
    /// </summary>
    public void showAllHuLuContent()
    {
        List<ReuseScroller.DicViewItemData> detailList = new List<ReuseScroller.DicViewItemData>();

        if (m_task.m_taskType == Task.TASK_TYPE.RELATED)
        {
            for (int i = 0; i < m_currChengyuList.Count; i++)
            {
                if (m_currChengyuList[i].bFinished)
                {
                    ReuseScroller.DicViewItemData d = new ReuseScroller.DicViewItemData();
                    d.name = m_currChengyuList[i].Name;
                    d.bItemLoveFlag = true;
                    d.bLove = UserDBHandler.bExistInMyCyBook(d.name);
                    detailList.Add(d);
                }
                else
                {
                    ReuseScroller.DicViewItemData d = new ReuseScroller.DicViewItemData();
                    d.name = m_currChengyuList[i].Name;
                    d.bHighlight = false;
                    d.bItemLoveFlag = true;
                    d.bLove = UserDBHandler.bExistInMyCyBook(d.name);
                    detailList.Add(d);
                }
            }
        }
        else if (m_task.m_taskType == Task.TASK_TYPE.CY_NUM || m_task.m_taskType == Task.TASK_TYPE.PATCH)
        {
            for (int i = 0; i < m_currChengyuList.Count; i++)
            {
                if (m_currChengyuList[i].bFinished)
                {
                    ReuseScroller.DicViewItemData d = new ReuseScroller.DicViewItemData();
                    d.name = m_currChengyuList[i].Name;
                    d.bHighlight = true;
                    d.bItemLoveFlag = true;
                    d.bLove = UserDBHandler.bExistInMyCyBook(d.name);
                    detailList.Add(d);
                }
                else
                {
                    ReuseScroller.DicViewItemData d = new ReuseScroller.DicViewItemData();
                    d.name = m_currChengyuList[i].Name;
                    d.bHighlight = false;
                    d.bItemLoveFlag = true;
                    d.bLove = UserDBHandler.bExistInMyCyBook(d.name);
                    detailList.Add(d);
                }
            }
        }

        GameObject obj = GameObject.Find("Canvas/RelatedCYList_DLG");
        if (obj == null)
        {
            obj = Instantiate(Resources.Load("prefabs/RelatedCYList_DLG")) as GameObject;
            obj.name = "RelatedCYList_DLG";
            obj.transform.parent = GameObject.Find("Canvas").transform;
            obj.transform.localScale = Vector3.one;
        }
        RelatedCYListDLG dlg = obj.GetComponent<RelatedCYListDLG>();

        obj.transform.localPosition = Vector3.zero;

        dlg.displayCyList(detailList);
    }

    /// <summary>
    /// First idiom tile in m_boxList order that is not finished, or null when every tile is
    /// finished.
    /// </summary>
    private GameObject getFirstUnFinishBox()
    {
        GameObject ret = null;
        for (int i = 0; i < m_boxList.Count; i++)
        {
            Box b = m_boxList[i].GetComponentInChildren<Box>();
            if (b.bIsCyBox() && b.m_state != Box.BoxState.State_FINISH)
            {
                ret = m_boxList[i];
                return ret;
            }
        }
        return ret;
    }
}
