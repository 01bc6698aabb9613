/*
 * Just stores two points; an index other than 0 or 1 throws IndexOutOfRangeException.
 */
using UnityEngine;

//拖动时画出的粒子线：0 为起点，1 为终点
public class LineParticle : MonoBehaviour
{
    Vector3[] m_positions = new Vector3[2];

    public void SetPosition(int index, Vector3 pos)
    {
        m_positions[index] = pos;
    }

    public Vector3 GetPosition(int index)
    {
        return m_positions[index];
    }
}
