/*
 * Shows a modal message with either one confirm button or a yes/no pair, and runs the caller's
 * callback when a button is pressed. The show methods put the text into the dialog and turn on the
 * needed buttons. They also keep the callbacks in fields, which each click method reads after it
 * destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class MessageBox : MonoBehaviour
{
    MessageBoxHandler m_sureHandler;
    MessageBoxHandler m_yesHandler;
    MessageBoxHandler m_noHandler;

    /// <summary>
    /// Only the sure button is activated here, so only sureClick should be wired to fire
    /// afterwards.
    /// </summary>
    public void showSure(string txt, MessageBoxHandler sureHandler)
    {
        m_sureHandler = sureHandler;
        gameObject.transform.Find("win/Text").GetComponent<Text>().text = txt;
        gameObject.transform.Find("win/sureBtn").gameObject.SetActive(true);
    }

    public void showYesOrNo(string message, MessageBoxHandler yesHandler, MessageBoxHandler noHandler)
    {
        m_yesHandler = yesHandler;
        m_noHandler = noHandler;

        gameObject.transform.Find("win/Text").GetComponent<Text>().text = message;
        gameObject.transform.Find("win/yesBtn").gameObject.SetActive(true);
        gameObject.transform.Find("win/noBtn").gameObject.SetActive(true);
    }

    public void sureClick()
    {
        // Destroy is deferred until the end of the frame, so the callback still runs and may open
        // another dialog.
        Destroy(this.gameObject);
        m_sureHandler();
    }

    public void yesBtnClick()
    {
        Destroy(this.gameObject);
        m_yesHandler();
    }

    public void noBtnClick()
    {
        Destroy(this.gameObject);
        m_noHandler();
    }

    void Start()
    {

    }
    void Update()
    {

    }
}
