/*
 * Runs a sentence-rebuilding puzzle: a level's sentence is cut at random into chunks of one to
 * four characters, each chunk becomes a draggable box, and the player drops boxes onto a grid
 * holding one cell per character. Start loads the level data, optionally shows a story dialog,
 * then storyDlgFinishHandler starts a once-per-second countdown and builds question 0. Question 1
 * is built when nextQuestion is called. newQuestion must run spliteStr first, because cells,
 * boxes, tips and the finish check all read m_sentence, m_spliteList and m_spliteSectionLenList.
 * checkFinish compares the filled cells with m_sentence, awards any treasure box and ends in a
 * finish dialog, or the fail dialog if the clock reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// Only two questions exist, chosen by m_questionIndex from sentence1/writer1 and
/// sentence2/writer2.
/// </summary>
public class GM_PP : MonoBehaviour
{

  /// <summary>
  /// How many chunks getTipStr reveals beyond the first; reset to 0 for each question.
  /// </summary>
  int m_currTipNum;
  /// <summary>
  /// Seconds left; OnTime lowers it, OnTeaClick raises it, and showFinishDlg passes it to the
  /// finish dialog.
  /// </summary>
  int m_remainTime;
  public int m_allTime;
  /// <summary>
  /// Set from outside this class while a box is being dragged; findWhichCellMeet returns null while
  /// it is null.
  /// </summary>
  public DragBox m_currDragBox = null;
  public List<GameObject> m_currDragSelCellList = null;
  string m_sentence = "";
  /// <summary>
  /// Full-width and ASCII punctuation. Each is both a split point for chunks and a cell that comes
  /// pre-filled.
  /// </summary>
  char[] m_biaoDianSymbol = new char[] {'《','》','!','！','?','?','？',':','：','、','。','，','；',',','.',';'};
  /// <summary>
  /// Non-punctuation chunks in sentence order, one per option box.
  /// </summary>
  List<string> m_spliteList = new List<string>();
  public List<GameObject> m_optBoxList = new List<GameObject>();
  public List<GameObject> m_cellList = new List<GameObject>();
  public MapData_PP m_rawMapData;
  /// <summary>
  /// Box width in screen pixels, used only to shift the drop probe in findWhichCellMeet.
  /// </summary>
  int BOXW = 80;
  int BOXH = 80;
  /// <summary>
  /// Lengths of every chunk, punctuation included, in sentence order; summed they equal
  /// m_sentence.Length.
  /// </summary>
  List<int> m_spliteSectionLenList = new List<int>();
   
  /// <summary>
  /// Row length shared by createGridCells and the wrap step in spliteStr, so a box never spans two
  /// grid rows; changing it in only one place breaks that alignment.
  /// </summary>
  public int OneLine_NUM = 8;

	// Use this for initialization
	void Start ()
  {
    m_questionIndex = 0;
    getData();
    Global.g_playBGMusic("bgm_pp");
    if(Global.g_bEnableDialog)
    {
      // The dialog calls storyDlgFinishHandler when it closes, so the clock and puzzle wait for
      // it.
      showNpcDialog();
    }
    else
    {
      storyDlgFinishHandler();
    }
	}

  void Update()
  {
    // Escape leaves the puzzle for level selection without saving anything here.
    if (Input.GetKeyDown(KeyCode.Escape))
      OnReturnClick();
  }

 
  /// <summary>
  /// Drops prizes the user database already marks as finished. Later prizes shift down, so with
  /// prizes [A, B] and A finished, question 0 gets B and question 1 gets none.
  /// </summary>
  void checkPrizeData()
  {
    List<string> prizeList = new List<string>();
    for (int i = 0; i < m_rawMapData.prizeList.Count; i++)
    {
      if (!UserDBHandler.bFinishInPrizeTB(m_rawMapData.prizeList[i]))
      {
        prizeList.Add(m_rawMapData.prizeList[i]);
      }
    }
    m_rawMapData.prizeList = prizeList;
  }

  void getData()
  {
    m_rawMapData = MapData_PP.readData(Global.g_loadingLevelInfo.m_dataFileName);
    checkPrizeData();
  }

  void showNpcDialog()
  {
    GameObject go = Instantiate(Resources.Load("prefabs/StoryDLG") as GameObject);
    go.transform.parent = GameObject.Find("Canvas").transform;
    go.transform.localScale = Vector3.one;
    go.transform.localPosition = new Vector3(0, 0, 0);
    go.GetComponent<StoryDLG>().show(m_rawMapData.dlgData, storyDlgFinishHandler);
  }

  void beginAnimation()
  {
    // Each panel is pushed 500 units off position and then tweened back by the same relative
    // amount over 0.5 s, so the cells drop in from above and the boxes slide in from the left.
    GameObject.Find("Canvas/GridPanel/cellPanel").transform.localPosition += new Vector3(0, 500, 0);
    GameObject.Find("Canvas/GridPanel/cellPanel").transform.DOBlendableLocalMoveBy(new Vector3(0, -500, 0), 0.5f);
    GameObject.Find("Canvas/GridPanel/fillPanel").transform.localPosition += new Vector3(-500, 0, 0);
    GameObject.Find("Canvas/GridPanel/fillPanel").transform.DOBlendableLocalMoveBy(new Vector3(500, 0, 0), 0.5f);
  }

  /// <summary>
  /// The order matters. spliteStr sets m_sentence and m_spliteList, which cells, boxes, treasure
  /// and placement all read. Treasure must be set before the boxes are shuffled into place.
  /// </summary>
  void newQuestion(int index)
  {
    m_currTipNum = 0;
    if (index == 0)
      spliteStr(m_rawMapData.sentence1);
    else
      spliteStr(m_rawMapData.sentence2);
    // finishEffect hides this panel, so it is shown again for the next question.
    GameObject.Find("Canvas/GridPanel/fillPanel").SetActive(true);
    createGridCells();
    createWriter(index);
    createOptionBoxes();
    initTreasureSystem();
    randomPutOptBoxes();

    beginAnimation();
  }

  void storyDlgFinishHandler()
  {
    Global.g_playSound("pd_start");

    // The time limit in seconds is twice the player's g_mp value.
    m_allTime = UserData.g_mp * 2;
    m_remainTime = m_allTime;
    showCloudDLG();
    newQuestion(m_questionIndex);
    updateTipBtn();
    updateTeaBtn();
    // The first tick fires immediately, so one second is taken off at once.
    InvokeRepeating("OnTime", 0, 1);
  }

  public GameObject getNextCell(GameObject cell)
  {
    for (int i = 0; i < m_cellList.Count; i++)
    {
      if (cell == m_cellList[i])
      {
        // Returns the cell after the matched one in grid order.
        return m_cellList[i + 1];
      }
    }
    return null;
  }

  bool bIsBiaoDianSymbol(char c)
  {
    List<char> tmp = new List<char>();
    tmp.AddRange(m_biaoDianSymbol);
    return tmp.Contains(c);
  }

  /// <summary>
  /// Creates one cell per character of m_sentence, including punctuation, in rows of 8 spaced 80
  /// units. Character 9 lands at column 1, row 1.
  /// </summary>
  void createGridCells()
  {
    Transform panel = GameObject.Find("Canvas/GridPanel/cellPanel/Panel").transform;
    Global.DestroyChildren(panel);
    m_cellList.Clear();
    Vector3 Origin = new Vector3(-276, 450, 0);
    GameObject prefab = GameObject.Find("Canvas/GridPanel/cellPanel/cell");

    int offsetX = 80;
    int offsetY = 80;
    int lineNum = OneLine_NUM;
    for (int i = 0; i < m_sentence.Length; i++)
    {

      GameObject ins = GameObject.Instantiate(prefab, prefab.transform.position, Quaternion.Euler(0, 0, 0), panel);
      ins.name = "cell" + i;

      // With 8 per row, character i sits at column i % 8 and row i / 8, for example i = 9 at
      // (-196, 370).
      ins.transform.localPosition = Origin + new Vector3((i % lineNum) * offsetX, 0 - (i / lineNum) * offsetY, 0);

      // Passes the index so each cell can match its position in m_sentence.
      ins.transform.GetComponent<PP_Cell>().init(bIsBiaoDianSymbol(m_sentence[i]), m_sentence[i].ToString(), i);

      m_cellList.Add(ins);
    }
  }

  void createWriter(int index)
  {
    string writer = "";
    if (index == 0)
      writer = m_rawMapData.writer1;
    else if (index == 1)
      writer = m_rawMapData.writer2;
    GameObject.Find("Canvas/GridPanel/miscPanel/Writer").GetComponent<Text>().text = writer;

    // Uses the world position of the last cell, so createGridCells must run first; the label goes
    // one world unit below the last row.
    Vector3 WriterPos = new Vector3(0, m_cellList[m_cellList.Count - 1].transform.position.y - 1, 0);
    GameObject.Find("Canvas/GridPanel/miscPanel/Writer").transform.position = WriterPos;
  }

  /// <summary>
  /// Returns the grid cell under the dragged box's first character, or null if no cell is hit.
  /// </summary>
  public GameObject findWhichCellMeet()
  {
    if (m_currDragBox == null)
      return null;
    Vector3 mousePos = new Vector3(0, 0, 0);
    // The offset is (len − 1) × BOXW / 2, that is 0, 40, 80 or 120 pixels. It moves the probe from
    // the box centre to its leftmost character if the pointer is at the centre.
    if (m_currDragBox.m_type == DragBox.BoxType.TYPE_W1)
    {
      mousePos = Input.mousePosition;
    }
    else if (m_currDragBox.m_type == DragBox.BoxType.TYPE_W2)
    {
      mousePos = Input.mousePosition - new Vector3(BOXW / 2, 0, 0);
    }
    else if (m_currDragBox.m_type == DragBox.BoxType.TYPE_W3)
    {
      mousePos = Input.mousePosition - new Vector3(BOXW, 0, 0);
    }
    else if (m_currDragBox.m_type == DragBox.BoxType.TYPE_W4)
    {
      mousePos = Input.mousePosition - new Vector3(BOXW * 1.5f, 0, 0);
    }

    for (int i = 0; i < m_cellList.Count; i++)
    {
      GameObject cell = m_cellList[i];
      if (RectTransformUtility.RectangleContainsScreenPoint(cell.GetComponent<Image>().rectTransform, mousePos, Camera.main))
      {
        return cell;
      }

    }
    return null;
  }

  /// <summary>
  /// Creates one box per non-punctuation chunk, choosing the prefab by chunk length and filling one
  /// Text per character. randomPutOptBoxes sets the final positions afterwards.
  /// </summary>
  void createOptionBoxes()
  {
    Transform panel = GameObject.Find("Canvas/GridPanel/fillPanel/Panel").transform;
    Global.DestroyChildren(panel);
    m_optBoxList.Clear();
    int offsetItemX = 100;
    int offsetItemY = 100;
    int lineNum = 7;
    Vector3 panelPos = new Vector3(-310, -100, 0);
    int index = 0;
    for (int i = 0; i < m_spliteList.Count; i++)
    {
      if (m_spliteList[i].Length == 1)
      {
        GameObject prefab1 = GameObject.Find("Canvas/GridPanel/fillPanel/box1");
        GameObject ins1 = GameObject.Instantiate(prefab1, prefab1.transform.position, Quaternion.Euler(0, 0, 0), panel);
        index++;
        // Names run dragBox1, dragBox2, … in sentence order, before shuffling.
        ins1.name = "dragBox" + (m_optBoxList.Count + 1);
        (ins1.transform.Find("Text1")).GetComponent<Text>().text = "" + m_spliteList[i];
        m_optBoxList.Add(ins1);
      }
      else if (m_spliteList[i].Length == 2)
      {
        GameObject prefab2 = GameObject.Find("Canvas/GridPanel/fillPanel/box2");
        GameObject ins2 = GameObject.Instantiate(prefab2, prefab2.transform.position, Quaternion.Euler(0, 0, 0), panel);
        index+=2;
        ins2.name = "dragBox" + (m_optBoxList.Count + 1);
        (ins2.transform.Find("Text1")).GetComponent<Text>().text = "" + m_spliteList[i][0];
        (ins2.transform.Find("Text2")).GetComponent<Text>().text = "" + m_spliteList[i][1];
        m_optBoxList.Add(ins2);
      }
      else if (m_spliteList[i].Length == 3)
      {
        GameObject prefab3 = GameObject.Find("Canvas/GridPanel/fillPanel/box3");
        GameObject ins3 = GameObject.Instantiate(prefab3, prefab3.transform.position, Quaternion.Euler(0, 0, 0), panel);
        ins3.transform.localPosition = panelPos + new Vector3((index % lineNum + 1) * offsetItemX, 0 - (index / lineNum) * offsetItemY, 0);
        index += 3;
        ins3.name = "dragBox" + (m_optBoxList.Count + 1);
        (ins3.transform.Find("Text1")).GetComponent<Text>().text = "" + m_spliteList[i][0];
        (ins3.transform.Find("Text2")).GetComponent<Text>().text = "" + m_spliteList[i][1];
        (ins3.transform.Find("Text3")).GetComponent<Text>().text = "" + m_spliteList[i][2];
        m_optBoxList.Add(ins3);
      }
      else if (m_spliteList[i].Length == 4)
      {
        GameObject prefab4 = GameObject.Find("Canvas/GridPanel/fillPanel/box4");
        GameObject ins4 = GameObject.Instantiate(prefab4, prefab4.transform.position, Quaternion.Euler(0, 0, 0), panel);
        index += 4;
        ins4.name = "dragBox" + (m_optBoxList.Count + 1);
        (ins4.transform.Find("Text1")).GetComponent<Text>().text = "" + m_spliteList[i][0];
        (ins4.transform.Find("Text2")).GetComponent<Text>().text = "" + m_spliteList[i][1];
        (ins4.transform.Find("Text3")).GetComponent<Text>().text = "" + m_spliteList[i][2];
        (ins4.transform.Find("Text4")).GetComponent<Text>().text = "" + m_spliteList[i][3];
        m_optBoxList.Add(ins4);
      }
    }
  }

  /// <summary>
  /// Hides this question's prize, if one is left after checkPrizeData, in one randomly chosen box.
  /// Only one element of the shuffled index array is used, so it acts as a random pick.
  /// </summary>
  void initTreasureSystem()
  {
    int OptBoxNum = m_optBoxList.Count;
    int[] indexArr = new int[OptBoxNum];
    int boxIndex;
    for (boxIndex = 0; boxIndex < OptBoxNum; boxIndex++)
    {
      indexArr[boxIndex] = boxIndex;
    }
    Global.g_randomArr(ref indexArr, OptBoxNum);
    int questionIndex = m_questionIndex;
    // Skips the treasure when the filtered prize list has no entry for this question.
    if (questionIndex < m_rawMapData.prizeList.Count && questionIndex < m_optBoxList.Count)
    {
      m_optBoxList[indexArr[questionIndex]].GetComponent<DragBox>().setTreasure(m_rawMapData.prizeList[questionIndex]);
    }
  }

  /// <summary>
  /// Lays the boxes out in random order, in rows of eight 90-unit slots, each box taking as many
  /// slots as it has characters.
  /// </summary>
  void randomPutOptBoxes()
  {
    //padding
    int offsetItemX = 90;
    int offsetItemY = 90;
    int lineNum = 7;
    int OptBoxNum = m_optBoxList.Count;
    int[] randomIndex = new int[OptBoxNum];
    int i;

    for (i = 0; i < OptBoxNum; i++)
    {
      randomIndex[i] = i;
    }
    Global.g_randomArr(ref randomIndex, OptBoxNum);
    Vector3 Origin = new Vector3(-276, -50, 0);
    int slotIndex = 0;

    for (i = 0; i < m_optBoxList.Count; i++)
    {

      GameObject go = m_optBoxList[randomIndex[i]];
      // Box length is taken from the enum value plus one, so TYPE_W1 to TYPE_W4 must stay in that
      // order.
      int len =(int)( go.GetComponent<DragBox>().m_type) + 1;
      int xGridOff = 0;
      int yGridOff = 0;
      // Packs boxes into rows of 8 slots. A box that would wrap past the row end starts the next
      // row instead. With slotIndex 6 and len 3, (9 % 8 = 1) < 6, so the box moves to row+1,
      // column 0, and the index jumps to 8.
      int lineNumWithOffset = lineNum + 1;
      xGridOff = slotIndex % lineNumWithOffset;
      yGridOff = slotIndex / lineNumWithOffset;
      if ((slotIndex + len) % lineNumWithOffset < (slotIndex % lineNumWithOffset))
      {
        xGridOff = 0;
        yGridOff += 1;
        int offset = lineNumWithOffset - slotIndex % lineNumWithOffset;
        slotIndex += offset;
      }

      // Centres the box over its slots: a length-3 box starting in column 2 is at x = -276 + 90 ×
      // (2 + 1) = -6.
      go.transform.localPosition = Origin + new Vector3(offsetItemX * (xGridOff + 0.5f * (len - 1)), 0 - yGridOff * offsetItemY, 0);
      slotIndex = slotIndex + len;
    }
  }

  /// <summary>
  /// Removes spaces, cuts each punctuation-free segment into random lengths 1–4, puts back a
  /// length-1 chunk for each punctuation mark, then splits chunks at row boundaries.
  /// </summary>
  void spliteStr(string rawStr)
  {

    m_sentence = rawStr.Replace(" ", "");
    // Consecutive or trailing punctuation gives empty segments; they produce no chunks.
    string[] arrs = m_sentence.Split(m_biaoDianSymbol);
    int min = 1;
    int max = 4;
    //splite to section
    List<List<int>> spliteSections = new List<List<int>>();
    for (int i = 0; i < arrs.Length; i++)
    {
      int n = arrs[i].Length;
      int cur = 0;
      List<int> list = new List<int>();
      while (cur < n)
      {
        // A length that would overrun the segment is rejected and drawn again; it always ends,
        // because 1 always fits.
        int s = Random.Range(min, max + 1);
        if (cur + s <= n)
        {
          list.Add(s);
          cur += s;
        }
      }
      spliteSections.Add(list);
    }

    List<int> curSpliteList = new List<int>();
    for (int i = 0; i < spliteSections.Count; i++)
    {
      for (int j = 0; j < spliteSections[i].Count; j++)
      {
        curSpliteList.Add(spliteSections[i][j]);
      }
    }

    // Punctuation is handled left to right. The running sum sec locates the chunk boundary at
    // position i. For "ab,cd" split as [2,2], the comma at i = 2 meets sec = 2 before j = 1,
    // giving [2,1,2].
    for (int i = 0; i < m_sentence.Length; i++)
    {
      if (bIsBiaoDianSymbol(m_sentence[i]))
      {
        int sec = 0;
        bool bInsert = false;
        for (int j = 0; j < curSpliteList.Count; j++)
        {
          if (i == sec)
          {
            curSpliteList.Insert(j, 1);
            bInsert = true;
            break;
          }

          sec += curSpliteList[j];
        }
        // A mark after every chunk, such as a final full stop, is appended.
        if (!bInsert && i == sec)
        {
          curSpliteList.Add(1);
        }
      }
    }

    // Keeps chunks within OneLine_NUM-cell rows. With curLen 6 and a chunk of 4, newLen is 10, so
    // the chunk becomes 2 and a new 2 is inserted after it. The next pass handles that 2 with
    // curLen 0.
    int curLen = 0;
    for (int i = 0; i < curSpliteList.Count; i++)
    {
      int newLen = curLen + curSpliteList[i];
      if (newLen < OneLine_NUM)
      {
        curLen += (curSpliteList[i]);
        continue;
      }

      if (newLen == OneLine_NUM)
      {
        curLen = 0;
        continue;
      }

      if (newLen > OneLine_NUM)
      {
        int offset = newLen - OneLine_NUM;
        curSpliteList[i] = curSpliteList[i] - offset;
        curSpliteList.Insert(i + 1, offset);
        curLen = 0;
        continue;
      }
    }

    // Keeps the full list including punctuation chunks, because getTipStr walks it in step with
    // m_sentence.
    m_spliteSectionLenList = curSpliteList;

    m_spliteList.Clear();
    int index = 0;
    for (int i = 0; i < curSpliteList.Count; i++)
    {

      // Chunks starting with punctuation get no box, because their cells are pre-filled.
      if (bIsBiaoDianSymbol(m_sentence.Substring(index, curSpliteList[i])[0]))
      {

      }
      else
        m_spliteList.Add(m_sentence.Substring(index, curSpliteList[i]));

      index += curSpliteList[i];
    }

  }


  public void OnReturnClick()
  {
    SceneManager.LoadScene("SelectLevel");
  }

  List<string> m_prizeGotList = new List<string>();
  /// <summary>
  /// Called after each drop. It stops at the first empty cell, then joins every cell's text and
  /// compares it with m_sentence.
  /// </summary>
  public void checkFinish()
  {

    string str = "";
    for (int i = 0; i < m_cellList.Count; i++)
    {
      if (!m_cellList[i].GetComponent<PP_Cell>().m_bFilled)
        return;
      str += m_cellList[i].transform.GetComponent<PP_Cell>().m_fillTxt;
    }

    if (str == m_sentence)
    {
 
      if (m_questionIndex == 0)
      {
        finishEffect();
        Invoke("gotTreasure", 1f);
        // Slides the next button in from the left; nextQuestion runs question 1.
        GameObject.Find("Canvas/GridPanel/nextBtn").transform.localPosition = new Vector3(-1150, -450, 0);
        GameObject.Find("Canvas/GridPanel/nextBtn").transform.DOLocalMove(new Vector3(0, -450, 0), 0.5f);
      }
      else if (m_questionIndex == 1)
      {
        // The clock stops at the win, so it cannot run out before the delayed finish dialog.
        CancelInvoke("OnTime");
        finishEffect();
        Invoke("gotTreasure", 1f);
        // The 6 s delay lets the character fly-in and treasure animations finish.
        Invoke("showFinishDlg", 6f);
      }
    }
  }

  /// <summary>
  /// Collects every box holding a treasure code and flies its treasure icon to the title bar. The
  /// icon is reparented so it survives when the next question destroys the boxes.
  /// </summary>
  void gotTreasure()
  {
    // Starting at the question index places question 1's treasure 90 units right of question 0's:
    // x = -200, then -110.
    int offset = m_questionIndex;

    for (int i = 0; i < m_optBoxList.Count; i++)
    {
      if (m_optBoxList[i].GetComponent<DragBox>().getTreasureCode() != "")
      {
        m_prizeGotList.Add(m_optBoxList[i].GetComponent<DragBox>().getTreasureCode());
        GameObject t = m_optBoxList[i].transform.Find("treasure").gameObject;
        t.transform.DOScale(0.7f, 1);
        t.transform.SetParent(GameObject.Find("Canvas/TitlePanel").transform);
        t.transform.DOLocalMove(new Vector3(-200 + offset * 90, 0, 0), 1);

        offset++;
      }
    }
  }

  void finishEffect()
  {
    Effect.createPP_Ok_Ef(new Vector3(-4,2,0));

    Global.g_playSound("pp_success");

    GameObject.Find("Canvas/GridPanel/fillPanel").SetActive(false);
    for (int i = 0; i < m_cellList.Count; i++)
    {
      m_cellList[i].GetComponent<PP_Cell>().displayTxt();
    }

    GameObject ori = GameObject.Find("Canvas/GridPanel/miscPanel/textItem");
    GameObject parent = GameObject.Find("Canvas/GridPanel/miscPanel/Panel");
    for (int i = 0; i < m_sentence.Length; i++)
    {
      // One flying letter per character goes to the cell of the same index, so m_cellList must
      // match m_sentence one-to-one.
      GameObject ins = GameObject.Instantiate(ori, ori.transform.position, Quaternion.Euler(0, 0, 0), parent.transform);
      ins.GetComponent<Text>().text = "" + m_sentence[i];
      float t = Random.Range(1f, 3f);
      ins.transform.DOLocalMove(m_cellList[i].transform.localPosition, t);
    }
  }


  void showFinishDlg()
  {
    closeNoteDLG();
    CancelInvoke("OnTime");
    GameObject finish = GameObject.Find("Canvas/FINISH_DLG");
    // relatedCY is a ';'-separated list, handed to the finish dialog with prizes, collected
    // treasure and time left.
    string[] cyList = m_rawMapData.relatedCY.Split(';');
    
    List<string> cyStrList = new List<string>();
    for (int i = 0; i < cyList.Length; i++)
    {
      cyStrList.Add(cyList[i]);
    }
    finish.GetComponent<PP_FinishDlg>().init(cyStrList, m_rawMapData.prizeList, m_prizeGotList, m_remainTime);
    finish.transform.localPosition = Vector3.zero + new Vector3(0, 1500, 0);
    finish.transform.DOLocalMove(Vector3.zero, 0.5f);
  }

  void OnTime()
  {
    if (Global.g_onTimePause)
      return;
    m_remainTime--;
    // The slider shows the share of time used: with m_allTime 200 and 150 left, it reads 25.
    GameObject.Find("Canvas/TitlePanel/MPSlider").GetComponent<Slider>().value = 100 - (float)m_remainTime / m_allTime * 100;

    // Only the exact zero triggers failure, and the coroutine cancels further ticks.
    if (m_remainTime == 0)
      StartCoroutine(showFailDlg());
  }

  public IEnumerator showFailDlg()
  {
    closeNoteDLG();
    CancelInvoke("OnTime");
    // The fail dialog drops in 2 s after the clock runs out.
    yield return new WaitForSeconds(2f);
    Global.g_playSound("fail");
    GameObject fail = GameObject.Find("Canvas/FAIL_DLG");
    fail.transform.localPosition = Vector3.zero + new Vector3(0, 1500, 0);
    fail.transform.DOLocalMove(Vector3.zero, 0.5f);
  }

  void showCloudDLG()
  {
    GameObject go = Instantiate(Resources.Load("prefabs/CLOUD_DLG") as GameObject);
    go.transform.parent = GameObject.Find("Canvas").transform;
    go.transform.localScale = Vector3.one;
    go.transform.localPosition = new Vector3(0, 0, 0);
    go.GetComponent<MoveCloudDLG>().initByPicName("pic/ui/left_cloud", "pic/ui/right_cloud");
    go.GetComponent<MoveCloudDLG>().movePlayMode(0);
  }

  void updateTipBtn()
  {
    GameObject.Find("Canvas/TitlePanel/tipBtn/Text").GetComponent<Text>().text = UserData.g_fuNum + "";
  }

  void updateTeaBtn()
  {
    GameObject.Find("Canvas/TitlePanel/teaBtn/Text").GetComponent<Text>().text = UserData.g_teaNum + "";
  }

  /// <summary>
  /// Builds the hint text from the start of the sentence. It walks m_spliteSectionLenList in step
  /// with m_sentence and adds chunks, each after a space, until m_currTipNum + 1 non-punctuation
  /// chunks are in. Punctuation chunks in between are included but not counted.
  /// </summary>
  string getTipStr()
  {
    int indexChar = 0;
    int count = 0;
    int indexGet = 0;

    string str = "";
    while (count <= m_currTipNum)
    {
      if (m_currTipNum >= m_spliteSectionLenList.Count)
      {
        break;
      }
      if (bIsBiaoDianSymbol(m_sentence.Substring(indexChar, m_spliteSectionLenList[indexGet])[0]))
      {
        str = str + " " + m_sentence.Substring(indexChar, m_spliteSectionLenList[indexGet]);
      }
      else
      {
        str = str + " " + m_sentence.Substring(indexChar, m_spliteSectionLenList[indexGet]);
        count++;
      }

      indexChar += m_spliteSectionLenList[indexGet];
      indexGet++;
    }

    // Each call reveals one more chunk, up to the last box.
    if (m_currTipNum < m_spliteList.Count - 1)
      m_currTipNum++;

    return str;
  }

  public void OnTipClick()
  {
    // A tip costs one g_fuNum, stored under "fu_num" in PlayerPrefs.
    if (UserData.g_fuNum <= 0)
    {
      Global.g_playSound("alert");
      return;
    }
    GameObject noteDLG = GameObject.Find("Canvas/toastPanel/noteDLG");
    noteDLG.SetActive(true);
    noteDLG.transform.localPosition = new Vector3(0, 1000, 0);
    noteDLG.transform.DOLocalMove(new Vector3(0, 538, 0), 0.3f);
    string str = getTipStr();
    noteDLG.transform.Find("Text").GetComponent<Text>().text = str;
    Global.g_playSound("tip");
    UserData.g_fuNum--;
    PlayerPrefs.SetInt("fu_num", UserData.g_fuNum);
    updateTipBtn();
  }

  public void closeNoteDLG()
  {
    GameObject noteDLG = GameObject.Find("Canvas/toastPanel/noteDLG");
    noteDLG.SetActive(false);
    // Also moves the dialog off-screen, so the slide-in in OnTipClick starts from a known state.
    noteDLG.transform.localPosition = Global.FAR_AWAY;
  }

  public void OnTeaClick()
  {
    if (UserData.g_teaNum <= 0)
    {
      Global.g_playSound("alert");
      return;
    }
    // A tea adds 50 seconds, capped at the full time, and costs one g_teaNum, stored under
    // "tea_num".
    m_remainTime += 50;
    if (m_remainTime > m_allTime)
      m_remainTime = m_allTime;

    Global.g_playSound("tea");

    UserData.g_teaNum--;
    PlayerPrefs.SetInt("tea_num", UserData.g_teaNum);
    updateTeaBtn();
    showToast("你喝了一壶茶，顿时感觉精力充沛起来。");
  }

  void showToast(string str)
  {
    // The toast starts at a world position inside toastPanel and drifts up 150 local units over 3
    // s.
    Vector3 toastBegin = new Vector3(0, 2.4f, 0);
    GameObject ins1 = Instantiate(Resources.Load("prefabs/toast") as GameObject, toastBegin, Quaternion.Euler(0, 0, 0), GameObject.Find("Canvas/toastPanel").transform);
    ins1.GetComponent<ToastHandler>().m_str = str;

    ins1.transform.DOLocalMoveY(ins1.transform.localPosition.y + 150, 3);
  }

  public void nextQuestion()
  {
    // Removes the flying letters from finishEffect before the new question builds its own.
    Global.DestroyChildren(GameObject.Find("Canvas/GridPanel/miscPanel/Panel").transform);
    GameObject.Find("Canvas/GridPanel/nextBtn").SetActive(false);
    m_questionIndex++;
    newQuestion(m_questionIndex);
  }

  /// <summary>
  /// Index of the current question, 0 or 1; set to 0 in Start and raised in nextQuestion.
  /// </summary>
  int m_questionIndex;
}
