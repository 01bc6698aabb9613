/*
 * A draggable word tile that spans one to four grid cells and snaps onto the board held by the
 * canvas's GM_PP. OnBeginDrag frees the tile's own cells, OnDrag highlights the span under the
 * pointer as placeable or not, and OnEndDrag either snaps the tile and fills the cells with its
 * letters or sends it back. checkPosIsOk decides placement in both OnDrag and OnEndDrag. A tile
 * can also carry a treasure, which it drops when it is moved to a different start cell after its
 * first placement.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class DragBox : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// When true, SetDraggedPosition clamps the dragged tile to the area given in CheckPos.
    /// </summary>
    public bool _isCheckZone;

    /// <summary>
    /// Index in GM_PP.m_cellList of the first cell the tile covers, or -1 while it is not placed.
    /// </summary>
    public int m_startPosIndex = -1;
    /// <summary>
    /// The tile covers (int)m_type + 1 cells, so TYPE_W1 spans one cell and TYPE_W4 spans four.
    /// </summary>
    public enum BoxType
    {
        TYPE_W1 = 0, TYPE_W2 = 1, TYPE_W3 = 2, TYPE_W4 = 3
    }
    public BoxType m_type;

    /// <summary>
    /// An empty string means the tile carries no treasure.
    /// </summary>
    string m_treasureCode = "";

    GameObject m_lastStartCell;
    /// <summary>
    /// Counts successful placements, so moving the tile only loses its treasure from the second
    /// placement on.
    /// </summary>
    int m_putNum;
    /// <summary>
    /// Start index from before the current drag, kept so a rejected drop can refill the same cells.
    /// </summary>
    int m_oldStartPosIndex = -1;


    void Start()
    {
    }

    void Update()
    {
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        GM_PP tGM = GameObject.Find("Canvas").GetComponent<GM_PP>();
        // A placed tile frees its own cells before moving so that checkPosIsOk does not count them
        // as filled; a snap-back puts it on them again.
        m_oldStartPosIndex = m_startPosIndex;
        if (m_startPosIndex != -1)
        {
            int tLength = (int)m_type + 1;
            for (int i = m_startPosIndex; i < m_startPosIndex + tLength; ++i)
            {
                tGM.m_cellList[i].GetComponent<PP_Cell>().resetFill();
            }
            m_startPosIndex = -1;
        }

        m_oldPos = gameObject.transform.position;
        // GM_PP reads this while the drag is active, and OnEndDrag sets it back to null.
        GameObject.Find("Canvas").GetComponent<GM_PP>().m_currDragBox = this;
        SetDraggedPosition(eventData);
        gameObject.transform.SetAsLastSibling(); // 提到最上层
    }

    Vector3 m_oldPos = Vector3.zero;
    public void OnDrag(PointerEventData eventData)
    {
        SetDraggedPosition(eventData);
        // 检查是否有满足条件的cell
        GM_PP tGM = GameObject.Find("Canvas").GetComponent<GM_PP>();
        // The cell under the tile where its span would start, or null when there is none.
        GameObject tMeetCell = tGM.findWhichCellMeet();
        if (tMeetCell == null)
        {
            // 清除上次高亮cell
            if (tGM.m_currDragSelCellList.Count != 0)
            {
                for (int i = 0; i < tGM.m_currDragSelCellList.Count; ++i)
                {
                    tGM.m_currDragSelCellList[i].GetComponent<PP_Cell>().cancelDragSel();
                }
                tGM.m_currDragSelCellList.Clear();
            }
        }
        else
        {
            // A. 高亮cell
            int tWLength = (int)m_type + 1;
            int tStartCellIndex = tMeetCell.GetComponent<PP_Cell>().m_index;
            // A.1 先清除上次高亮cell
            if (tGM.m_currDragSelCellList.Count != 0)
            {
                foreach (GameObject tcell in tGM.m_currDragSelCellList)
                {
                    tcell.GetComponent<PP_Cell>().cancelDragSel();
                }
            }
            
            // A.2 高亮
            bool tPosOk = checkPosIsOk(tMeetCell);
            // Indices past the end of the cell list are skipped, so a span near the last cell
            // highlights only the cells that exist.
            for(int i=tStartCellIndex; i<tStartCellIndex + tWLength; ++i)
            {
                if (i < tGM.m_cellList.Count)
                {
                    if (tPosOk)
                    {
                        tGM.m_cellList[i].GetComponent<PP_Cell>().setDragCanPut();
                        
                    }
                    else
                    {
                        tGM.m_cellList[i].GetComponent<PP_Cell>().setDragCanntPut();
                    }
                    tGM.m_currDragSelCellList.Add(tGM.m_cellList[i]);
                }
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        SetDraggedPosition(eventData);

        // 检查是否有满足条件的cell
        GM_PP tGM = GameObject.Find("Canvas").GetComponent<GM_PP>();
        GameObject tMeetCell = tGM.findWhichCellMeet();
        if (tMeetCell != null)
        {
            if (checkPosIsOk(tMeetCell))
            {
                Vector3 tPos = tMeetCell.transform.localPosition;
                // Cell positions are their centres, so the tile's centre sits (n-1)/2 cell widths
                // to the right of the first cell. For TYPE_W3 on 100-wide cells the offset is 0.5
                // × 100 × 2 = 100.
                Vector3 tOffset = new Vector3(tMeetCell.transform.GetComponent<RectTransform>().sizeDelta.x * 0.5f * (int)m_type, 0, 0);
                gameObject.transform.localPosition = tPos + tOffset;

                
                int tWLength = (int)m_type + 1;
                int tStartCellIndex = tMeetCell.GetComponent<PP_Cell>().m_index;
                m_startPosIndex = tStartCellIndex;
                for (int i = tStartCellIndex; i < tStartCellIndex + tWLength; ++i)
                {
                    if (i < tGM.m_cellList.Count)
                    {
                        // The tile's letters sit in children named Text1..TextN, and the first
                        // covered cell gets Text1.
                        string tStr = string.Format("Text{0}", (i - tStartCellIndex + 1));
                        string tSZ = gameObject.transform.Find(tStr).GetComponent<Text>().text;
                        tGM.m_cellList[i].GetComponent<PP_Cell>().setFill(tSZ);
                    }
                }
                m_putNum += 1;
                if (m_putNum > 1)
                {
                    // The treasure is lost only when the tile has been placed before and now lands
                    // on a different start cell. Dropping it back on the same cell keeps the
                    // treasure.
                    if (m_treasureCode != "" && tMeetCell != m_lastStartCell)
                    {
                        lostTreasure();
                    }
                }
                m_lastStartCell = tMeetCell;

                // Runs after every successful placement, once the cells hold their new letters.
                tGM.checkFinish();
            }
            else
            {
                // A drop on a span that is not free returns the tile to where the drag began. If
                // it had been placed, it takes its old cells again, because OnBeginDrag emptied
                // them.
                gameObject.transform.position = m_oldPos;
                if (m_oldStartPosIndex != -1)
                {
                    m_startPosIndex = m_oldStartPosIndex;
                    for (int i = m_startPosIndex; i < m_startPosIndex + (int)m_type + 1; ++i)
                    {
                        string tStr = string.Format("Text{0}", (i - m_startPosIndex + 1));
                        tGM.m_cellList[i].GetComponent<PP_Cell>().setFill(gameObject.transform.Find(tStr).GetComponent<Text>().text);
                    }
                }
            }
        }

        // 清除标记
        GameObject.Find("Canvas").GetComponent<GM_PP>().m_currDragBox = null;
        if (tGM.m_currDragSelCellList.Count != 0)
        {
            foreach (GameObject tcell in tGM.m_currDragSelCellList)
            {
                tcell.GetComponent<PP_Cell>().cancelDragSel();
            }
        }
        tGM.m_currDragSelCellList.Clear();
    }

    /// <summary>
    /// A span is valid when none of its cells is filled and it does not wrap onto the next row.
    /// Cells past the end of the list are not checked here.
    /// </summary>
    bool checkPosIsOk(GameObject startCell)
    {
        GM_PP tGM = GameObject.Find("Canvas").GetComponent<GM_PP>();
        int tWLength = (int)m_type + 1;
        int tStartCellIndex = startCell.GetComponent<PP_Cell>().m_index;
        for (int i = tStartCellIndex; i < tStartCellIndex + tWLength; ++i)
        {
            if (i < tGM.m_cellList.Count)
            {
                if (tGM.m_cellList[i].GetComponent<PP_Cell>().m_bFilled)
                {
                    return false;
                }
            }
        }

        // Row wrap check: with OneLine_NUM = 6, start 4 and length 3, the end index 6 gives column
        // 0, which is less than 4, so the span is rejected.
        int startLineN = tStartCellIndex % tGM.OneLine_NUM;
        int endLineN = (tStartCellIndex + tWLength - 1) % tGM.OneLine_NUM;
        if (endLineN < startLineN)
            return false;

        return true;
    }

    void SetDraggedPosition(PointerEventData eventData)
    {
        var rt = gameObject.GetComponent<RectTransform>();
        Vector3 globalMousePos;
        // Maps the pointer's screen position onto the tile's plane in world space. If the mapping
        // fails, the tile stays where it is.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, eventData.position, eventData.pressEventCamera, out globalMousePos))
        {
            float tx = globalMousePos.x;
            float ty = globalMousePos.y;
            Debug.Log("x:" + tx + "y:" + ty);
            rt.position = _isCheckZone ? CheckPos(tx, ty) : new Vector2(tx, ty);
        }
    }

    /// <summary>
    /// Clamps x to 120..600 and y to 320..920, and each axis is clamped on its own.
    /// </summary>
    Vector2 CheckPos(float x, float y)
    {
 
        if (x < 120)
        {
            x = 120;
        }
        else if(x > 600)
        {
            x = 600;
        }

        if (y > 920)
        {
            y = 920;
        }
        else if (y < 320)
        {
            y = 320;
        }

        return new Vector2(x, y);
    }

    // 设置宝物
    public void setTreasure(string treasure_code)
    {
        this.m_treasureCode = treasure_code;

        gameObject.transform.Find("treasure").gameObject.SetActive(true);

        // The sprite is chosen by the first substring that matches, in this order: cygs, goods,
        // people, book. A non-empty code that matches none of them leaves the icon shown with its
        // current sprite.
        if (m_treasureCode.Contains("cygs"))
        {
            gameObject.transform.Find("treasure").GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/ui/cygs"); ;
        }
        else if (m_treasureCode.Contains("goods"))
        {
            gameObject.transform.Find("treasure").GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/ui/good"); ;
        }

        else if (m_treasureCode.Contains("people"))
        {
            gameObject.transform.Find("treasure").GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/ui/people_card"); ;
        }
        else if (m_treasureCode.Contains("book"))
        {
            gameObject.transform.Find("treasure").GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/ui/book"); ;
        }
        else if (m_treasureCode == "")
        {
            gameObject.transform.Find("treasure").gameObject.SetActive(false);
        }
    }

    public string getTreasureCode()
    {
        return m_treasureCode;
    }

    public void lostTreasure()
    {
        if (m_treasureCode != "")
        {
            // The icon jumps three times in place (height 20, 1.2 s). Only when the tween finishes
            // is it hidden and the code cleared, so getTreasureCode still returns the old code
            // during the animation.
            gameObject.transform.Find("treasure").DOLocalJump(transform.Find("treasure").localPosition, 20, 3, 1.2f, true).OnComplete(()=>
            {
                gameObject.transform.Find("treasure").gameObject.SetActive(false);
                setTreasure("");
            });
        }
    }


}
