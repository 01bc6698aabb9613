using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Answer button that holds one idiom entry and shows its text.
/// </summary>
public class FHL_CY_ANSWER : MonoBehaviour {

    public  CiTiao m_cy;
    // Use this for initialization
    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void setCy(CiTiao cy)
    {
        m_cy = cy;
        gameObject.transform.Find("Text").GetComponent<Text>().text = m_cy.chengyu;
    }
}
