/*
 * Plays a list of dialog entries on a UI panel, typing each entry's text with a DOTween tween and
 * swapping sprites loaded from Resources. show stores the data and finish callback, then displays
 * the first entry. Each nextClick either completes the running typing tween, shows the next entry,
 * or, after the last, destroys the panel and calls the callback; skip ends the same way at any
 * time.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoryDLG : MonoBehaviour
{
    public StoryDLG_Data m_dlgData;

    /// <summary>
    /// Index of the next entry to display, incremented right after each displayDialog call.
    /// </summary>
    int mIndex;
    /// <summary>
    /// The current typing tween, which nextClick checks to choose between finishing the text and
    /// advancing.
    /// </summary>
    Tweener mTypeTween;

    public FinishHandler m_finishHandler;

    // Use this for initialization
    void Start()
    {
        Global.g_adjustMenuByScreen(gameObject.transform.Find("skipBtn"));
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void show(StoryDLG_Data data, FinishHandler handler)
    {
        m_finishHandler = handler;

        m_dlgData = data;
        {
            if (data.m_dialogList.Count > 0)
            {
                displayDialog(mIndex++);
            }
        }
    }

    public void nextClick()
    {
        if (mTypeTween.IsActive())
        {
            // Killing with completion jumps the text to its full content, so a click during typing
            // reveals the line instead of skipping it.
            mTypeTween.Kill(true);
        }
        else if (mIndex < m_dlgData.m_dialogList.Count)
        {
            displayDialog(mIndex++);
        }
        else
        {
            transform.localPosition = new Vector3(1500f, 0f);
            Destroy(gameObject);
            // Unity defers Destroy to the end of the frame, so the callback still runs while this
            // object exists.
            m_finishHandler();
        }
    }

    private string findNpcPicPathByName(string name)
    {
        return "pic/npc/"+name;
    }

    private void displayDialog(int index)
    {
        {
            GameObject dialogText = transform.Find("rect/dialog/Text").gameObject;
            dialogText.GetComponent<Text>().text = "";
            // Typing duration grows with length: a 30-character line takes 3 seconds, about ten
            // characters per second.
            float gap = m_dlgData.m_dialogList[index].m_content.Length / 10f;
            mTypeTween = dialogText.GetComponent<Text>().DOText(m_dlgData.m_dialogList[index].m_content, gap);
        }

        // An empty path leaves the previously shown sprite in place.
        if (m_dlgData.m_dialogList[index].m_picPath != "")
        {
            transform.Find("rect/des_pic").GetComponent<Image>().overrideSprite = Resources.Load(m_dlgData.m_dialogList[index].m_picPath, typeof(Sprite)) as Sprite;
        }

        if (m_dlgData.m_dialogList[index].m_npcName != "")
        {
            // A name such as "teacher_X" shows the shared "teacher" portrait with the label "X";
            // other names load their own portrait and hide the label.
            if (!m_dlgData.m_dialogList[index].m_npcName.StartsWith("teacher_"))
            {
                transform.Find("rect/npc/Text").gameObject.SetActive(false);
                transform.Find("rect/npc").GetComponent<Image>().overrideSprite = Resources.Load(findNpcPicPathByName(m_dlgData.m_dialogList[index].m_npcName), typeof(Sprite)) as Sprite;
            }
            else
            {
                transform.Find("rect/npc").GetComponent<Image>().overrideSprite = Resources.Load(findNpcPicPathByName("teacher"), typeof(Sprite)) as Sprite;
                string realName=m_dlgData.m_dialogList[index].m_npcName.Remove(0, "teacher_".Length);

                transform.Find("rect/npc/Text").gameObject.SetActive(true);
                transform.Find("rect/npc/Text").GetComponent<Text>().text = realName;
            }
        }

        if (m_dlgData.m_dialogList[index].m_imgPath != "")
        {
            transform.Find("rect/img").gameObject.SetActive(true);
            transform.Find("rect/img").GetComponent<Image>().overrideSprite = Resources.Load(m_dlgData.m_dialogList[index].m_imgPath, typeof(Sprite)) as Sprite;
        }
        else
        {
            transform.Find("rect/img").gameObject.SetActive(false);
        }
    }

    public void skip()
    {
        transform.localPosition = new Vector3(1500f, 0f);
        Destroy(gameObject);
        m_finishHandler();
    }
}
