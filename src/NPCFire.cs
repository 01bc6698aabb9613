/*
 * Registers with GameHome in Awake and holds one loaded option box. On a left mouse press it fires
 * that box toward the pressed point through FireBallManager, counts the shot and has GameManager
 * refresh its options. It then clears the load, so each load fires once.
 */
using UnityEngine;

/// <summary>
/// 发射龙珠的人物（GameManager/NPCFire）：装填选项球，玩家按下时朝按下的点射出去。
/// </summary>
public class NPCFire : MonoBehaviour
{
    private BoxOpt m_currOpt;//装填的选项球，射出后为空

    void Awake()
    {
        GameHome.SetNPCFire(this);
    }

    //装填 opt；bGuang 为玩家亲手点选的，发光提示
    public void RefreshNewBallOpt(BoxOpt opt, bool bGuang)
    {
        m_currOpt = opt;
        transform.Find("guang").gameObject.SetActive(bGuang);
    }

    //装填选项列表送到发射位置的那一颗
    public void RefreshNewBall()
    {
        RefreshNewBallOpt(GameHome.GameManager.mSelectOpt, false);
    }

    void Update()
    {
        if (m_currOpt == null || !Input.GetMouseButtonDown(0))
        {
            return;
        }
        Vector3 target = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // Keeps the target at the launcher's depth so the shot flies in its plane.
        target.z = transform.position.z;
        GameHome.FireBallManager.Fire(m_currOpt, transform.position, target);
        GameHome.GameManager.m_fireNum++;
        GameHome.GameManager.refreshOptListForShooted();
        m_currOpt = null;
        transform.Find("guang").gameObject.SetActive(false);
    }
}
