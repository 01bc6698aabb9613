/*
 * Handles one clickable text chip on either side of the board. A click deselects the other chips
 * in the same container, toggles this chip, records it as the current left or right selection on
 * the Canvas GM_PD, updates the preview patches and, once both sides are chosen, starts
 * GM_PD.check. GM_PD then calls bomb and disappear on a matched pair, bombAsConfuse on distractors
 * and setSelectState on a wrong pair; m_bAppeared and m_posIndex are the shared state GM_PD reads.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using DG.Tweening.Core;

public class PD_Chip : MonoBehaviour
{
    public bool m_bSelected = false;
    public bool m_bConfuse = false;

    /// <summary>
    /// Slot index assigned by GM_PD.randomTiMuPosition; the value -1 means no slot has been
    /// assigned yet.
    /// </summary>
    public int m_posIndex = -1;
    public bool m_bAppeared = true; //表示该Chip是否在屏幕上出现过（主要针对干扰item要判断是否需要改变其他Chip的位置）

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// The chip's text is its only record of what it holds; getTxt reads it back for matching.
    /// </summary>
    public void init(string txt, bool bConfuse)
    {
        gameObject.transform.Find("Text").GetComponent<Text>().text = txt;
        m_bConfuse = bConfuse;
        m_bAppeared = true;
    }

    public string getTxt()
    {
        return gameObject.transform.Find("Text").GetComponent<Text>().text;
    }

    /// <summary>
    /// Ignored while GM_PD is checking a pair, so a click cannot change the selection while the
    /// check coroutine is using it.
    /// </summary>
    public void handleClick()
    {
        int childCount = gameObject.transform.parent.childCount;

        GM_PD gm = GameObject.Find("Canvas").GetComponent<GM_PD>();

        if (gm.m_isChecking == true)
        {
            return;
        }

        //取消其他Chip选中
        for (int i = 0; i < childCount; i++)
        {
            // Only siblings in this chip's own container are deselected, so each side keeps at
            // most one selected chip.
            if (gameObject.transform.parent.GetChild(i).gameObject != gameObject)
            {
                gameObject.transform.parent.GetChild(i).GetComponent<PD_Chip>().setSelectState(false);
            }
        }

        //修改状态
        setSelectState(!m_bSelected);

        // The side is taken from the name given in GM_PD.createTimu (chip_left{i} or
        // chip_right{i}).
        bool bLeftChip = gameObject.name.Contains("left");

        //设定当前选择的Chip
        if (m_bSelected)
        {
            if (bLeftChip)
            {
                gm.m_currSelChipLeft = gameObject;
            }
            else
            {
                gm.m_currSelChipRight = gameObject;
            }
        }
        else
        {
            // When this chip is deselected, the stored selection is cleared only if it still
            // points to this chip.
            if (bLeftChip)
            {
                if (gm.m_currSelChipLeft == gameObject)
                {
                    gm.m_currSelChipLeft = null;
                }
            }
            else
            {
                if (gm.m_currSelChipRight == gameObject)
                {
                    gm.m_currSelChipRight = null;
                }
            }
        }

        //播放声音
        Global.g_playSound("btn_click");

        //重置右边的说明
        GameObject.Find("Canvas/ciyu_panel/success").SetActive(false);

        // Both patches are first moved off screen to ±1000, then each side that has a selection
        // slides its text back in to ±86.
        GameObject goLeft = GameObject.Find("Canvas/ciyu_panel/left_patch");
        GameObject goRight = GameObject.Find("Canvas/ciyu_panel/right_patch");

        //把之前的item移走
        goLeft.transform.localPosition = new Vector3(-1000, 0, 0);
        goRight.transform.localPosition = new Vector3(1000, 0, 0);

        int offDis = 86;

        //更新两边的
        if (gm.m_currSelChipLeft != null)
        {
            goLeft.transform.Find("Text").GetComponent<Text>().text = gm.m_currSelChipLeft.GetComponent<PD_Chip>().getTxt();
            goLeft.transform.DOLocalMove(new Vector3(-offDis, 0, 0), 0.2f).SetEase(Ease.InSine);
        }
        if (gm.m_currSelChipRight != null)
        {
            goRight.transform.Find("Text").GetComponent<Text>().text = gm.m_currSelChipRight.GetComponent<PD_Chip>().getTxt();
            goRight.transform.DOLocalMove(new Vector3(offDis, 0, 0), 0.2f).SetEase(Ease.InSine);
        }

        //如果两边都有了，就进行判定
        if (gm.m_currSelChipLeft != null && gm.m_currSelChipRight != null)
        {
            // The coroutine runs on this chip's MonoBehaviour, so it keeps going only while this
            // chip stays active.
            StartCoroutine(gm.check());
        }
    }

    /// <summary>
    /// The sprite is the only visual sign of selection: pd_item2 when selected, pd_item1 otherwise.
    /// </summary>
    public void setSelectState(bool bSel)
    {
        m_bSelected = bSel;
        if (m_bSelected)
        {
            gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/pd/pd_item2");
        }
        else
        {
            gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/pd/pd_item1");
        }
    }

    /// <summary>
    /// Does nothing on a real chip. On a distractor it plays the effect, fades the image out and
    /// then deactivates the object.
    /// </summary>
    public void bombAsConfuse() //作为干扰，爆炸
    {
        if(m_bConfuse)
        {
            Effect.createPD_CYBomb_Ef(this.gameObject.transform.position);

            gameObject.GetComponent<Image>().DOFade(0, 0.4f).OnComplete(()=> {
                gameObject.SetActive(false);
            });

            m_bAppeared = false;
        }

        
    }

    /// <summary>
    /// Moves the matched chip far away instead of destroying it, so it stays in GM_PD's chip lists
    /// and keeps its m_posIndex.
    /// </summary>
    public void disappear() //作为正确匹配，消失
    {
        gameObject.transform.localPosition = Global.FAR_AWAY;
    }

    /// <summary>
    /// Plays the visual part of a match: the chip is drawn on top, its image fades out, and then
    /// its text turns white, flies to the patch on its own side and grows to 1.3 times its size.
    /// </summary>
    public void bomb()
    {
        gameObject.transform.SetAsLastSibling();

        //淡出
        gameObject.GetComponent<Image>().DOFade(0, 0.4f).OnComplete(() =>
        {
            //还原
            m_bAppeared = false;

            {
                // m_bAppeared is cleared only after the fade ends, so for those 0.4 s
                // getRandomUnFinshChip can still pick this chip.
                bool bLeftPatch = gameObject.name.Contains("left");
                Vector3 movePos = Vector3.zero;
                if (bLeftPatch)
                {
                    movePos = GameObject.Find("Canvas/ciyu_panel/left_patch").transform.position;
                }
                else
                {
                    movePos = GameObject.Find("Canvas/ciyu_panel/right_patch").transform.position;
                }

                gameObject.transform.Find("Text").GetComponent<Text>().color = Color.white;

                //移动的
                gameObject.transform.Find("Text").transform.DOMove(movePos, 0.4f);
                gameObject.transform.Find("Text").transform.DOScale(1.3f, 0.4f);
            }
        });
    }
}
