/*
 * Plays the gm_pd matching level, where left and right halves of idioms are paired. It covers
 * wins, missed prizes, losses, replays, renewal after a failure, and the tea, charm and ginseng
 * items. Enter loads level 6 of chapter 1 with the story on and skips it. Chip finds a visible
 * chip by side, text and decoy flag, and Match clicks two chips and waits for the result. Win
 * plays the rounds in Rounds in order, either taking each treasure first or waiting until it flies
 * off, and the assertions then read the dialogs, PlayerPrefs and the prize table.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PDTests
{
    // pd1: three rounds (answers; decoys 狐假龙威, 破釜沉船, 井底之鱼), prizes cygs_守株待兔 and people_孔子
    static readonly string[][] Rounds = { new[] { "守株待兔", "狐假虎威" }, new[] { "破釜沉舟" }, new[] { "井底之蛙" } };

    // Level 6 of chapter 1, as SelectLevel hands it to Loading; the story is skipped.
    static GM_PD Enter(bool fresh = true)
    {
        // With fresh false the saved progress and prizes are kept, as when a player comes back to
        // the level.
        if (fresh)
        {
            Play.NewPlayer();
            Play.Scene();
            // Six enabled levels leave level 6 open.
            UserData.g_chapter1_enableNum = 6;
        }
        UserData.g_currChapter = 1;
        UserData.g_currLevel = 6;
        Global.g_loadingLevelInfo = new LevelInfo { m_gmName = "gm_pd", m_dataFileName = "pd1" };
        Global.g_bEnableDialog = true;
        Play.Scene("gm_pd");
        Play.Get<StoryDLG>("Canvas/StoryDLG(Clone)").skip();
        Engine.Frame();
        return Play.Get<GM_PD>("Canvas");
    }

    /// <summary>
    /// First throws when no chip matches the side, text and decoy flag.
    /// </summary>
    static PD_Chip Chip(string side, string txt, bool confuse = false) =>
        Play.Find("Canvas/timu_panel/" + side + "_container").GetComponentsInChildren<PD_Chip>()
            .First(c => c.m_bAppeared && c.m_bConfuse == confuse && c.getTxt() == txt);

    static void Match(PD_Chip left, PD_Chip right)
    {
        left.handleClick();
        right.handleClick();
        // 1.5 s lets the pair be judged and cleared before the next lookup.
        Play.Wait(1.5f);
    }

    static Treasure Shown() =>
        Engine.AllObjects(true).SelectMany(go => go.GetComponents<Treasure>()).FirstOrDefault(t => t.m_bAppear);

    // Solves every round; with take the pair carrying the treasure goes first, else the treasure
    // is left until it flies off.
    static void Win(bool take, int rounds = 3)
    {
        foreach (string[] round in Rounds.Take(rounds))
        {
            // 2.5 s lets the chips show; 13 s gives a treasure time to appear and fly off.
            Play.Wait(take ? 2.5f : 13f);
            Treasure t = Shown();
            // When treasures are left alone, none may still be showing.
            Assert.True(take || t == null);
            // The answer containing the treasure chip's text goes first, for example 守株待兔 when the
            // chip reads 守株.
            string first = t == null ? null : round.First(a => a.Contains(t.m_bind_object.GetComponent<PD_Chip>().getTxt()));
            foreach (string a in round.OrderBy(a => a == first ? 0 : 1))
                Match(Chip("left", a.Substring(0, 2)), Chip("right", a.Substring(2)));
        }
        Play.Wait(2);
    }

    static string FinishText(string path) => Play.Text("Canvas/FINISH_DLG/" + path);

    [Fact]
    public void WonLevelPaysSavesPrizesOpensNextLevelAndShowsCardsRoleAndRelatedList()
    {
        Enter();
        Assert.DoesNotContain("timu1", Resources.Load<TextAsset>("dataMap/pd/pd1").text);
        // Two treasures are placed, one for each of the level's two prizes.
        Assert.Equal(2, Engine.AllObjects(true).Count(go => go.name == "Treasure(Clone)"));
        Win(true);

        Assert.Equal(Vector3.zero, Play.Find("Canvas/FINISH_DLG").transform.localPosition);
        // The pay is 100 minus the elapsed time on the slider, rounded; for example, 30.4 gives
        // 70.
        int pay = 100 - Mathf.RoundToInt(Play.Get<Slider>("Canvas/title_panel/MPSlider").value);
        Assert.Equal(pay.ToString(), FinishText("data_show/jiangli_txt"));
        Assert.Equal(pay + "%", FinishText("data_show/jingli_txt"));
        Assert.Equal(100 + pay, PlayerPrefs.GetInt("role_money"));
        // Knowledge is 1 at start, plus 2 for the prizes, plus 1.
        Assert.Equal(1 + 2 + 1, PlayerPrefs.GetInt("role_knum"));
        Assert.True(UserDBHandler.bFinishInPrizeTB("cygs_守株待兔") && UserDBHandler.bFinishInPrizeTB("people_孔子"));
        Assert.Equal(7, PlayerPrefs.GetInt("chapter1_enableNum"));
        Assert.Equal("本小关全部【宝贝】已找到", FinishText("prize_show/memo"));
        Assert.Equal("学识+2", FinishText("prize_show/prizeText"));
        Assert.Equal(2, Play.Find("Canvas/FINISH_DLG/prize_show").GetComponentsInChildren<PrizeItem>().Length);

        PD_FinishDlg dlg = Play.Get<PD_FinishDlg>("Canvas/FINISH_DLG");
        dlg.OnRoleBtn();
        Assert.Equal((100 + pay) + "文", Play.Text("Canvas/roleWindow/rect/info/money"));
        dlg.showFinishCYList();
        // The related list holds all four answers, in round order.
        Assert.Equal(Rounds.SelectMany(r => r), Play.Find("Canvas/RelatedCYList_DLG/rect/list").GetComponentsInChildren<Text>().Select(t => t.text));

        // Replayed: collected prizes are no longer offered, and no story
        dlg.OnAgainClick();
        Play.Get<MessageBox>("Canvas/MessageBox").sureClick();
        Play.Wait(1);
        // The replay costs 50 of the coins.
        Assert.Equal(50 + pay, PlayerPrefs.GetInt("role_money"));
        Assert.Null(Play.Find("Canvas/StoryDLG(Clone)"));
        // Both prizes are collected, so the replay places no treasures.
        Assert.DoesNotContain(Engine.AllObjects(true), go => go.name == "Treasure(Clone)");
        // The first round shows three left chips: two answers and one decoy.
        Assert.Equal(3, Play.Find("Canvas/timu_panel/left_container").transform.childCount);

        Play.Escape();
        Assert.Equal("SelectLevel", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PrizesLeftToFlyOffAreSavedUnfoundAndOfferedAgain()
    {
        Enter();
        Win(false);
        // Both prizes flew off, so none is shown and no prize points are added: knowledge is 1
        // plus 1.
        Assert.Equal("还剩余 2 件【宝贝】没有收集到", FinishText("prize_show/memo"));
        Assert.Equal("很遗憾，什么东西也没有发现。。。", FinishText("prize_show/Text"));
        Assert.Empty(Play.Find("Canvas/FINISH_DLG/prize_show").GetComponentsInChildren<PrizeItem>());
        Assert.Equal(2, PlayerPrefs.GetInt("role_knum"));
        // A missed prize is saved, but not as finished.
        Assert.True(UserDBHandler.bExistInPrizeTB("people_孔子") && !UserDBHandler.bFinishInPrizeTB("people_孔子"));

        Play.Get<PD_FinishDlg>("Canvas/FINISH_DLG").contiuneBtnClick();
        Engine.Frame();
        Assert.Equal("SelectLevel", SceneManager.GetActiveScene().name);
        // Re-entering the level offers both treasures again.
        Enter(false);
        Assert.Equal(2, Engine.AllObjects(true).Count(go => go.name == "Treasure(Clone)"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void WrongPairsAndDecoysCostLivesUntilTheFailDialogThenAgainChargesCoinsElseKnowledgeElseNothing()
    {
        Enter();
        Play.Wait(1);
        // a decoy's half completes a real answer, but a decoy pair never matches
        Match(Chip("left", "狐假", true), Chip("right", "龙威", true));
        Assert.Equal("你气急败坏地干着，不小心被小刺所伤。", Play.Find("Canvas/toastPanel").GetComponentsInChildren<Text>().Last().text);
        // The level starts with three life icons, which go out from the third down.
        Assert.False(Play.Find("Canvas/title_panel/life_icon3").activeSelf);
        Assert.True(Play.Find("Canvas/title_panel/life_icon2").activeSelf);
        // Crossed halves of two real answers are wrong too, so after them all three lives are
        // gone.
        Match(Chip("left", "守株"), Chip("right", "虎威"));
        Match(Chip("left", "狐假"), Chip("right", "待兔"));
        Assert.False(Play.Find("Canvas/title_panel/life_icon1").activeSelf);
        Play.Wait(3);
        Assert.Equal(Vector3.zero, Play.Find("Canvas/FAIL_DLG").transform.localPosition);
        // The timer stops after the loss, so the bar does not move over the next two seconds.
        float bar = Play.Get<Slider>("Canvas/title_panel/MPSlider").value;
        Play.Wait(2);
        Assert.Equal(bar, Play.Get<Slider>("Canvas/title_panel/MPSlider").value);

        (int money, int knum, string msg)[] charges =
        {
            (100, 1, "重新来一次需要花费 50 文"),
            (49, 1, "你穷得连50文都没有了，重来一次需要扣除 1 点学识"),
            (49, 0, "你没钱又没文化，好惨。赶快多学习点！"),
        };
        foreach (var c in charges)
        {
            UserData.g_money = c.money;
            UserData.g_knum = c.knum;
            Play.Get<PD_FinishDlg>("Canvas/FAIL_DLG").OnAgainClick();
            Assert.Equal(c.msg, Play.Text("Canvas/MessageBox/win/Text"));
            Play.Get<MessageBox>("Canvas/MessageBox").sureClick();
            Play.Wait(1);
            Assert.Equal("gm_pd", SceneManager.GetActiveScene().name);
            Assert.Null(Play.Find("Canvas/StoryDLG(Clone)"));
            // Traced: (100, 1) becomes (50, 1), (49, 1) becomes (49, 0), and (49, 0) stays (49,
            // 0).
            Assert.Equal((c.money >= 50 ? c.money - 50 : c.money, c.money < 50 ? 0 : c.knum), (UserData.g_money, UserData.g_knum));
        }
        // The saved values are 50 coins from the first charge and 0 knowledge from the second; the
        // 49 coins set directly for the later rows are not what is read here.
        Assert.Equal((50, 0), (PlayerPrefs.GetInt("role_money"), PlayerPrefs.GetInt("role_knum")));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RenewAfterFailingTheSecondRoundStartsAgainFromTheFirstWithOneSetOfTreasures()
    {
        UnityEngine.Random.InitState(2);   // the first round holds a treasure, which is picked
        GM_PD gm = Enter();
        Win(true, rounds: 1);
        for (int i = 0; i < 3; i++)
            Match(Chip("left", "破釜", i == 1), Chip("right", "沉船", true));
        Play.Wait(3);
        Assert.Equal(Vector3.zero, Play.Find("Canvas/FAIL_DLG").transform.localPosition);

        // Renewing restarts from the first round.
        gm.renew();
        Play.Wait(1);
        // Exactly two treasures are placed away from FAR_AWAY, so the renewal does not add a
        // second set.
        Assert.Equal(2, Engine.AllObjects(true).Count(go => go.name == "Treasure(Clone)" && go.transform.localPosition != Global.FAR_AWAY));
        Win(false, rounds: 1);
        // After round 1 is replayed, round 2's chips are back.
        Assert.NotNull(Chip("left", "破釜"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ItemsWorkAreSpentAndSavedAndRefuseWhenNoneAreLeft()
    {
        GM_PD gm = Enter();
        // Twenty seconds fill the bar to about 20.
        Play.Wait(20);
        Slider bar = Play.Get<Slider>("Canvas/title_panel/MPSlider");
        Assert.InRange(bar.value, 18, 22);

        // tea: half the time back, capped at the full time
        gm.OnTeaClick();
        Play.Wait(1);
        // The bonus is larger than the 20 s used, so the cap brings the bar back to about 0.
        Assert.InRange(bar.value, 0, 2);
        gm.OnTeaClick();
        gm.OnTeaClick();
        Assert.Equal((0, "0"), (PlayerPrefs.GetInt("tea_num"), Play.Text("Canvas/title_panel/teaBtn/Text")));

        // fu: shows the first unsolved answer
        gm.OnTipClick();
        Assert.Equal("守株待兔", Play.Text("Canvas/fu/Text"));
        Match(Chip("left", "守株"), Chip("right", "待兔"));
        gm.OnTipClick();
        // Once the first answer is solved, the charm moves on to the next unsolved one.
        Assert.Equal("狐假虎威", Play.Text("Canvas/fu/Text"));
        gm.OnTipClick();
        Assert.Equal((0, "0"), (PlayerPrefs.GetInt("fu_num"), Play.Text("Canvas/title_panel/fuBtn/Text")));

        // sheng: one life each up to five; at five it is not spent
        gm.OnHealthFoodClick();
        // Two ginseng raise three lives to five and use up the stock.
        gm.OnHealthFoodClick();
        Assert.True(Play.Find("Canvas/title_panel/life_icon5").activeSelf);
        Assert.Equal((0, "0"), (PlayerPrefs.GetInt("sheng_num"), Play.Text("Canvas/title_panel/shengBtn/Text")));
        UserData.g_shengNum = 1;
        // At five lives the ginseng is not spent.
        gm.OnHealthFoodClick();
        Assert.Equal(1, UserData.g_shengNum);
        UserData.g_shengNum = 0;
        // With none left nothing is spent, and after half a second a toast says so.
        gm.OnHealthFoodClick();
        Assert.Equal(0, UserData.g_shengNum);
        Play.Wait(0.5f);
        Assert.Contains("人参也不能当饭吃", string.Join("|", Play.Find("Canvas/toastPanel").GetComponentsInChildren<Text>().Select(t => t.text)));
        Assert.Empty(Engine.Errors);
    }
}
