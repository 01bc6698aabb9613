/*
 * Static helpers that pop the MessageBox prefab over the scene's Canvas, with either one confirm
 * button or a yes/no pair, and pass the message and handlers to its MessageBox component.
 */
using UnityEngine;

public class CommonUI
{    
    public static void showMessageBoxSure(string message, MessageBoxHandler sureHandler)
    {
        GameObject box = GameObject.Instantiate(Resources.Load("prefabs/MessageBox") as GameObject);
        // Assigning parent keeps the world transform, so the next lines reset scale and local
        // position to centre the box at its prefab size.
        box.transform.parent = GameObject.Find("Canvas").transform;
        box.transform.localScale = Vector3.one;
        box.transform.localPosition = new Vector3(0, 0, 0);
        box.name = "MessageBox";
        box.GetComponent<MessageBox>().showSure(message, sureHandler);
    }

    public static void showMessageBoxYesOrNo(string message, MessageBoxHandler yesHandler, MessageBoxHandler noHandler)
    {
        GameObject box = GameObject.Instantiate(Resources.Load("prefabs/MessageBox") as GameObject);
        box.transform.parent = GameObject.Find("Canvas").transform;
        box.transform.localScale = Vector3.one;
        box.transform.localPosition = new Vector3(0, 0, 0);
        box.name = "MessageBox";
        box.GetComponent<MessageBox>().showYesOrNo(message, yesHandler, noHandler);
    }
}
