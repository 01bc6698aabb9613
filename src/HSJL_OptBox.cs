/*
 * Option button with a text label. myInit sets the label. A click binds the option to the focus
 * box in GM_HSJL and then calls autoNextFocus. bindToBox records the box that holds it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HSJL_OptBox : MonoBehaviour
{
    public string m_txt;
    public HSJL_Box m_bindBox;


    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void myInit(string txt)
    {
        m_txt = txt;

        gameObject.transform.Find("Text").GetComponent<Text>().text = m_txt;
    }

    public void onClick()
    {
        // Binding runs before autoNextFocus, so it targets the box focused at the moment of the
        // click.
        GameObject.Find("Canvas").GetComponent<GM_HSJL>().bindOptToFocusBox(this);
        GameObject.Find("Canvas").GetComponent<GM_HSJL>().autoNextFocus();
    }

    public void bindToBox(HSJL_Box box)
    {
        m_bindBox = box;
    }
}
