using UnityEngine;
using UnityEngine.UI;

//人物详情窗口：标题是人物名，内容是相关成语和介绍
public class peopleDetail : MonoBehaviour
{
    void Start()
    {
        Global.g_adjustMenuByScreen(gameObject.transform.Find("rect/top_Panel"));
        int ret = Global.g_getAdjustMenuByScreen();
        this.gameObject.transform.Find("rect/bottom_Panel").localPosition += new Vector3(0, ret / 2, 0);
        gameObject.transform.Find("rect/bottom_Panel").gameObject.GetComponent<RectTransform>().sizeDelta += new Vector2(0, ret);
    }

    public void init(string name, string review)
    {
        transform.Find("rect/bottom_Panel/Panel/content").GetComponent<Text>().text = review;
        transform.Find("rect/bottom_Panel/title").GetComponent<Text>().text = name;
    }

    public void rtnClick()
    {
        Destroy(gameObject);
    }
}
