/*
 * One puzzle entry built from a four-character word, split into its two two-character halves.
 */
using UnityEngine;
using DG.Tweening;

public class TimuItem_PD
{
    public string m_left;
    public string m_right;
    public string m_answer;

    public int m_state; // 0 未选择 1 选择为错
    public bool m_bConfuse;
    public TimuItem_PD(string ci, bool bConfuse)
    {
        m_left = ci.Substring(0, 2);
        m_right = ci.Substring(2, 2);
        m_answer = ci;

        m_bConfuse = bConfuse;

        m_state = 0;
        // Decoy entries start in state 1.
        if (m_bConfuse)
        {
            m_state = 1;
        }
    }
}
