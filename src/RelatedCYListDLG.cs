/*
 * Shows the given entries through the DicViewController under rect/list. It lifts the global time
 * pause when destroyed, whether by its close button or otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using ReuseScroller;

//相关成语列表：每个成语一行（DicViewCell），可收藏
public class RelatedCYListDLG : MonoBehaviour
{
    public void displayCyList(List<DicViewItemData> data)
    {
        transform.Find("rect/list").GetComponent<DicViewController>().showData(data);
    }

    //关闭
    public void OnCloseClick()
    {
        Destroy(gameObject);
    }

    //列表不管怎么关掉（关闭按钮或离开场景），都继续计时
    void OnDestroy()
    {
        Global.g_onTimePause = false;
    }
}
