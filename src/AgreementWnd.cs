/*
 * Window that shows the agreement or privacy page in an embedded UniWebView. Callers create the
 * prefab and then call one of the show methods, which loads a fixed page into the rect/UniWebView
 * child and makes it visible; Start separately fits the panels to the screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class AgreementWnd : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Global.g_adjustMenuByScreen(gameObject.transform.Find("rect/top_Panel"));
        int ret = Global.g_getAdjustMenuByScreen();
        // Shifting up by half the extra height while growing by all of it leaves the bottom edge
        // in place if the panel's pivot is centred. For example, ret = 80 gives a 40 shift and 80
        // more height; ret / 2 is integer division.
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

    public void showAgreementWeb()
    {
        gameObject.transform.Find("rect/UniWebView").GetComponent<UniWebView>().Load("http://www.app-site.example/agreement.html");
        gameObject.transform.Find("rect/UniWebView").GetComponent<UniWebView>().Show();
    }

    public void showPrivacyWeb()
    {
        gameObject.transform.Find("rect/UniWebView").GetComponent<UniWebView>().Load("http://www.app-site.example/privacy.html");
        gameObject.transform.Find("rect/UniWebView").GetComponent<UniWebView>().Show();
    }

}
