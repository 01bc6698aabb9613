/*
 * An icon for one collected prize. init picks its sprite from the prize code, and a click opens
 * the matching detail window. When it was created with bAddKNum, the first click also grants one
 * knowledge point and shows a floating toast.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class PrizeItem : MonoBehaviour
{
    string m_prizeCode;
    /// <summary>
    /// One-shot flag: cleared after the first click that grants the extra point.
    /// </summary>
    bool m_bAddKNum;
    void Start()
    {
    }

    void Update()
    {
    }

    public void init(string prizeCode, bool bAddKNum = false)
    {
        m_prizeCode = prizeCode;
        m_bAddKNum = bAddKNum;
        // Matching follows the same substring order as the other prize icons, and a code that
        // matches none of them keeps the prefab's sprite.
        if (m_prizeCode.Contains("cygs"))
        {
            gameObject.transform.Find("prize").GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/ui/cygs"); ;
        }
        else if (m_prizeCode.Contains("goods"))
        {
            gameObject.transform.Find("prize").GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/ui/good"); ;
        }
        else if (m_prizeCode.Contains("people"))
        {
            gameObject.transform.Find("prize").GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/ui/people_card"); ;
        }
        else if (m_prizeCode.Contains("book"))
        {
            gameObject.transform.Find("prize").GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/ui/book"); ;
        }
    }

    // toast共用

    void showToast(string str)
    {
        // Raises the toast panel above its siblings so the toast is drawn on top. The toast then
        // drifts up 150 units over 3 s.
        GameObject.Find("Canvas/toastPanel").transform.SetAsLastSibling();

        Vector3 pos = new Vector3(0f, 2.4f, 0);
        GameObject goToast = GameObject.Instantiate(Resources.Load("prefabs/toast"), pos, Quaternion.Euler(0, 0, 0), GameObject.Find("Canvas/toastPanel").transform) as GameObject;
        goToast.GetComponent<ToastHandler>().m_str = str;
        goToast.transform.DOLocalMoveY(goToast.transform.localPosition.y + 150, 3.0f);
    }
    public void OnClickPrize()
    {
        // The code needs at least one underscore, and the part after the first one is the record
        // id. For example, "goods_12" gives rawId "12".
        string[] strArray = m_prizeCode.Split('_');
        string rawId = strArray[1];
        if (m_prizeCode.Contains("cygs"))
        {
            string detail = DBHandler.getCYGSDetail(rawId);
            // 加换行
            detail = "\r\n" + detail;
            Global.g_createPrefabWnd("cygsDetailWin").GetComponent<cygsDetail>().init(rawId, detail);
        }
        else if (m_prizeCode.Contains("goods"))
        {
            string detail = DBHandler.getGoodsDetail(rawId);
            detail = "\r\n" + detail;
            Global.g_createPrefabWnd("goodsDetail").GetComponent<goodsDetail>().init(rawId, detail);
        }
        else if (m_prizeCode.Contains("people"))
        {
            string detail = DBHandler.getPeopleDetail(rawId);
            detail = "\r\n" + detail;
            Global.g_createPrefabWnd("peopleDetail").GetComponent<peopleDetail>().init(rawId, detail);
        }
        else if (m_prizeCode.Contains("book"))
        {
            string detail = DBHandler.getBookDetail(rawId);
            detail = "\r\n" + detail;
            Global.g_createPrefabWnd("bookDetail").GetComponent<bookDetail>().init(rawId, detail);
        }

        if (m_bAddKNum)
        {
            UserData.addKnum(1);
            showToast("通过鉴赏物品，你的学识额外增加 1 点。");
            m_bAddKNum = false;
        }
    }
}
