/*
 * Represents one grid cell. It keeps its answer character and the character it shows, and links to
 * the words it belongs to and to the option placed in it. A click focuses the cell and clears its
 * option, while bindOpt fills it and finishes any word it completes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HSJL_Box : MonoBehaviour
{

    public string m_txt;
    public string m_disTxt;
    /// <summary>
    /// True for given characters and for cells whose word is finished; such cells ignore clicks.
    /// </summary>
    public bool m_bOK;
    public List<HSJL_ChengYu> m_chengyuList = new List<HSJL_ChengYu>();
    public HSJL_OptBox m_relatedOpt;

    void Start()
    {
    }

    void Update()
    {
    }

    public void setFinishState()
    {
        m_bOK = true;

        GetComponent<Image>().color = Color.green;
    }

    public void setFocusState()
    {
        HSJL_Box lastFocus = GameObject.Find("Canvas").GetComponent<GM_HSJL>().m_focusBox;
        // A previous focus that is already OK keeps its green colour.
        if (lastFocus && (lastFocus.m_bOK == false))
        {
            lastFocus.GetComponent<Image>().color = Color.white;
        }

        GetComponent<Image>().color = Color.yellow;
        GameObject.Find("Canvas").GetComponent<GM_HSJL>().m_focusBox = this;
    }

    public void myInit(string txt, bool bVisiable)
    {
        m_txt = txt;


        if (bVisiable)
        {
            m_bOK = true;
        }
        else
        {
            m_bOK = false;
        }

        // Given characters are shown in grey. Hidden ones start blank, and autoNextFocus treats
        // blank as empty.
        if (m_bOK == true)
        {
            gameObject.transform.Find("Text").GetComponent<Text>().color = Color.gray;
            m_disTxt = m_txt;
        }
        else
        {
            m_disTxt = "";
        }
        gameObject.transform.Find("Text").GetComponent<Text>().text = m_disTxt;
    }

    private void updateTxt(string str)
    {
        m_disTxt = str;
        gameObject.transform.Find("Text").GetComponent<Text>().text = m_disTxt;
    }

    public void bindToChengYu(HSJL_ChengYu cy)
    {
        // Links both ways, so a crossing cell ends up listed in two words.
        m_chengyuList.Add(cy);
        cy.objList.Add(this.gameObject);
    }

    public void onClick()
    {
        if (m_bOK == false)
        {
            setFocusState();
            //取消关联当前焦点框的已选选项
            if (m_relatedOpt)
            {
                unbindOpt();
            }
        }
    }

    public bool bindOpt(HSJL_OptBox opt)
    {
        // An option already placed here is returned to the pool before the new one is hidden.
        if (m_relatedOpt)
        {
            unbindOpt();
        }

        m_relatedOpt = opt;
        m_relatedOpt.gameObject.SetActive(false);
        updateTxt(m_relatedOpt.m_txt);

        bool bFinish = false;
        // A crossing cell can complete two words at once, and each completed word gets its own
        // finish animation.
        for (int i = 0; i < m_chengyuList.Count; i++)
        {
            if (m_chengyuList[i].checkFinish())
            {
                bFinish = true;
                StartCoroutine(m_chengyuList[i].setFinishState());
            }
        }
        if (bFinish == true)
        {
            GameObject.Find("Canvas").GetComponent<GM_HSJL>().checkFinish();
        }
        return bFinish;
    }

    public void unbindOpt()
    {
        // This needs m_relatedOpt to be set.
        m_relatedOpt.gameObject.SetActive(true);
        m_relatedOpt = null;
        updateTxt("");
    }
}
