/*
 * Option button of the quiz: a click hands its own object name, item1 to item4, to
 * GM_QUIZ.checkAnswer, and the mode methods tint its Image for tip, right, wrong or normal.
 */
using UnityEngine;
using UnityEngine.UI;

public class QUIZ_OptBtn : MonoBehaviour {

	// Use this for initialization
	void Start () {

    }
	
	// Update is called once per frame
	void Update () {
	}

	public void handleClick()
	{
		string btnName = gameObject.name;
		GameObject canvasObj = GameObject.Find ("Canvas");
		GM_QUIZ quiz_gm = canvasObj.GetComponent<GM_QUIZ> ();
		// Started on this button, so the coroutine stops if the button is deactivated.
		StartCoroutine (quiz_gm.checkAnswer (btnName));
    }
	public void changetoTipMode()
	{
		gameObject.transform.GetComponent<Image> ().color = Color.yellow;
    }
	public void changetoRightMode()
	{
		gameObject.transform.GetComponent<Image> ().color = Color.green;
    }
	public void changetoFalseMode()
	{
		gameObject.transform.GetComponent<Image> ().color = Color.gray;
    }
	public void changetoNormalMode()
	{
		gameObject.transform.GetComponent<Image> ().color = Color.white;
	}
}
