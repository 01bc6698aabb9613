using UnityEngine;
using UnityEngine.UI;

//提示条：显示 m_str，过一会儿自己消失
public class ToastHandler : MonoBehaviour
{
    public string m_str;

    void Start()
    {
        gameObject.transform.Find("Text").GetComponent<Text>().text = m_str;
        // 调用者让它 3 秒内往上飘，飘完就删掉
        Destroy(gameObject, 3.0f);
    }
}
