using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

//反馈服务器：把反馈信息 POST 给服务器的 php 页面
public class phpMySQL : MonoBehaviour
{
    //服务器地址：环境变量 FEEDBACK_URL，没有就用本机的反馈服务（stubs/FeedbackServer）
    private const string g_defaultFeedbackUrl = "http://127.0.0.1:8642/feedback.php";

    public IEnumerator submit_feedback(string contact, string message)
    {
        string url = Environment.GetEnvironmentVariable("FEEDBACK_URL");
        if (string.IsNullOrEmpty(url))
        {
            url = g_defaultFeedbackUrl;
        }

        WWWForm form = new WWWForm();
        form.AddField("contact", contact);
        form.AddField("message", message);

        UnityWebRequest www = UnityWebRequest.Post(url, form);
        yield return www.SendWebRequest();

        if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.Log("submit_feedback: " + www.error);
        }
        else
        {
            Debug.Log("submit_feedback: " + www.downloadHandler.text);
        }
    }
}
