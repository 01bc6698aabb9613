/*
 * Window that shows one goods item's name and text. The caller creates it and calls init, and
 * Start fits the top and bottom panels to the screen.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using DG.Tweening;

public class goodsDetail : MonoBehaviour
{
    void Start()
    {
        Global.g_adjustMenuByScreen(gameObject.transform.Find("rect/top_Panel"));
        int ret = Global.g_getAdjustMenuByScreen();
        this.gameObject.transform.Find("rect/bottom_Panel").localPosition += new Vector3(0, ret / 2, 0);
        gameObject.transform.Find("rect/bottom_Panel").gameObject.GetComponent<RectTransform>().sizeDelta += new Vector2(0, ret);
    }

    /// <summary>
    /// This can run before Start, because the creator calls it straight after instantiating the
    /// window. It only writes text, so the order does not matter.
    /// </summary>
    public void init(string name, string review)
    {
        transform.Find("rect/bottom_Panel/Panel/content").GetComponent<Text>().text = review;
        transform.Find("rect/bottom_Panel/title").GetComponent<Text>().text = name;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void rtnClick()
    {
        Destroy(gameObject);
    }
}
