/*
 * Holds one shot: its object, the option box it carries, its velocity and its launch point. Type
 * and text come from the box, and FireBallManager measures range from mStartPos.
 */
using UnityEngine;

/// <summary>
/// 射出去的龙珠：带着装填的选项球 mLinkOptBox 飞行，由 FireBallManager 每帧移动。
/// </summary>
public class FireBall
{
    public GameObject mObj;
    public BoxOpt mLinkOptBox;
    public Vector3 mSpeed;//每秒位移
    public Vector3 mStartPos;

    public FireBall(GameObject obj, BoxOpt opt, Vector3 speed)
    {
        mObj = obj;
        mLinkOptBox = opt;
        mSpeed = speed;
        mStartPos = obj.transform.position;
    }

    public BallType Type
    {
        get { return mLinkOptBox.m_bWanYong ? BallType.wanyong : BallType.yellow; }
    }

    public string getTxt()
    {
        return mLinkOptBox.getText();
    }

    //飞进了以 pos 为圆心、radius 为半径的圈子
    public bool IsCross(Vector3 pos, float radius)
    {
        // Only x and y count: a ball at (1,0,5) is 1 away from (0,0,0).
        return Vector2.Distance(mObj.transform.position, pos) < radius;
    }
}
