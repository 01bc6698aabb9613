/*
 * Holds one entry's left and right text, tip and related phrase. Each new entry starts locked
 * (state 0).
 */
using UnityEngine;

public class TimuItem_LX
{
    // 左
    public string m_left;

    // 右
    public string m_right;

    // 提示
    public string m_tip;

    // 关联成语
    public string m_relatedCY;

    // 是否开锁 0-锁定 1-解锁
    public int m_state;

    public TimuItem_LX(string left, string right, string tip, string relatedCY)
    {
        m_left = left;
        m_right = right;
        m_tip = tip;
        m_relatedCY = relatedCY;
        m_state = 0;
    }

}
