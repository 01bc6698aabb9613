/*
 * Holds the player's settings, items, coins and chapter progress as static fields. readData loads
 * them from PlayerPrefs and writeData writes them all back. readData supplies a default for any
 * key never stored, so a fresh install starts with sound and music on, 100 coins, 2 of each item,
 * a chapter 1 count of 1 and 0 for the other chapters. addMoney, addKnum and checkEnableNextLevel
 * each save only their own key, while loseMoneyAndGoods saves everything. Prize records and data
 * wiping also go through UserDBHandler.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;


[Serializable]
public class UserData
{
    //用户信息
    public static bool g_music;
    public static bool g_sound;
    public static MyLanguageType g_languageType;

    public static int g_titleLevel;
    /// <summary>
    /// The time budget in seconds for a round; GM_HSJL counts down from it.
    /// </summary>
    public static int g_mp;
    public static int g_hp;//暂用
    public static int g_knum;
    public static int g_money;


    public static int g_fuNum;//福利
    public static int g_teaNum;
    public static int g_shengNum;

    public static void readData()
    {
        if (PlayerPrefs.GetInt("sound", 1) == 1)
        {
            g_sound = true;
        }
        else
        {
            g_sound = false;
        }

        if (PlayerPrefs.GetInt("music", 1) == 1)
        {
            g_music = true;
        }
        else
        {
            g_music = false;
        }

        if (PlayerPrefs.GetInt("firstRun", 1) == 1)
        {
            g_bFirstRun = true;
        }
        else
        {
            g_bFirstRun = false;
        }

        // An unset key reads as an empty string, so Global.g_getCurrLanguageType decides the
        // language until a choice is saved.
        string language = PlayerPrefs.GetString("language");
        if (language == "CH")
        {
            g_languageType = MyLanguageType.LAN_TYPE_CH;
        }
        else if (language == "CH_TR")
        {
            g_languageType = MyLanguageType.LAN_TYPE_CH_TR;
        }
        else
        {
            g_languageType = Global.g_getCurrLanguageType();
        }

        g_titleLevel = PlayerPrefs.GetInt("role_titleLevel", 1);
        // These defaults apply only when the key has never been stored.
        g_mp = PlayerPrefs.GetInt("role_mp", 100);
        g_hp = PlayerPrefs.GetInt("role_hp", 3);
        g_knum = PlayerPrefs.GetInt("role_knum", 1);
        g_money = PlayerPrefs.GetInt("role_money", 100);

        g_teaNum = PlayerPrefs.GetInt("tea_num", 2);
        g_fuNum = PlayerPrefs.GetInt("fu_num", 2);
        g_shengNum = PlayerPrefs.GetInt("sheng_num", 2);


        g_chapter1_enableNum = PlayerPrefs.GetInt("chapter1_enableNum", 1);
        g_chapter2_enableNum = PlayerPrefs.GetInt("chapter2_enableNum", 0);
        g_chapter3_enableNum = PlayerPrefs.GetInt("chapter3_enableNum", 0);
        g_chapter4_enableNum = PlayerPrefs.GetInt("chapter4_enableNum", 0);
        g_chapter5_enableNum = PlayerPrefs.GetInt("chapter5_enableNum", 0);
        g_chapter6_enableNum = PlayerPrefs.GetInt("chapter6_enableNum", 0);
        g_bFirstActive = PlayerPrefs.GetInt("first_active", 1);
    }
    //写用户数据到储存器
    public static void writeData()
    {
        if (g_music)
        {
            PlayerPrefs.SetInt("music", 1);
        }
        else
        {
            PlayerPrefs.SetInt("music", 0);
        }

        if (g_sound)
        {
            PlayerPrefs.SetInt("sound", 1);
        }
        else
        {
            PlayerPrefs.SetInt("sound", 0);
        }

        // Any type other than LAN_TYPE_CH is stored as "CH_TR".
        if (g_languageType == MyLanguageType.LAN_TYPE_CH)
        {
            PlayerPrefs.SetString("language", "CH");
        }
        else
        {
            PlayerPrefs.SetString("language", "CH_TR");
        }

        // firstRun is not written here; only modifyFirstRunFlag changes it.
        PlayerPrefs.SetInt("role_titleLevel", g_titleLevel);
        PlayerPrefs.SetInt("role_mp", g_mp);
        PlayerPrefs.SetInt("role_hp", g_hp);
        PlayerPrefs.SetInt("role_knum", g_knum);
        PlayerPrefs.SetInt("role_money", g_money);

        PlayerPrefs.SetInt("tea_num", g_teaNum);
        PlayerPrefs.SetInt("fu_num", g_fuNum);
        PlayerPrefs.SetInt("sheng_num", g_shengNum);


        PlayerPrefs.SetInt("chapter1_enableNum", g_chapter1_enableNum);
        PlayerPrefs.SetInt("chapter2_enableNum", g_chapter2_enableNum);
        PlayerPrefs.SetInt("chapter3_enableNum", g_chapter3_enableNum);
        PlayerPrefs.SetInt("chapter4_enableNum", g_chapter4_enableNum);
        PlayerPrefs.SetInt("chapter5_enableNum", g_chapter5_enableNum);
        PlayerPrefs.SetInt("chapter6_enableNum", g_chapter6_enableNum);
        PlayerPrefs.SetInt("first_active", g_bFirstActive);
    }

    /// <summary>
    /// readData replaces this with true unless modifyFirstRunFlag has stored 0.
    /// </summary>
    public static bool g_bFirstRun = false;



    //章节和关卡
    public static int g_currChapter = 1;
    public static int g_currLevel = 1;
    public static string g_currGuiderName = "";

    /// <summary>
    /// Index 0 caps how far checkEnableNextLevel can raise the chapter 1 count.
    /// </summary>
    public static int[] g_chapterPassNumArr = new int[] { 92, 100, 100, 100, 100, 100 };

    /// <summary>
    /// These initial values hold only until readData loads the stored counts or their defaults.
    /// </summary>
    public static int g_chapter1_enableNum = 2;//第一章允许开启的关卡数
    public static int g_chapter2_enableNum = 0;
    public static int g_chapter3_enableNum = 0;
    public static int g_chapter4_enableNum = 0;
    public static int g_chapter5_enableNum = 0;
    public static int g_chapter6_enableNum = 0;
    public static int g_bFirstActive = 1;

    //增加金币
    public static void addMoney(int coinNum)
    {
        // The result is clamped at zero and then saved. For example, 50 plus -80 stores 0.
        g_money = g_money + coinNum;
        if (g_money < 0)
        {
            g_money = 0;
        }
        saveMoney();
    }

    //可运行标记初始化
    public static void modifyFirstRunFlag()
    {
        // The next readData then sets g_bFirstRun to false.
        PlayerPrefs.SetInt("firstRun", 0);
    }

    //损失金币或物品
    public static string loseMoneyAndGoods()
    {
        string txt = "";
        //扣除等级应得金币
        int lostMoney = 1000;
        if (g_money < lostMoney)
        {
            lostMoney = g_money;
        }
        // Example: with 600 coins, lostMoney becomes 600, leaving 0; with 2500, lostMoney stays
        // 1000, leaving 1500.
        g_money = g_money - lostMoney;

        //随机选择物品
        List<string> lossGoodsList = new List<string>();
        // Only items the player holds at least one of can be picked. One is chosen with equal
        // chance, since Random.Range with ints excludes the upper bound, and its whole stock is
        // lost.
        if (g_teaNum > 0)
        {
            lossGoodsList.Add("tea");
        }
        if (g_fuNum > 0)
        {
            lossGoodsList.Add("fu");
        }
        if (g_shengNum > 0)
        {
            lossGoodsList.Add("sheng");
        }
        if (lossGoodsList.Count > 0)
        {
            int rIdx = UnityEngine.Random.Range(0, lossGoodsList.Count);
            if (lossGoodsList[rIdx] == "tea")
            {
                txt += String.Format("强盗摸走了你装茶的包裹，你损失<color=green>　{0}包茶</color>", g_teaNum);
                g_teaNum = 0;
            }
            else if (lossGoodsList[rIdx] == "fu")
            {
                txt += String.Format("强盗摸走了你装锦囊的包裹，你损失<color=green>　{0}个锦囊</color>", g_fuNum);
                g_fuNum = 0;
            }
            else if (lossGoodsList[rIdx] == "sheng")
            {
                txt += String.Format("强盗摸走了你装人参的包裹，你损失<color=green>　{0}支人参</color>", g_shengNum);
                g_shengNum = 0;
            }
            txt += ",　";
        }

        // The coin loss is always reported, even when it is zero.
        txt += String.Format("强盗在你身上一阵乱搜，你损失<color=green>　{0}</color>。", Global.g_coinChangeToDisplayTxt(lostMoney));

        // Persists every field, not only the ones changed above.
        writeData();
        return txt;
    }

    public static bool checkUserMoneyLack(int money)
    {
        // The test is strictly less than, so having exactly the amount is not a lack.
        if (UserData.g_money < money)
        {
            return true;
        }
        return false;
    }

    //增加知识
    public static void addKnum(int knowledgeNum)
    {
        g_knum = g_knum + knowledgeNum;
        if (g_knum < 0)
        {
            g_knum = 0;
        }
        // Clamped at zero and saved on its own key only.
        PlayerPrefs.SetInt("role_knum", g_knum);
    }

    public static void saveMoney()
    {
        PlayerPrefs.SetInt("role_money", g_money);
    }

    /// <summary>
    /// Passes the lists straight to UserDBHandler.savePrizes; nothing is kept in PlayerPrefs.
    /// </summary>
    public static void savePrize(List<string> prizeCodeList, List<string> gotPrizeList, int chapterNum, int levelNum)
    {
        //把奖杯保存到奖杯记录表中
        UserDBHandler.savePrizes(prizeCodeList, gotPrizeList, chapterNum, levelNum);
    }

    public static void checkEnableNextLevel(int chapterNo, int currLevel)
    {
        switch (chapterNo)
        {
            case 1:
                // A level raises the count only when it equals the current count. With the count
                // at 5, finishing level 5 raises it to 6, while replaying level 3 does nothing.
                // Chapter 1 also stops at g_chapterPassNumArr[0]. Chapters 2 to 6 have no cap
                // here, and any other chapter number changes nothing.
                if ((currLevel == g_chapter1_enableNum) && (g_chapter1_enableNum < UserData.g_chapterPassNumArr[0]))
                {
                    g_chapter1_enableNum = g_chapter1_enableNum + 1;
                    PlayerPrefs.SetInt("chapter1_enableNum", g_chapter1_enableNum);
                }
                break;
            case 2:
                if (currLevel == g_chapter2_enableNum)
                {
                    g_chapter2_enableNum = g_chapter2_enableNum + 1;
                    PlayerPrefs.SetInt("chapter2_enableNum", g_chapter2_enableNum);
                }
                break;
            case 3:
                if (currLevel == g_chapter3_enableNum)
                {
                    g_chapter3_enableNum = g_chapter3_enableNum + 1;
                    PlayerPrefs.SetInt("chapter3_enableNum", g_chapter3_enableNum);
                }
                break;
            case 4:
                if (currLevel == g_chapter4_enableNum)
                {
                    g_chapter4_enableNum = g_chapter4_enableNum + 1;
                    PlayerPrefs.SetInt("chapter4_enableNum", g_chapter4_enableNum);
                }
                break;
            case 5:
                if (currLevel == g_chapter5_enableNum)
                {
                    g_chapter5_enableNum = g_chapter5_enableNum + 1;
                    PlayerPrefs.SetInt("chapter5_enableNum", g_chapter5_enableNum);
                }
                break;
            case 6:
                if (currLevel == g_chapter6_enableNum)
                {
                    g_chapter6_enableNum = g_chapter6_enableNum + 1;
                    PlayerPrefs.SetInt("chapter6_enableNum", g_chapter6_enableNum);
                }
                break;
        }
    }


    public static void cleanUserData()
    {
        // Wipes stored data only. The static fields keep their values until readData runs again.
        PlayerPrefs.DeleteAll();
        UserDBHandler.cleanUserData();
    }
}
