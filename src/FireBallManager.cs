/*
 * Registers itself with GameHome in Awake. Fire copies GameManager.mBallMold under this object and
 * gives it a velocity of SPEED toward the target. Update moves every shot each frame and drops
 * those beyond MAX_DISTANCE, asking GameManager to ready an option ball again. OnBomb drops shots
 * that hit.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 管理飞行中的龙珠：每帧移动，飞出 MAX_DISTANCE 还没打中算落空，选项球退回待选。
/// </summary>
public class FireBallManager : MonoBehaviour
{
    const float SPEED = 10;//每秒飞行距离
    const float MAX_DISTANCE = 15;

    private List<FireBall> m_fireList = new List<FireBall>();

    void Awake()
    {
        GameHome.SetFireBallManager(this);
    }

    public List<FireBall> GetActiveFireList()
    {
        // Returns the live list, so changes made by callers affect Update.
        return m_fireList;
    }

    //从 from 向 to 射出装着 opt 的龙珠
    public void Fire(BoxOpt opt, Vector3 from, Vector3 to)
    {
        GameObject obj = Instantiate(GameHome.GameManager.mBallMold, transform);
        obj.transform.position = from;
        obj.transform.Find("cy").GetComponent<TextMesh>().text = opt.getText();
        m_fireList.Add(new FireBall(obj, opt, (to - from).normalized * SPEED));
    }

    //打中了：移除
    public void OnBomb(FireBall fireBall)
    {
        m_fireList.Remove(fireBall);
        Destroy(fireBall.mObj);
    }

    void Update()
    {
        // Walking backwards lets RemoveAt run without skipping the next entry.
        for (int i = m_fireList.Count - 1; i >= 0; i--)
        {
            FireBall fireBall = m_fireList[i];
            fireBall.mObj.transform.position += fireBall.mSpeed * Time.deltaTime;
            // At 10 units a second, a miss is dropped after about 1.5 seconds.
            if (Vector3.Distance(fireBall.mObj.transform.position, fireBall.mStartPos) > MAX_DISTANCE)
            {
                m_fireList.RemoveAt(i);
                Destroy(fireBall.mObj);
                GameHome.GameManager.readyOptBall();
            }
        }
    }
}
