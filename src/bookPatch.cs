/*
 * One tile in the book grid. bindBookItem stores the prize item and writes its name, dimming items
 * not yet collected. Clicking a collected item asks the bookWin under the Canvas to open its
 * detail. Clicking an uncollected one shows a toast naming the chapter level where it can be
 * found.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class bookPatch : MonoBehaviour
{
    Prize_ITEM m_item;
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void setUnFinishState()
    {
        // Keeps the tile's own RGB but sets its alpha to 0.8; the label and icon turn black at the
        // same alpha.
        Color c = gameObject.transform.GetComponent<Image>().color;
        gameObject.transform.GetComponent<Image>().color = new Color(c.r, c.g, c.b, 0.8f);

        c = Color.black;
        gameObject.transform.Find("Text").GetComponent<Text>().color = new Color(c.r, c.g, c.b, 0.8f);
        gameObject.transform.Find("Image").GetComponent<Image>().color = new Color(c.r, c.g, c.b, 0.8f);
        gameObject.transform.Find("Text").GetComponent<Text>().text = m_item.name;
    }
    public void bindBookItem(Prize_ITEM item)
    {
        m_item = item;
        gameObject.transform.Find("Text").GetComponent<Text>().text = m_item.name;
        if (!item.bFinish)
        {
            setUnFinishState();
        }
    }
    public void onClick()
    {
        if(!m_item.bFinish)
        {
            string str = string.Format("没有收集到，去 {0} 找找看", m_item.chapterLevelNum);
            showToast(str);
            return;
        }
        
        GameObject.Find("Canvas/bookWin").GetComponent<bookWin>().showBookDetail(m_item);
    }
    private void showToast(string str)
    {
        Vector3 newVector = new Vector3(0, 0, 0);
        // The toast is parented to the book window's toastPanel, then placed at world x 0, one
        // unit below this tile.
        GameObject toast = Instantiate(Resources.Load("prefabs/toast") as GameObject, newVector, Quaternion.Euler(0, 0, 0), GameObject.Find("Canvas/bookWin/toastPanel").transform);
        toast.transform.position = new Vector3(0, this.gameObject.transform.position.y - 1f, this.gameObject.transform.position.z);
        toast.transform.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
        toast.transform.Find("Text").GetComponent<Text>().color = Color.white;
        toast.GetComponent<ToastHandler>().m_str = str;
        // Floats the toast up 150 local units over 3 seconds.
        toast.transform.DOLocalMoveY(toast.transform.localPosition.y + 150, 3);
    }
}
