/*
 * Checks UserData against PlayerPrefs for a new player: the defaults, a write and read round trip,
 * clamping at zero, level unlocking and the robbery.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class UserDataTests
{
    [Fact]
    public void NewPlayerDefaultsAndWrittenValuesComeBack()
    {
        Play.NewPlayer();
        UserData.readData();
        Assert.Equal((100, 1, 100, 2, 1, 0), (UserData.g_money, UserData.g_knum, UserData.g_mp, UserData.g_teaNum, UserData.g_chapter1_enableNum, UserData.g_chapter2_enableNum));
        Assert.True(UserData.g_bFirstRun && UserData.g_music && UserData.g_sound);
        Assert.Equal(MyLanguageType.LAN_TYPE_CH, UserData.g_languageType);

        // Values changed after writeData are overwritten by readData, and the language is stored
        // as the string CH_TR.
        UserData.g_languageType = MyLanguageType.LAN_TYPE_CH_TR;
        UserData.g_music = false;
        UserData.g_money = 345;
        UserData.g_shengNum = 7;
        UserData.writeData();
        UserData.g_languageType = MyLanguageType.LAN_TYPE_CH;
        UserData.readData();
        Assert.Equal(MyLanguageType.LAN_TYPE_CH_TR, UserData.g_languageType);
        Assert.False(UserData.g_music);
        Assert.Equal((345, 7), (UserData.g_money, UserData.g_shengNum));
        Assert.Equal("CH_TR", PlayerPrefs.GetString("language"));
    }

    [Fact]
    public void MoneyAndKnowledgeNeverGoBelowZero()
    {
        Play.NewPlayer();
        UserData.readData();
        // 100 - 30 = 70 is saved at once. Larger losses stop at 0 for both coins and knowledge.
        UserData.addMoney(-30);
        Assert.Equal(70, PlayerPrefs.GetInt("role_money"));
        UserData.addMoney(-500);
        UserData.addKnum(-5);
        Assert.Equal((0, 0), (UserData.g_money, UserData.g_knum));
        Assert.Equal(0, PlayerPrefs.GetInt("role_knum", 9));
        Assert.True(UserData.checkUserMoneyLack(1));
    }

    [Fact]
    public void OnlyTheHighestOpenLevelOpensTheNextUpToTheChapterCap()
    {
        Play.NewPlayer();
        UserData.readData();
        UserData.g_chapter1_enableNum = 5;
        // Only finishing the highest open level opens one more: level 3 with 5 open changes
        // nothing, while level 5 opens 6.
        UserData.checkEnableNextLevel(1, 3);
        Assert.Equal(5, UserData.g_chapter1_enableNum);
        UserData.checkEnableNextLevel(1, 5);
        Assert.Equal(6, PlayerPrefs.GetInt("chapter1_enableNum"));

        // At chapter 1's cap of 92, finishing the last level opens nothing more.
        UserData.g_chapter1_enableNum = UserData.g_chapterPassNumArr[0];
        UserData.checkEnableNextLevel(1, UserData.g_chapterPassNumArr[0]);
        Assert.Equal(92, UserData.g_chapter1_enableNum);

        // Chapter 2 starts at 0, so finishing level 0 there opens level 1.
        UserData.checkEnableNextLevel(2, 0);
        Assert.Equal(1, UserData.g_chapter2_enableNum);
    }

    [Fact]
    public void RobbersTakeAtMostAThousandCoinsAndOneKindOfGoods()
    {
        Play.NewPlayer();
        UserData.readData();
        UserData.g_money = 2500;
        UserData.g_teaNum = 3; UserData.g_fuNum = 0; UserData.g_shengNum = 0;
        // From 2500 coins the robbers take 1000 and all 3 teas, the only goods held, and the text
        // names both losses.
        string txt = UserData.loseMoneyAndGoods();
        Assert.Equal((1500, 0), (UserData.g_money, UserData.g_teaNum));
        Assert.Contains("3包茶", txt);
        Assert.Contains("1000文", txt);

        // With 600 coins they take all of it, and 0 is saved.
        UserData.g_money = 600;
        UserData.loseMoneyAndGoods();
        Assert.Equal(0, PlayerPrefs.GetInt("role_money", -1));
    }
}
