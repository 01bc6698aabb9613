/*
 * showData keeps the given list itself, not a copy, and destroys all current rows. It then creates
 * one cell per entry from prefabs/DicViewCell, named item0, item1 and so on, each reading its
 * entry from m_data by index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ReuseScroller
{
    //成语列表：每个成语一行（DicViewCell）
    public class DicViewController : MonoBehaviour
    {
        public List<DicViewItemData> m_data = new List<DicViewItemData>();

        public void showData(List<DicViewItemData> data)
        {
            m_data = data;

            Global.DestroyChildren(gameObject.transform);
            GameObject cell = Resources.Load("prefabs/DicViewCell") as GameObject;
            for (int i = 0; i < m_data.Count; i++)
            {
                GameObject item = Instantiate(cell, gameObject.transform, false);
                item.name = "item" + i;
                item.GetComponent<DicViewCell>().UpdateContent(this, i);
            }
        }
    }
}
