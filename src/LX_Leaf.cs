/*
 * A clickable word leaf tied to one TimuItem_LX. init shows its left text for direction 0 and its
 * right text otherwise, then resizes the font by length. The two state methods tint it white or
 * gray. Pointer enter and exit store it in, or clear, the shared GM_LX.g_currEnterLeaf.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LX_Leaf : MonoBehaviour {
    // 关联的词条
    public TimuItem_LX m_timuItem;

    // 左还是右
    public int m_direction;

    // Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void setUnLockState()
    {
        this.GetComponent<Image>().color = Color.white;
    }

    public void setLockState()
    {
        this.GetComponent<Image>().color = Color.gray;
    }

    public void init(TimuItem_LX item, int direction)
    {
        m_timuItem = item;
        m_direction = direction;

        if (m_direction == 0)
        {
            this.gameObject.transform.Find("Text").GetComponent<Text>().text = m_timuItem.m_left;
        }
        else
        {
            this.gameObject.transform.Find("Text").GetComponent<Text>().text = m_timuItem.m_right;
        }

        // 简单修复字体
        if(this.gameObject.transform.Find("Text").GetComponent<Text>().text.Length <= 2)
        {
            // Text of two characters or fewer grows by 10 points, 3 to 5 keep their size, and 6 or
            // more are set to 26.
            this.gameObject.transform.Find("Text").GetComponent<Text>().fontSize += 10;
        }
        else if(this.gameObject.transform.Find("Text").GetComponent<Text>().text.Length > 5)
        {
            this.gameObject.transform.Find("Text").GetComponent<Text>().fontSize = 26;
        }
    }

    public void bomb()
    {
        gameObject.SetActive(false);
    }

    public void OnMouseEnter(UnityEngine.EventSystems.BaseEventData pointData)
    {
        GM_LX.g_currEnterLeaf = gameObject;
    }
    public void OnMouseExit(UnityEngine.EventSystems.BaseEventData pointData)
    {
        // Exit always clears the shared slot, even if another leaf set it.
        GM_LX.g_currEnterLeaf = null;
    }
}
