/*
 * A treasure icon that drops onto a game object, rides on it for a while and then disappears.
 * startBindToObject animates it into place and then starts a once-per-second OnTime timer. OnTime
 * makes it shake and, after 10 seconds, unbinds it. picked collects it into the caller's prize
 * list and flies it to the title bar. Both unbind and picked tell the current scene's game manager
 * to remove it.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Treasure : MonoBehaviour
{
    public bool m_bAppear;
    int m_second;
    public GameObject m_bind_object;

    public string m_prizeCode;
    // Use this for initialization
    void Start()
    {
        this.transform.Find("shine").eulerAngles = Vector3.zero;
        // The shine turns 270° each second, adding to its current angle, and loops forever.
        this.transform.Find("shine").DOLocalRotate(new Vector3(0, 0, 270), 1.0f).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTime()
    {
        m_second += 1;
        // With the timer starting from 0 at bind, the icon shakes at second 8 and unbinds at
        // second 10.
        if (m_second % 8 == 0)
        {
            shake();
        }
        if (m_second >= 10)
        {
            startUnbind();
        }
    }

    public void initPrizeCode(string code)
    {
        m_prizeCode = code;
        if (m_prizeCode.Contains("cygs"))
        {
            gameObject.transform.Find("box").GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/ui/cygs"); ;
        }
        else if (m_prizeCode.Contains("goods"))
        {
            gameObject.transform.Find("box").GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/ui/good"); ;
        }
        else if (m_prizeCode.Contains("people"))
        {
            gameObject.transform.Find("box").GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/ui/people_card"); ;
        }
        else if (m_prizeCode.Contains("book"))
        {
            gameObject.transform.Find("box").GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/ui/book"); ;
        }
    }

    public void startBindToObject(GameObject obj, float xoffset, float yOffset = 0 )
    {
        if (obj == null)
            return;
        gameObject.SetActive(true);
        // Starts 5 units above the target and falls to it over 1 s. Only when the fall ends does
        // it become the target's child and start its timer.
        gameObject.transform.position = obj.transform.position + new Vector3(xoffset, 5 + yOffset, 0);
        gameObject.transform.DOMove(obj.transform.position + new Vector3(xoffset, yOffset, -0), 1.0f).OnComplete(()=>
        {
            bindToObject(obj);
            gameObject.transform.SetAsFirstSibling();
        });
    }

    void bindToObject(GameObject obj)
    {
        m_bind_object = obj;
        // Parenting to the target makes the icon move with that object.
        gameObject.transform.parent = m_bind_object.transform;

        m_second = 0;
        m_bAppear = true;
        InvokeRepeating("OnTime", 0, 1.0f);
    }

    public void shake()
    {
        gameObject.transform.DOLocalJump(transform.localPosition, 20, 2, 1.0f, true);
    }

    public void startUnbind()
    {
        unbind();
    }

    public void unbind()
    {
        m_bind_object = null;
        m_bAppear = false;
        m_second = 0;
        CancelInvoke("OnTime");
        // The icon is moved off-screen rather than destroyed, and only the scenes gm_pd, gm_lx and
        // gm_hsjl are notified.
        gameObject.transform.localPosition = Global.FAR_AWAY;

        if (SceneManager.GetActiveScene().name == "gm_pd")
        {
            GameObject.Find("Canvas").GetComponent<GM_PD>().removeTreasure(gameObject);
        }
        else if (SceneManager.GetActiveScene().name == "gm_lx")
        {
            GameObject.Find("Canvas").GetComponent<GM_LX>().removeTreasure(gameObject);
        }
        else if (SceneManager.GetActiveScene().name == "gm_hsjl")
        {
            GameObject.Find("Canvas").GetComponent<GM_HSJL>().removeTreasure(gameObject);
        }
    }

    public void picked(ref List<string> prizeList, Transform parentObj)
    {
        // Stops the timer first, so a picked treasure cannot later unbind itself.
        CancelInvoke("OnTime");

        m_bAppear = false;
        gameObject.transform.parent = parentObj;
        gameObject.transform.SetAsLastSibling();

        prizeList.Add(m_prizeCode);

        int prizeIndex = prizeList.Count - 1;
        Vector3 endPos = Vector3.zero;

        if (SceneManager.GetActiveScene().name == "gm_pd")
        {
            // Each new prize takes the next slot beside the title button. For index 2 the x offset
            // is 2 × 0.8 − 3 = −1.4. In scenes other than gm_pd and gm_lx, endPos stays at
            // Vector3.zero.
            endPos = GameObject.Find("Canvas/title_panel/fuBtn").transform.position + new Vector3(prizeIndex * 0.8f - 3, 0, 0);
        }
        else if (SceneManager.GetActiveScene().name == "gm_lx")
        {
            endPos = GameObject.Find("Canvas/Image/titlePanel/fuBtn").transform.position + new Vector3(prizeIndex * 0.8f - 3, 0, 0);
        }
        gameObject.transform.DOMove(endPos, 1.0f);
        gameObject.transform.Find("shine").gameObject.SetActive(false);
        gameObject.transform.DOScale(0.7f, 1.0f);

        Global.g_playSound("pick");

        // Unlike unbind, this notifies only gm_pd and gm_lx.
        if (SceneManager.GetActiveScene().name == "gm_pd")
        {
            GameObject.Find("Canvas").GetComponent<GM_PD>().removeTreasure(gameObject);
        }
        else if (SceneManager.GetActiveScene().name == "gm_lx")
        {
            GameObject.Find("Canvas").GetComponent<GM_LX>().removeTreasure(gameObject);
        }
    }
}
