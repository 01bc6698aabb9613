using System;
using UnityEngine;

/// <summary>
/// 延时执行一次：挂到宿主物体上，delay 秒后执行 action，然后移除自己。
/// </summary>
public class ScheduleOnce : MonoBehaviour
{
    private float m_delay;
    private Action m_action;

    public static ScheduleOnce CreateActive(MonoBehaviour host, float delay, Action action)
    {
        ScheduleOnce schedule = host.gameObject.AddComponent<ScheduleOnce>();
        schedule.m_delay = delay;
        schedule.m_action = action;
        return schedule;
    }

    void Update()
    {
        m_delay -= Time.deltaTime;
        if (m_delay > 0)
        {
            return;
        }
        Destroy(this);
        m_action();
    }
}
