using UnityEngine;
using UnityEngine.UI;

//商店窗口：钱和出售的物品（茶、锦囊、人参）
public class shopWindow : MonoBehaviour
{
    public void init()
    {
        setText("rect/money", Global.g_coinChangeToDisplayTxt(UserData.g_money));

        setText("rect/goods/tea/name", "茶");
        setText("rect/goods/tea/num", UserData.g_teaNum.ToString());
        setText("rect/goods/fu/name", "锦囊");
        setText("rect/goods/fu/num", UserData.g_fuNum.ToString());
        setText("rect/goods/sheng/name", "人参");
        setText("rect/goods/sheng/num", UserData.g_shengNum.ToString());
    }

    void setText(string path, string txt)
    {
        gameObject.transform.Find(path).GetComponent<Text>().text = txt;
    }

    public void onClose()
    {
        Destroy(gameObject);
    }
}
