using UnityEngine;
using UnityEngine.UI;

//角色窗口：等级、学识、钱、体力和物品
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
        gameObject.transform.Find(path).GetComponent<Text>().text = txt;
    }

    public void onClose()
    {
        Destroy(gameObject);
    }
}
