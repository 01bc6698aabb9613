using UnityEngine;
using UnityEngine.UI;
public class AlertWin : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void showAgreement()
    {
        // Creates a new agreement window on every call; it is closed only by its own onClose.
        Global.g_createPrefabWnd("AgreementWnd").GetComponent<AgreementWnd>().showAgreementWeb();
    }

    public void showPrivacy()
    {
        // The privacy prefab reuses the AgreementWnd component, so it must carry that script and a
        // child web view.
        Global.g_createPrefabWnd("PrivacyWnd").GetComponent<AgreementWnd>().showPrivacyWeb();
    }

    public void agree()
    {
        // Destroy takes effect at the end of the frame, so the flag update still runs here; the
        // permission coroutine runs on the start screen, which outlives this alert.
        Destroy(this.gameObject);
        UserData.modifyFirstRunFlag();
        GameObject.Find("Canvas").GetComponent<StartScene>().StartCoroutine(Global.g_requestPermission());
    }

    public void disagree()
    {
        // Declining only shows a notice; the alert stays open until the player agrees.
        CommonUI.showMessageBoxSure("如果不同意【用户协议和隐私政策】，将无法使用此APP，敬请见谅。", Global.noHandle);
    }
}
