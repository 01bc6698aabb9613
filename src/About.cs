using UnityEngine;
using UnityEngine.UI;

public class About : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Pads the top menu for the screen, then moves the bottom panel down by half the extra
        // height and grows it by the full amount, so it stays aligned.
        Global.g_adjustMenuByScreen(gameObject.transform.Find("rect/top_Panel"));
        int ret = Global.g_getAdjustMenuByScreen();
        this.gameObject.transform.Find("rect/bottom_Panel").localPosition += new Vector3(0, ret / 2, 0);
        gameObject.transform.Find("rect/bottom_Panel").gameObject.GetComponent<RectTransform>().sizeDelta += new Vector2(0, ret);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void onClose()
    {
        Destroy(gameObject);
    }

    // 加入QQ群
    public void OnAddQQ()
    {
        // Opens the group link in the system browser or app; the window stays open.
        Application.OpenURL("https://jq.qq.com/?_wv=1027&k=GROUP_KEY");
    }
}
