/*
 * Runs a UI bullet that is moved by physics velocity set by whoever spawns it, and is destroyed
 * once its local x passes 1000 or -1000. setType stores the kind and swaps the Image sprite,
 * loaded from Resources. On a trigger hit, objects named with "enemy" take m_powerNum damage
 * through FHL_enemy.beHurt, and the ice kind also freezes them for 5 seconds. Objects named with
 * "role" are hurt only by TYPE_ENEMY_CHUI bullets.
 */
using UnityEngine;
using UnityEngine.UI;

public class FHL_Bullet : MonoBehaviour
{
    public enum BulletType
    {
        TYPE_NORMAL,
        TYPE_ICE,
        TYPE_THROUGH, 
        TYPE_ENEMY_CHUI
    }

    /// <summary>
    /// Damage handed to beHurt or beAttacked; FHL_enemy overwrites it with its own attack value for
    /// the bullets it fires.
    /// </summary>
    public float m_powerNum = 1;
    public BulletType m_type = BulletType.TYPE_ICE;
    // Use this for initialization
    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        //destroy xia fei ji
        if (gameObject.transform.localPosition.x > 1000|| gameObject.transform.localPosition.x < -1000)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// TYPE_ENEMY_CHUI has no branch, so those bullets keep the sprite of the template they were
    /// cloned from.
    /// </summary>
    public void setType(BulletType type)
    {
        m_type = type;
        if (m_type == BulletType.TYPE_NORMAL)
        {
            gameObject.GetComponent<Image>().sprite = Resources.Load("pic/fhl/bullet_normal", typeof(Sprite)) as Sprite;
        }
        else if (m_type == BulletType.TYPE_ICE)
        {
            gameObject.GetComponent<Image>().sprite = Resources.Load("pic/fhl/bullet_ice", typeof(Sprite)) as Sprite;
        }
        else if (m_type == BulletType.TYPE_THROUGH)
        {
            gameObject.GetComponent<Image>().sprite = Resources.Load("pic/fhl/bullet_through", typeof(Sprite)) as Sprite;
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Matching is by substring of the object name, so any object named with "enemy" must carry
        // an FHL_enemy component.
        if (other.gameObject.name.Contains("enemy"))
        {
            if (m_type == BulletType.TYPE_NORMAL)
            {
                other.gameObject.GetComponent<FHL_enemy>().beHurt(m_powerNum);
                Destroy(gameObject);
            }
            else if (m_type == BulletType.TYPE_ICE)
            {
                other.gameObject.GetComponent<FHL_enemy>().beHurt(m_powerNum);
                other.gameObject.GetComponent<FHL_enemy>().beIce(5);
                Destroy(gameObject);
            }
            else if (m_type == BulletType.TYPE_THROUGH)
            {
                // No Destroy here, so one through bullet can hit several enemies; only the x bound
                // in Update removes it.
                other.gameObject.GetComponent<FHL_enemy>().beHurt(m_powerNum);
            }
        }
        else if (other.gameObject.name.Contains("role"))
        {
            // Player bullets that reach the role pass through without effect.
            if (m_type == BulletType.TYPE_ENEMY_CHUI)
            {
                other.gameObject.GetComponent<FHL_Role>().beAttacked(m_powerNum);
                Destroy(gameObject);
            }
        }
    }
}
