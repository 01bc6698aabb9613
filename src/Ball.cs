/*
 * Wraps one bead object on the track. OnInit resets every field so the same Ball can be reused,
 * and keeps the character in m_txt even when the TextMesh shows nothing. Once UpdateBall runs,
 * processIndex places the bead on GameHome.g_jlPath. Pre and Next form a doubly linked chain that
 * Head, Tail and TheSameColorQueue walk; SetPre and SetNext each change one side only. The object
 * stays hidden until setActive(true).
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 轨道上的一颗龙珠：包着一个珠子物体，按 processIndex（第几个运行点）摆在 g_jlPath 上，
/// 用 Pre/Next 串成珠链，Pre 一侧靠近洞口，Next 一侧靠近漩涡。
/// </summary>
public class Ball
{
    private GameObject m_obj;
    private TextMesh m_txtMesh;
    private string m_txt;//珠子上的字，空位时不显示
    private bool m_bDestroy;

    public List<ChengYu_JL> mCYList = new List<ChengYu_JL>();//所属的成语，榫头珠属于前后两个
    public bool mbFinish;//字已经显示（原本显示的，或空位已被射中）
    public bool mbLinkBall;//前后两个成语共用的榫头珠
    public bool IsNextDelete;//消除时做标记
    public Ball BallTowards;//回退时要靠拢的珠子

    public BallType Type { get; private set; }
    public float processIndex { get; set; }
    public Ball Pre { get; private set; }
    public Ball Next { get; private set; }

    public Ball(GameObject obj)
    {
        m_obj = obj;
        // The bead object needs a child named cy with a TextMesh; otherwise construction fails.
        m_txtMesh = obj.transform.Find("cy").GetComponent<TextMesh>();
        setActive(false);
    }

    /// <summary>
    /// 取出时初始化：显示的字算已完成，空位算未完成。珠子先隐藏，从洞口出来时再显示。
    /// </summary>
    public Ball OnInit(BallType type, string txt, bool bVisiable)
    {
        Type = type;
        m_txt = txt;
        m_txtMesh.text = bVisiable ? txt : "";
        // A blank starts unfinished; setTxt later shows the character but leaves mbFinish to the
        // caller.
        mbFinish = bVisiable;
        mbLinkBall = false;
        IsNextDelete = false;
        BallTowards = null;
        m_bDestroy = false;
        Pre = null;
        Next = null;
        processIndex = 0;
        mCYList.Clear();
        setActive(false);
        return this;
    }

    public void setIsLinkBall()
    {
        mbLinkBall = true;
    }

    public void setActive(bool b)
    {
        m_obj.SetActive(b);
    }

    public void SetNext(Ball ball)
    {
        Next = ball;
    }

    public void SetPre(Ball ball)
    {
        Pre = ball;
    }

    //珠链最靠洞口的一颗
    public Ball Head
    {
        get
        {
            // Head and Tail walk the links one by one, so their cost grows with chain length.
            Ball ball = this;
            while (ball.Pre != null)
            {
                ball = ball.Pre;
            }
            return ball;
        }
    }

    //珠链最靠漩涡的一颗
    public Ball Tail
    {
        get
        {
            Ball ball = this;
            while (ball.Next != null)
            {
                ball = ball.Next;
            }
            return ball;
        }
    }

    //已经离开洞口一颗珠子的距离，后面的珠子可以出来了
    public bool IsNotHoleExit()
    {
        // One running point is one bead spacing, so 1 means a full bead's distance from the hole.
        return processIndex >= 1;
    }

    //到达轨道终点的漩涡
    public bool IsArriveFailurePoint()
    {
        return processIndex >= GameHome.g_jlPath.Length - 1;
    }

    public Vector3 getPosition()
    {
        return m_obj.transform.position;
    }

    public string getTxt()
    {
        return m_txt;
    }

    public void setTxt(string txt)
    {
        m_txt = txt;
        m_txtMesh.text = txt;
    }

    //所属成语完成：字变红
    public void setFinishState()
    {
        m_txtMesh.color = Color.red;
    }

    public void UpdateBall()
    {
        m_obj.transform.localPosition = GameHome.g_jlPath.GetPoint(processIndex);
    }

    public bool IsDestroy()
    {
        return m_bDestroy;
    }

    //消除：隐藏并做标记，链接留给调用者处理
    public void OnDestroy()
    {
        m_bDestroy = true;
        setActive(false);
    }

    /// <summary>
    /// 前后相连的同类型珠子数（含自己），head/tail 是这一串的两端。
    /// </summary>
    public int TheSameColorQueue(out Ball head, out Ball tail)
    {
        int count = 1;
        head = this;
        while (head.Pre != null && head.Pre.Type == Type)
        {
            head = head.Pre;
            count++;
        }
        tail = this;
        while (tail.Next != null && tail.Next.Type == Type)
        {
            tail = tail.Next;
            count++;
        }
        return count;
    }
}
