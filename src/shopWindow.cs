using UnityEngine;
using UnityEngine.UI;

//商店窗口：钱和出售的物品（茶、锦囊、人参）
public class shopWindow : MonoBehaviour
{
    //价格，单位是文（游戏里的钱）
    private const int g_teaPrice = 50;
    private const int g_fuPrice = 80;
    private const int g_shengPrice = 100;

    public void init()
    {
        setText("rect/money", Global.g_coinChangeToDisplayTxt(UserData.g_money));

        setText("rect/goods/tea/name", "茶");
        setText("rect/goods/tea/num", UserData.g_teaNum.ToString());
        setText("rect/goods/tea/price", Global.g_coinChangeToDisplayTxt(g_teaPrice));
        setText("rect/goods/fu/name", "锦囊");
        setText("rect/goods/fu/num", UserData.g_fuNum.ToString());
        setText("rect/goods/fu/price", Global.g_coinChangeToDisplayTxt(g_fuPrice));
        setText("rect/goods/sheng/name", "人参");
        setText("rect/goods/sheng/num", UserData.g_shengNum.ToString());
        setText("rect/goods/sheng/price", Global.g_coinChangeToDisplayTxt(g_shengPrice));
    }

    void setText(string path, string txt)
    {
        gameObject.transform.Find(path).GetComponent<Text>().text = txt;
    }

    public void OnBuyTea()
    {
        buyGoods(g_teaPrice, ref UserData.g_teaNum, "tea_num");
    }

    public void OnBuyFu()
    {
        buyGoods(g_fuPrice, ref UserData.g_fuNum, "fu_num");
    }

    public void OnBuySheng()
    {
        buyGoods(g_shengPrice, ref UserData.g_shengNum, "sheng_num");
    }

    //买一个：钱不够就提示，够就扣钱、加物品并保存
    void buyGoods(int price, ref int goodsNum, string prefsKey)
    {
        if (UserData.checkUserMoneyLack(price))
        {
            CommonUI.showMessageBoxSure("你的钱不够了，去游历挣些钱再来吧。", Global.noHandle);
            return;
        }
        UserData.addMoney(-price);
        goodsNum++;
        PlayerPrefs.SetInt(prefsKey, goodsNum);
        Global.g_playSound("get");
        init();
    }

    public void onClose()
    {
        Destroy(gameObject);
    }
}
