/*
 * Plays chapter 1 level 1 of the shooting mode, where option balls are shot into the gaps of
 * idioms made of balls before they reach the vortex. Load resets the player and loads gm_jl; Gaps
 * lists the unfinished balls, and Shoot loads an option, presses on a matching gap and waits for
 * the shot. Tests cover the win, wrong and wildcard shots, lost laps, the fu and tea tools and the
 * paid replay.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class JLTests
{
    const string Finish = "Canvas/FINISH_DLG/";

    // A new player (100 coins, 1 knowledge) entering chapter 1 level 1 as SelectLevel does.
    static GM_JL Load(bool story = false)
    {
        Play.NewPlayer();
        Play.Scene();
        UserData.g_currChapter = 1;
        UserData.g_currLevel = 1;
        Global.g_loadingLevelInfo = new LevelInfo { m_gmName = "gm_jl", m_dataFileName = "jl1" };
        Global.g_bEnableDialog = story;
        Play.Scene("gm_jl");
        // In this mode the manager is found on GameManager rather than on Canvas.
        return Play.Get<GM_JL>("GameManager");
    }

    /// <summary>
    /// Distinct, because a ball shared by two idioms sits in both lists.
    /// </summary>
    static Ball[] Gaps(GM_JL gm) =>
        gm.m_currChengyuList.SelectMany(cy => cy.mBallList).Distinct().Where(b => !b.mbFinish).ToArray();

    // Taps `opt` (else keeps the loaded one) and presses on the open gap holding `at` (by default the
    // option's own character, any gap for the wildcard), then lets the shot fly.
    static void Shoot(GM_JL gm, BoxOpt opt = null, string at = null)
    {
        if (opt != null) Engine.CallMessage(opt, "OnMouseDown", null);
        // The wildcard has no fixed character, so by default it aims at the first open gap.
        at = at ?? (gm.mSelectOpt.m_bWanYong ? Gaps(gm)[0].getTxt() : gm.mSelectOpt.getText());
        // The press goes to the gap's position, and the frame lets the game read it.
        Input.Press(Gaps(gm).First(b => b.getTxt() == at).getPosition());
        Engine.Frame();
        Play.Wait(0.5f);
    }

    [Fact]
    public void FillingEveryGapWinsPaysSavesThePrizesOpensLevelTwoAndShowsCardsRoleAndIdioms()
    {
        GM_JL gm = Load();
        Play.Wait(2);
        Assert.Equal(new[] { "虎", "下", "巴", "浮" }, Gaps(gm).Select(b => b.getTxt()));
        // There are four gaps but five options, one of them the wildcard.
        Assert.Equal(5, gm.mOptBallListBackup.Count);
        for (int i = 0; i < 4; i++)
            Shoot(gm);
        // The task counter reads 0 once no gap is left.
        Assert.Equal("0", Play.Text("Canvas/titlePanel/task_btn/num"));
        Assert.All(gm.m_currChengyuList, cy => Assert.True(cy.bFinish));
        Play.Wait(8);

        Assert.Equal(Vector3.zero, Play.Find("Canvas/FINISH_DLG").transform.localPosition);
        Assert.Equal("0", Play.Text(Finish + "data_show/falseNum/v"));
        // The prize is 100 less 10 for each wrong shot.
        Assert.Equal("100-0x10=100", Play.Text(Finish + "data_show/prize/v"));
        Assert.Equal("你已经收集齐全部的【宝贝】", Play.Text(Finish + "prize_show/memo"));
        // Money rises from 100 to 200, knowledge from 1 to 4, and level 2 opens.
        Assert.Equal((200, 4, 2), (UserData.g_money, UserData.g_knum, UserData.g_chapter1_enableNum));
        Assert.Equal(2, PlayerPrefs.GetInt("chapter1_enableNum"));
        Assert.True(UserDBHandler.bFinishInPrizeTB("cygs_骑虎难下"));
        Assert.True(UserDBHandler.bFinishInPrizeTB("goods_虎符"));
        Assert.Equal(2, Play.Find(Finish + "prize_show").GetComponentsInChildren<PrizeItem>().Length);

        JL_FinishDlg dlg = Play.Get<JL_FinishDlg>("Canvas/FINISH_DLG");
        dlg.OnRoleBtn();
        Assert.NotNull(Play.Find("Canvas/roleWindow"));
        dlg.showFinishCYList();
        Assert.Equal("下里巴人", Play.Text("Canvas/RelatedCYList_DLG/rect/list/item1/Text"));
        dlg.contiuneBtnClick();
        Engine.Frame();
        Assert.Equal("SelectLevel", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AWrongShotPassesThroughComesBackAndCostsTenWhileTheWildcardFillsAnyGap()
    {
        GM_JL gm = Load();
        Play.Wait(2);
        BoxOpt wrong = gm.mSelectOpt;
        // The loaded option is aimed at a gap with another character, so the shot misses.
        Shoot(gm, null, Gaps(gm).First(b => b.getTxt() != wrong.getText()).getTxt());
        Assert.Equal(4, Gaps(gm).Length);
        // The missed option is out of the list while it flies and is back 1.5 seconds later.
        Assert.DoesNotContain(wrong, gm.mOptBallList);
        Play.Wait(1.5f);
        Assert.Contains(wrong, gm.mOptBallList);
        Play.Wait(1);
        // Afterwards no two options share a place, the first is loaded again, and no fire ball is
        // left active.
        Assert.Equal(gm.mOptBallList.Count, gm.mOptBallList.Select(o => o.transform.position).Distinct().Count());
        Assert.Same(gm.mOptBallList[0], gm.mSelectOpt);
        Assert.Empty(GameHome.FireBallManager.GetActiveFireList());

        // The wildcard fills the first open gap (虎) with its own character; 虎's option is then spare.
        BoxOpt wild = gm.mOptBallListBackup.Single(o => o.m_bWanYong);
        Shoot(gm, wild);
        Assert.True(wild.m_bFinish);
        Assert.Equal(new[] { "下", "巴", "浮" }, Gaps(gm).Select(b => b.getTxt()));
        // ToArray fixes the options before shooting, since each shot changes the gaps; 虎's option
        // is not among them.
        foreach (BoxOpt opt in gm.mOptBallListBackup.Where(o => Gaps(gm).Any(b => b.getTxt() == o.getText())).ToArray())
            Shoot(gm, opt);
        // Five shots in all: one miss, the wildcard and three right.
        Assert.Equal(5, gm.m_fireNum);
        Play.Wait(8);
        Assert.Equal("1", Play.Text(Finish + "data_show/falseNum/v"));
        // One miss gives 100 - 10 = 90 coins, 190 in all.
        Assert.Equal("100-1x10=90", Play.Text(Finish + "data_show/prize/v"));
        Assert.Equal(190, UserData.g_money);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ReachingTheVortexCostsALifeAndATreasureAndTheLastLifeBringsTheFailDialog()
    {
        GM_JL gm = Load();
        // No lap is lost 48 seconds in; by 56 one is, and the first treasure is hidden.
        Play.Wait(48);
        Assert.Equal("剩余圈数：3", Play.Text("Canvas/titlePanel/lifeNumTxt"));
        Play.Wait(8);
        GameObject[] treasures = Play.Find("Canvas/treasurePanel").GetComponentsInChildren<Treasure>(true)
            .Select(t => t.gameObject).Where(t => t.name == "Treasure(Clone)").ToArray();
        Assert.Equal(new[] { false, true }, treasures.Select(t => t.activeSelf));

        // Won after a lost life: only the treasure still shown is paid and saved.
        for (int i = 0; i < 4; i++)
            Shoot(gm);
        Play.Wait(10);
        Assert.Equal("还剩余 1 件【宝贝】没有收集到", Play.Text(Finish + "prize_show/memo"));
        // A win after a lost life pays 2 knowledge, from 1 to 3, and saves only the goods prize.
        Assert.Equal(3, UserData.g_knum);
        Assert.False(UserDBHandler.bFinishInPrizeTB("cygs_骑虎难下"));
        Assert.True(UserDBHandler.bFinishInPrizeTB("goods_虎符"));

        gm = Load();
        // Five minutes use up every lap.
        Play.Wait(300);
        Assert.Equal("剩余圈数：0", Play.Text("Canvas/titlePanel/lifeNumTxt"));
        Assert.Equal(Vector3.zero, Play.Find("Canvas/FAIL_DLG").transform.localPosition);
        Assert.Equal(new Vector3(0, 1500, 0), Play.Find("Canvas/FINISH_DLG").transform.localPosition);
        // The manager is moved out of view when the game is lost.
        Assert.Equal(new Vector3(1000, 1000, 0), gm.transform.position);
        Assert.Contains("fail", Global.g_audioManager.GetComponents<AudioSource>().SelectMany(a => a.played));
        Assert.Null(Play.Find(Finish + "data_show"));
        // A loss here leaves the starting 100 coins untouched.
        Assert.Equal(100, UserData.g_money);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FuShowsTwoUnfinishedIdiomsAndTeaAddsALifeEachSpentSavedAndRefusedAtNone()
    {
        GM_JL gm = Load();
        Play.Wait(2);
        Shoot(gm, gm.mOptBallListBackup.First(o => o.getText() == "虎"));
        Shoot(gm, gm.mOptBallListBackup.First(o => o.getText() == "下"));
        // With two tips in hand, each of the first two shows two idioms, and the third is refused.
        gm.OnTipBtnClick();
        gm.OnTipBtnClick();
        gm.OnTipBtnClick();
        string[] tips = Play.Find("GameManager/OtherContainer").GetComponentsInChildren<TextMesh>()
            .Where(t => t.transform.parent.name == "fu(Clone)").Select(t => t.text).ToArray();
        // Only unfinished idioms are offered, so 骑虎难下, completed by the two shots, is absent.
        Assert.Equal(new[] { "下里巴人", "人浮于事", "下里巴人", "人浮于事" }, tips);
        Assert.Equal((0, 0), (UserData.g_fuNum, PlayerPrefs.GetInt("fu_num")));
        Assert.Equal("0", Play.Text("Canvas/toolPanel/fuBtn/Text"));

        gm.teaBtnClick();
        gm.teaBtnClick();
        gm.teaBtnClick();
        // Each of the three teas adds a lap, from 3 to 6.
        Assert.Equal("剩余圈数：6", Play.Text("Canvas/titlePanel/lifeNumTxt"));
        Assert.Equal((0, 0), (UserData.g_teaNum, PlayerPrefs.GetInt("tea_num")));
        Assert.Equal("0", Play.Text("Canvas/toolPanel/teaBtn/Text"));
        // The tip texts are gone after six seconds.
        Play.Wait(6);
        Assert.DoesNotContain(Play.Find("GameManager/OtherContainer").GetComponentsInChildren<TextMesh>(), t => t.transform.parent.name == "fu(Clone)");
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AgainChargesFiftyCoinsElseOneKnowledgeElseNothingAndReplaysWithoutTheStory()
    {
        GM_JL gm = Load(true);
        Engine.Frame();
        // With the story on, the manager stays inactive until the dialog is skipped.
        Assert.False(gm.gameObject.activeSelf);
        Play.Get<StoryDLG>("Canvas/StoryDLG(Clone)").skip();
        Engine.Frame();
        Assert.True(gm.gameObject.activeSelf);
        Assert.NotNull(Play.Find("Canvas/CLOUD_DLG(Clone)"));

        // 100 less 30 leaves 70: the first replay costs 50, the second takes the one knowledge and
        // the third is free.
        UserData.addMoney(-30);
        foreach ((int money, int knum) in new[] { (20, 1), (20, 0), (20, 0) })
        {
            Play.Get<JL_FinishDlg>("Canvas/FAIL_DLG").OnAgainClick();
            Play.Get<MessageBox>("Canvas/MessageBox").sureClick();
            // The new scene loads at the end of one frame and starts in the next.
            Engine.RunFrames(2);
            Assert.Equal((money, knum), (UserData.g_money, UserData.g_knum));
            // A default of 1 for knowledge means only a written 0 can pass the checks after the
            // first replay.
            Assert.Equal((money, knum), (PlayerPrefs.GetInt("role_money"), PlayerPrefs.GetInt("role_knum", 1)));
            Assert.Null(Play.Find("Canvas/StoryDLG(Clone)"));
            Assert.True(Play.Find("GameManager").activeSelf);
        }

        // Escape returns to the level list.
        Play.Escape();
        Assert.Equal("SelectLevel", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Errors);
    }
}
