/*
 * Feedback form. OnSend runs sendMessage as a coroutine, which reads the contact and message
 * fields and rejects an empty message with a notice. Otherwise it waits for the phpMySQL component
 * on the same object to submit both fields and then shows a thank-you box.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Feedback : MonoBehaviour
{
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

    /// <summary>
    /// Empty handler for the confirm button of both notice boxes.
    /// </summary>
    private void OkCallBack()
    {

    }
    public IEnumerator sendMessage()
    {
        string contact = gameObject.transform.Find("rect/bottom_Panel/contactInput/Text").GetComponent<Text>().text.Trim();
        string message = gameObject.transform.Find("rect/bottom_Panel/messageInput/Text").GetComponent<Text>().text.Trim();
        // Only the message is required, and a message of spaces counts as empty after Trim; the
        // contact may be blank.
        if (message == "")
        {
            CommonUI.showMessageBoxSure("反馈信息不能为空。", OkCallBack);
        }
        else
        {
            // Yielding on the nested coroutine delays the thank-you box until the submit coroutine
            // has finished.
            yield return StartCoroutine(gameObject.GetComponent<phpMySQL>().submit_feedback(contact, message));

            CommonUI.showMessageBoxSure("谢谢您的反馈，我们会认真对待您的意见，必要时我们会与您联系。", OkCallBack);
        }
    }

    public void OnSend()
    {
        StartCoroutine(sendMessage());
    }

    public void OnClose()
    {
        Destroy(gameObject);
    }
}
