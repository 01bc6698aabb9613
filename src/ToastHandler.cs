using UnityEngine;
using UnityEngine.UI;

//提示文字：显示 m_str，过一会儿消失
public class ToastHandler : MonoBehaviour
{
    public string m_str = "";

    void Start()
    {
        transform.Find("Text").GetComponent<Text>().text = m_str;
        Destroy(gameObject, 3.0f);
    }
}
