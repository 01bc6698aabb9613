/*
 * Copies the player's values from UserData into child texts only when updateInfo is called, so
 * later changes show only after another call. Each button opens a new window from prefabs through
 * Global.g_createPrefabWnd, fills it and plays the click sound. onClose destroys this window.
 */
using UnityEngine;
using UnityEngine.UI;

//角色窗口：等级、学识、钱、体力和物品，打开收集品（书籍、成语故事、物品）
public class RoleWindow : MonoBehaviour
{
    public void updateInfo()
    {
        setText("rect/info/titleLevel", UserData.g_titleLevel.ToString());
        setText("rect/info/knum", UserData.g_knum.ToString());
        setText("rect/info/money", Global.g_coinChangeToDisplayTxt(UserData.g_money));
        setText("rect/info/mp", UserData.g_mp.ToString());

        setText("rect/goods/tea/num", UserData.g_teaNum.ToString());
        setText("rect/goods/fu/num", UserData.g_fuNum.ToString());
        setText("rect/goods/sheng/num", UserData.g_shengNum.ToString());
    }

    void setText(string path, string txt)
    {
        // A missing child path or Text component throws NullReferenceException here.
        gameObject.transform.Find(path).GetComponent<Text>().text = txt;
    }

    // 书籍
    public void OnBookBtn()
    {
        Global.g_createPrefabWnd("bookWin").GetComponent<bookWin>().showBookName();
        Global.g_playSound("btn_click");
    }

    // 成语故事
    public void OnCYGSBtn()
    {
        Global.g_createPrefabWnd("cygsWin").GetComponent<cygsWin>().showCYGSName();
        Global.g_playSound("btn_click");
    }

    // 物品
    public void OnGoodsBtn()
    {
        Global.g_createPrefabWnd("goodsWin").GetComponent<goodsWin>().showGoodsName();
        Global.g_playSound("btn_click");
    }

    public void onClose()
    {
        Destroy(gameObject);
    }
}
