/*
 * A clickable option sprite placed along a shared path. Clicking it passes the object to the game
 * manager twice: first through setBullet, then as the selected option. UpdateBall moves it to the
 * point of g_optPath given by processIndex. setIsWanYong sets the flag and swaps the sprite for
 * one loaded from Resources.
 */
using UnityEngine;

public class BoxOpt : MonoBehaviour
{
    private GameObject m_gm;
    public bool m_bFinish;
    public bool m_bWanYong;

    private void OnMouseDown()
    {
        // Both calls go through the manager stored in GameHome, so SetGameManager must have run
        // before any click.
        GameHome.GameManager.setBullet(this, true);
        GameHome.GameManager.setSelectOptBall(this);
    }
    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void setIsWanYong()
    {
        m_bWanYong = true;
        gameObject.transform.GetComponent<SpriteRenderer>().sprite =
            Resources.Load<Sprite>("pic/jl/qiu_wanyong");
    }

    public void UpdateBall()
    {
        // processIndex is used as the position along g_optPath, so SetOptPath must have run before
        // this call.
        transform.localPosition = GameHome.g_optPath.GetPoint(processIndex);
    }

    public void JumpAction()
    {
    }

    public float processIndex { get; set; }

    public void setMyActive(bool b)
    {
        transform.gameObject.SetActive(b);
    }

    public bool getMyActiveState()
    {
        return transform.gameObject.activeSelf;
    }

    public void init(string picName, string txt)
    {
    }

    public void setPic(string s)
    {
    }

    public void setDisplayText(string s)
    {
    }

    public string getText()
    {
        // Transform.Find returns null when there is no child named "cy", so this line throws in
        // that case.
        return transform.Find("cy").GetComponent<TextMesh>().text;
    }
}
