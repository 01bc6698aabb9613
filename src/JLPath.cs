/*
 * Until InitRunning has run, the running point list is empty, Length is 0 and GetPoint fails.
 * Spacing carries across waypoints, so the distance left over at a corner counts toward the next
 * point.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 龙珠轨道。MapInfo 是在编辑器里摆好的路点；InitRunning 沿路点每隔一颗珠子的距离取一个运行点，
/// 珠子的位置 processIndex 就是第几个运行点（可带小数），GetPoint 把它换成坐标。
/// </summary>
public class JLPath : MonoBehaviour
{
    public Vector3[] MapInfo;//路点
    public float m_ballSpace = 0.47f;//相邻两颗珠子的距离

    private List<Vector3> m_runningPoints = new List<Vector3>();

    //运行点个数
    public int Length
    {
        get { return m_runningPoints.Count; }
    }

    public void InitRunning()
    {
        m_runningPoints.Clear();
        m_runningPoints.Add(MapInfo[0]);
        // Example with waypoints (0,0), (1,0), (1,1) and spacing 0.47: the first segment adds
        // points at 0.47 and 0.94 and leaves 0.41. The second adds (1,0.41) and (1,0.88), five
        // points in all.
        float next = m_ballSpace;//下一个运行点离当前路段起点的距离
        for (int i = 1; i < MapInfo.Length; i++)
        {
            float segLen = Vector3.Distance(MapInfo[i - 1], MapInfo[i]);
            while (next <= segLen)
            {
                m_runningPoints.Add(Vector3.Lerp(MapInfo[i - 1], MapInfo[i], next / segLen));
                next += m_ballSpace;
            }
            next -= segLen;
        }
    }

    //第 index 个运行点的位置，两点之间按小数插值，超出两端取端点
    public Vector3 GetPoint(float index)
    {
        if (index <= 0)
        {
            return m_runningPoints[0];
        }
        if (index >= Length - 1)
        {
            return m_runningPoints[Length - 1];
        }
        int i = Mathf.FloorToInt(index);
        // Index 2.5 lies halfway between running points 2 and 3.
        return Vector3.Lerp(m_runningPoints[i], m_runningPoints[i + 1], index - i);
    }

    public Vector3 GetMapPointInfo(int index)
    {
        return MapInfo[index];
    }
}
