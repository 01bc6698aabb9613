/*
 * Detail window for one dictionary entry. Start fits the panels to the screen, and showDetail,
 * which the list window calls right after creating this window, looks the entry up and fills six
 * labels.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class DictionaryDetailWin : MonoBehaviour
{
    /// <summary>
    /// Labels written by showDetail; the last four of them get a caption prefix.
    /// </summary>
    public Text mCyName;
    public Text mPinyin;
    public Text mExplain;
    public Text mChuchu;
    public Text mJinyi;
    public Text mFanyi;

    // Start is called before the first frame update
    void Start()
    {
        Global.g_adjustMenuByScreen(gameObject.transform.Find("rect/top_Panel"));
        int ret = Global.g_getAdjustMenuByScreen();
        this.gameObject.transform.Find("rect/bottom_Panel").localPosition += new Vector3(0, ret / 2, 0);
        gameObject.transform.Find("rect/bottom_Panel").gameObject.GetComponent<RectTransform>().sizeDelta += new Vector2(0, ret);
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    public void showDetail(string cyName)
    {        
        CiTiao ciTiao = DBHandler.searchCiTiaoDetail(cyName);

        mCyName.text = ciTiao.chengyu;
        mPinyin.text = ciTiao.pinyin;
        // The caption uses a Unity rich-text colour tag, so only the caption renders grey and the
        // looked-up text keeps the label's own colour.
        mExplain.text = "<color=#787878>释义：</color>" + ciTiao.mean;
        mChuchu.text = "<color=#787878>出处：</color>" + ciTiao.chuchu;
        mJinyi.text = "<color=#787878>近义词：</color>" + ciTiao.jinyici;
        mFanyi.text = "<color=#787878>反义词：</color>" + ciTiao.fanyici;
    }

    public void CloseWin()
    {
        Destroy(this.gameObject);
    }
}
