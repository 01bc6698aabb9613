/*
 * Drives one enemy on the UI canvas: it moves left toward the role, attacks, can be frozen or
 * hurt, and on death reports to the GM_FHL component on "Canvas". Start resets current life to
 * m_allLifeNum and finds the role, so stats from initPara hold as long as it runs first. setStatus
 * picks standing, walking or attacking, with a range test of the role's x plus 0.82 of its width.
 * FixedUpdate applies the same range test to melee types. handleAttackBegin fires bullets for the
 * arrow types, and handleAttackEnd hurts the role directly by m_attackHurt.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class FHL_enemy : MonoBehaviour {
    public GameObject m_role;
    public float m_attackHurt = 2;
    public float m_allLifeNum = 20;
    /// <summary>
    /// Current life, kept between m_allLifeNum and values below zero; updateXueTiao shows it as a
    /// ratio.
    /// </summary>
    private float m_currLifeNum = 0;
    public float m_moveSpeed = 1;
    public EnemyType m_type = EnemyType.TYPE_DAOKE;
    /// <summary>
    /// 0 stands still, 1 walks toward the role, 2 attacks; see setStatus.
    /// </summary>
    private int m_status = 0;
    public float m_defenseNum = 0;
    /// <summary>
    /// Velocity saved at the start of a freeze and put back by removeIce.
    /// </summary>
    private Vector2 m_tmpSpeed = Vector2.zero;
    public enum EnemyType
    {
        TYPE_DAOKE,
        TYPE_CHANGQIANG,
        TYPE_ARROW1,
        TYPE_ARROW2
    }
    /// <summary>
    /// Also fills current life, so the health bar starts full. A life of 0 would make the ratio in
    /// updateXueTiao non-finite.
    /// </summary>
    public void initPara(EnemyType type, float attack, float defense, float life, float speed)
    {
        m_type = type;
        m_attackHurt = attack;             
        m_defenseNum = defense;
        m_allLifeNum = life;
        m_moveSpeed = speed;
        m_currLifeNum = m_allLifeNum;
    }


    // Use this for initialization
    void Start () {
        m_currLifeNum = m_allLifeNum;
        m_role =  GameObject.Find("Canvas/top_panel/role");
        updateXueTiao();
    }

    /// <summary>
    /// A positive number gets a "+" sign: 3 gives "+3", -3 gives "-3", 0 gives "0". The text is set
    /// opaque red before DOKill stops any running fade, so each change restarts the 4 second fade
    /// from full alpha.
    /// </summary>
    private void showXueTiaoChangeTxt(float num)
    {
        string numStrTxt = "";
        if (num > 0)
        {
            numStrTxt = string.Format("+{0}", num);
        }
        else
        {
            numStrTxt = string.Format("{0}", num);
        }
        gameObject.transform.Find("Text").GetComponent<Text>().text = numStrTxt;
        gameObject.transform.Find("Text").GetComponent<Text>().color = new Color(1, 0, 0, 1);
        gameObject.transform.Find("Text").GetComponent<Text>().DOKill(false);
        gameObject.transform.Find("Text").GetComponent<Text>().DOFade(0, 4);//4秒完成淡出动画
    }

    /// <summary>
    /// Undoes everything beIce changed: tint, animation speed and velocity.
    /// </summary>
    private void removeIce()
    {
        gameObject.GetComponent<Image>().color = Color.white;
        gameObject.GetComponent<Animator>().speed = 1;
        gameObject.GetComponent<Rigidbody2D>().velocity = m_tmpSpeed;
    }
    public void beIce(float timeIce)
    {
        gameObject.GetComponent<Image>().color = Color.blue;
        gameObject.GetComponent<Animator>().speed = 0;
        GameObject.Find("Canvas").GetComponent<GM_FHL>().showMatter("敌人遭受冰冻法术");
        // Saves the velocity before stopping so removeIce can restore it; while already frozen the
        // saved velocity is kept.
        if (!IsInvoking("removeIce"))
        {
            m_tmpSpeed = gameObject.GetComponent<Rigidbody2D>().velocity;
        }
        // CancelInvoke followed by Invoke restarts the timer, so a second freeze lasts timeIce
        // from the latest hit, not from the first.
        setMove(false);
        CancelInvoke("removeIce");
        Invoke("removeIce", timeIce);
    }
    /// <summary>
    /// Damage is the hit minus defense, floored at 0. For example, a hit of 5 against defense 2
    /// removes 3, which takes life from 20 to 17, moves the slider to 0.85 and shows "-3". A hit of
    /// 1 against defense 2 removes 0.
    /// </summary>
    public void beHurt(float hurtNum)
    {

        gameObject.GetComponent<Image>().DOFade(0, 0.1f).SetLoops(2, LoopType.Yoyo);//受伤闪烁效果
        float realHurt = hurtNum - m_defenseNum;
        if (realHurt < 0)
        {
            realHurt = 0;
        }
        m_currLifeNum -= realHurt;
        updateXueTiao();
        string matter = string.Format("敌人遭受{0}点伤害", realHurt);
        GameObject.Find("Canvas").GetComponent<GM_FHL>().showMatter(matter);
        showXueTiaoChangeTxt(-realHurt);
        // The enemy is taken out of m_enemyList before checkFinish, so the dying enemy is not
        // counted as still alive. The level then either ends or, after 0.8 seconds, asks GM_FHL
        // for the remaining enemies.
        if (m_currLifeNum <= 0)
        {
            Global.g_playSound("enemy_dead");
            GM_FHL gm = GameObject.Find("Canvas").GetComponent<GM_FHL>();
            gm.m_enemyList.Remove(gameObject);
            GameObject.Find("Canvas").GetComponent<GM_FHL>().showMatter("敌人死亡");
            if (gm.checkFinish())
            {
                gm.showFinishDlg();
            }
            else
            {
                gm.createRemainEnemyDelay(0.8f);
            }
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// For example, 17 of 20 gives 0.85. Negative life gives a negative ratio, which the Unity
    /// Slider clamps to its minimum.
    /// </summary>
    private void updateXueTiao()
    {
        gameObject.transform.Find("xuetiao").GetComponent<Slider>().value = m_currLifeNum / m_allLifeNum;
    }

    /// <summary>
    /// Melee types only play a sound here; their damage comes from handleAttackEnd. Arrow types
    /// clone a bullet template from the scene at the enemy's position, under the template's parent,
    /// and shift it left by 100 or 166 units. The clone is marked TYPE_ENEMY_CHUI so FHL_Bullet
    /// hurts the role, is given m_attackHurt as its power, and flies left at 6 units per second.
    /// </summary>
    private void handleAttackBegin()
    {
        if (m_type == EnemyType.TYPE_DAOKE ||m_type == EnemyType.TYPE_CHANGQIANG)
        {
            Global.g_playSound("attack_dao");
        }
        else if (m_type == EnemyType.TYPE_ARROW1)
        {
            GameObject bulletTemplate = GameObject.Find("Canvas/top_panel/enemy_bullet_chui");
            GameObject newObj = Instantiate(bulletTemplate, gameObject.transform.position, Quaternion.Euler(0, 0, 0), bulletTemplate.transform.parent);//创建物体，后面的参数分别是父物体，不偏移，无旋转
            newObj.transform.localPosition += new Vector3(-100f, 0f, 0f);
            newObj.GetComponent<FHL_Bullet>().setType(FHL_Bullet.BulletType.TYPE_ENEMY_CHUI);
            newObj.GetComponent<FHL_Bullet>().m_powerNum = m_attackHurt;
            newObj.GetComponent<Rigidbody2D>().velocity = new Vector2(-6, 0);
            Global.g_playSound("bullet");
        }
        else if (m_type == EnemyType.TYPE_ARROW2)
        {
            GameObject bulletTemplate = GameObject.Find("Canvas/top_panel/enemy_bullet_arrow");
            GameObject newObj = Instantiate(bulletTemplate, gameObject.transform.position, Quaternion.Euler(0, 0, 0), bulletTemplate.transform.parent);//创建物体，后面的参数分别是父物体，不偏移，无旋转
            newObj.transform.localPosition += new Vector3(-166f, 6f, 0f);
            newObj.GetComponent<FHL_Bullet>().setType(FHL_Bullet.BulletType.TYPE_ENEMY_CHUI);
            newObj.GetComponent<FHL_Bullet>().m_powerNum = m_attackHurt;
            newObj.GetComponent<Rigidbody2D>().velocity = new Vector2(-6, 0);
            Global.g_playSound("arrow");
        }
    }

    /// <summary>
    /// Hurts the role with no type check, so arrow types that reach this also deal damage directly.
    /// </summary>
    private void handleAttackEnd()
    {
        m_role.GetComponent<FHL_Role>().beAttacked(m_attackHurt);
    }

    /// <summary>
    /// Moving always means leftward at m_moveSpeed; stopping zeroes both axes.
    /// </summary>
    private void setMove(bool b)
    {
        if (b == true)
        {
            gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(-m_moveSpeed, 0);
        }
        else
        {
            gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
        }
    }

    /// <summary>
    /// Status 1 walks only while out of range. For example, with the role at x 0 and 200 wide, the
    /// limit is 164: an enemy at 300 walks, while one at 150 switches straight to status 2, which
    /// stops it and sets the Animator "attack" integer to 1.
    /// </summary>
    private void setStatus(int status)
    {
        m_status = status;
        if (m_status == 1)
        {
            if (gameObject.transform.localPosition.x > m_role.transform.localPosition.x + 0.82*m_role.GetComponent<RectTransform>().sizeDelta.x)
            {
                setMove(true);
            }
            else
            {
                setStatus(2);
            }
        }
        else if (m_status == 0)
        {
            setMove(false);
        }
        else if (m_status == 2)
        {
            setMove(false);
            gameObject.GetComponent<Animator>().SetInteger("attack", 1);
        }
    }
    // Update is called once per frame
    void Update () {

    }

    /// <summary>
    /// Only melee types are stopped at the range limit here; this check stops them but does not
    /// change m_status.
    /// </summary>
    void FixedUpdate()
    {
        if (m_type == EnemyType.TYPE_CHANGQIANG || m_type == EnemyType.TYPE_DAOKE)
        {
            if (gameObject.transform.localPosition.x < m_role.transform.localPosition.x + 0.82 * m_role.GetComponent<RectTransform>().sizeDelta.x)
            {
                setMove(false);
            }
        }
    }
}
