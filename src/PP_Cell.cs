using UnityEngine.UI;
using UnityEngine;

public class PP_Cell : MonoBehaviour
{

  bool m_bIsBiaoDianSymbol;
  public int m_index = -1;
  public string m_fillTxt = "";
  public bool m_bFilled;

	// Use this for initialization
	void Start ()
  {
		
	}
	
	// Update is called once per frame
	void Update ()
  {
		
	}

  /// <summary>
  /// Punctuation cells are filled at creation with their own character, so the player never has to
  /// place them and checkFinish still matches m_sentence.
  /// </summary>
  public void init(bool bIsBiaoDianSymbol, string txt,int index)
  {
    m_bIsBiaoDianSymbol = bIsBiaoDianSymbol;
    if (m_bIsBiaoDianSymbol)
    {
      gameObject.transform.Find("Text").GetComponent<Text>().text = txt;
      m_bFilled = true;
      m_fillTxt = txt;
    }
    m_index = index;

  }

  /// <summary>
  /// The cell's displayed text is left alone. Only the fill state is cleared.
  /// </summary>
  public void resetFill()
  {
    m_bFilled = false;
    m_fillTxt = "";
  }

  public void setFill(string str)
  {
    m_bFilled = true;
    m_fillTxt = str;
  }

  /// <summary>
  /// Shows the placed text only on demand, which GM_PP does at finish time.
  /// </summary>
  public void displayTxt()
  {
    gameObject.transform.Find("Text").GetComponent<Text>().text = m_fillTxt;
  }

  public void setDragCanPut()
  {
    gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/pp/cell_sel");
  }

  public void setDragCanntPut()
  {
    gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/pp/cell_fail");
  }

  public void cancelDragSel()
  {
    gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/pp/cell");
  }
}
