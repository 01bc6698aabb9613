/*
 * Plays the xxl1 level of the idiom-tile game through its GM_XXL controller. Enter reaches it from
 * SelectLevel with the story on, Replay loads the scene directly with dialogs off, and Spell taps
 * free tiles one character at a time. The tests then follow score, coins, knowledge, tools, bombs,
 * the clock and the task through UI text, UserData, PlayerPrefs and the prize table. Elapsed reads
 * the time slider and Played counts clip plays across the audio manager's sources. The last test
 * drives Task directly, without a scene.
 */
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class XXLTests
{
    /// <summary>
    /// Paths of the fail and finish dialogs and the tool panel; Tools ends in a slash so button
    /// names can be appended.
    /// </summary>
    const string Fail = "Canvas/FAIL_DLG", Finish = "Canvas/FINISH_DLG", Tools = "Canvas/Image/tool_panel/";

    /// <summary>Chapter 1 level 2 (xxl1) picked in SelectLevel once level 1 is cleared: story on.</summary>
    static GM_XXL Enter()
    {
        Play.NewPlayer();
        Play.Scene();
        // Setting g_chapter1_enableNum to 2 unlocks the second level before SelectLevel loads; the
        // four-second wait covers the scene change.
        UserData.g_chapter1_enableNum = 2;
        Play.Scene("SelectLevel");
        Play.Get<SelectLevel>("Canvas").OnLevelClick(2);
        Play.Wait(4);
        return Play.Get<GM_XXL>("Canvas");
    }

    /// <summary>The level as "again" reloads it: no story.</summary>
    static GM_XXL Replay(bool newPlayer = true)
    {
        // Passing false keeps data the caller has already set, as the prize test does.
        if (newPlayer) { Play.NewPlayer(); Play.Scene(); }
        (UserData.g_currChapter, UserData.g_currLevel) = (1, 2);
        // Chapter, level and loading info are set by hand as SelectLevel would, and
        // g_bEnableDialog false keeps the story from opening.
        Global.g_loadingLevelInfo = new LevelInfo { m_gmName = "gm_xxl", m_dataFileName = "xxl1" };
        Global.g_bEnableDialog = false;
        Play.Scene("gm_xxl");
        Play.Wait(1);
        return Play.Get<GM_XXL>("Canvas");
    }

    /// <summary>
    /// Includes inactive boxes, so tiles hidden after a match are still found.
    /// </summary>
    static List<Box> Boxes() => Play.Find("Canvas/Image/grid").GetComponentsInChildren<Box>(true).ToList();
    /// <summary>
    /// Keeps only the boxes bIsCyBox accepts.
    /// </summary>
    static List<Box> Tiles() => Boxes().Where(b => b.bIsCyBox()).ToList();
    /// <summary>
    /// The slider value is the elapsed time that leads to the fail dialog; tests compare it before
    /// and after waits.
    /// </summary>
    static float Elapsed() => Play.Get<Slider>("Canvas/Image/top_panel/MPSlider").value;
    /// <summary>
    /// For every AudioSource on the audio manager, counts how often the named clip appears in its
    /// played list, and sums the counts.
    /// </summary>
    static int Played(string clip) => Global.g_audioManager.GetComponents<AudioSource>().Sum(s => s.played.Count(n => n == clip));

    /// <summary>Taps a free tile for each character in turn, then lets the bombs and monster flips end.</summary>
    static void Spell(string chars)
    {
        foreach (char c in chars)
        {
            // Only a State_NORMAL tile with the wanted character is tapped, so a picked or
            // finished tile is never reused; First throws if none is free.
            Tiles().First(b => b.m_txt == c.ToString() && b.m_state == Box.BoxState.State_NORMAL).handleClick();
            Engine.Frame();
        }
        // The wait lets match bombs and monster flips end before the next spell or check.
        Play.Wait(4);
    }

    [Fact]
    public void TheLevelFromSelectLevelIsWonAndTheFinishDialogPaysSavesAndOpensTheNextLevel()
    {
        GM_XXL gm = Enter();
        Assert.Equal("gm_xxl", SceneManager.GetActiveScene().name);
        StoryDLG story = Play.Get<StoryDLG>("Canvas/StoryDLG(Clone)");
        // Clicks next until the story dialog is gone; the cloud dialog must be open after it.
        while (Play.Find("Canvas/StoryDLG(Clone)") != null) { story.nextClick(); Play.Wait(1); }
        Assert.Null(Play.Find("Canvas/StoryDLG(Clone)"));
        Assert.NotNull(Play.Find("Canvas/CLOUD_DLG(Clone)"));
        // The board starts with three monster tiles whose text is hidden and two treasure boxes.
        Assert.Equal(3, Tiles().Count(b => b.m_type == Box.BoxType.TYPE_MONSTER && b.getText() == ""));
        Assert.Equal(2, Boxes().Count(b => b.m_type == Box.BoxType.TYPE_TREASURE));

        Spell("守株待兔");
        // After the first idiom the task count shows 2 and the npc talk is active; the two related
        // idioms then end the level.
        Assert.Equal("2", Play.Text("Canvas/Image/top_panel/task_btn/num"));
        Assert.True(Play.Find("Canvas/Image/npcTalk").activeSelf);
        Spell("画蛇添足");
        Spell("画龙点睛");
        Play.Wait(6);

        // Worked example: if the slider reads 23.6, the score is 100 - 23 = 77, coins go from 100
        // to 177 and the energy text reads 77%; knowledge goes from 1 to 4.
        int score = int.Parse(Play.Text(Finish + "/data_show/jiangli_txt"));
        Assert.Equal(100 - (int)Elapsed(), score);
        Assert.Equal(score + "%", Play.Text(Finish + "/data_show/jingli_txt"));
        Assert.Equal((100 + score, 1 + 2 + 1), (UserData.g_money, UserData.g_knum));
        Assert.Equal((100 + score, 4), (PlayerPrefs.GetInt("role_money"), PlayerPrefs.GetInt("role_knum")));
        Assert.Equal("你已经收集齐全部的【宝贝】", Play.Text(Finish + "/prize_show/memo"));
        Assert.Equal("学识+2", Play.Text(Finish + "/prize_show/prizeText"));
        Assert.Equal(2, Play.Find(Finish + "/prize_show").GetComponentsInChildren<PrizeItem>().Length);
        // Both treasure prizes are recorded, and chapter 1 now has three levels enabled.
        Assert.True(UserDBHandler.bFinishInPrizeTB("goods_画卷") && UserDBHandler.bFinishInPrizeTB("cygs_叶公好龙"));
        Assert.Equal(3, PlayerPrefs.GetInt("chapter1_enableNum"));

        // The role window opened from the finish dialog shows knowledge 4.
        Play.Get<XXL_FinishDlg>(Finish).OnRoleBtn();
        Assert.Equal("4", Play.Text("Canvas/roleWindow/rect/info/knum"));
        gm.showAllHuLuContent();
        Assert.Equal("画龙点睛", Play.Text("Canvas/RelatedCYList_DLG/rect/list/item1/Text"));
        // Continue returns to SelectLevel after two frames.
        Play.Get<XXL_FinishDlg>(Finish).contiuneBtnClick();
        Engine.RunFrames(2);
        Assert.Equal("SelectLevel", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RelatedTaskEndsOnItsTwoIdiomsCollectsTheRestAndCollectedPrizesAreNotPlacedAgain()
    {
        Play.NewPlayer();
        Play.Scene();
        var prizes = new List<string> { "goods_画卷", "cygs_叶公好龙" };
        // Both prizes are stored as collected before the level loads, so no treasure box is
        // placed.
        UserDBHandler.savePrizes(prizes, prizes, 1, 2);
        GM_XXL gm = Replay(false);
        Assert.DoesNotContain(Boxes(), b => b.m_type == Box.BoxType.TYPE_TREASURE);

        // Four right characters in the wrong order: put back, nothing counted.
        Spell("画蛇足添");
        Assert.All(Tiles(), b => Assert.Equal(Box.BoxState.State_NORMAL, b.m_state));
        Spell("画蛇添足");
        // The related task counts one of its two idioms, and the task detail text states that
        // count.
        Assert.Equal("1", Play.Text("Canvas/Image/top_panel/task_btn/num"));
        Assert.Contains("当前已经收集1个", Play.Text("Canvas/Image/top_panel/task_btn/task_detail/Text"));

        // The second related idiom ends the level and every remaining tile is marked finished.
        Spell("画龙点睛");
        Assert.All(Tiles(), b => Assert.Equal(Box.BoxState.State_FINISH, b.m_state));
        Play.Wait(6);
        Assert.Equal("你成功收集了所要求的成语精灵，脸上露出得意的神色。", Play.Text(Finish + "/prize_show/Text"));
        // With the prizes already owned, the prize text is empty and knowledge rises only from 1
        // to 2.
        Assert.Equal("", Play.Text(Finish + "/prize_show/prizeText"));
        Assert.Equal(2, UserData.g_knum);
        Assert.True(UserDBHandler.bFinishInPrizeTB("goods_画卷"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BombsTurnMonstersNormalAndOpenChestsOnlyWithinReach()
    {
        GM_XXL gm = Replay();
        // The level has exactly one cross bomb, at column 6, row 3.
        Box bomb = Boxes().Single(b => b.m_type == Box.BoxType.TYPE_BOMB_CROSS);
        Assert.Equal(new Vector2(6, 3), bomb.m_posIndex);
        var before = Boxes().ToDictionary(b => b, b => b.m_type);
        // A box is in the cross when it shares row 3 or column 6 with the bomb.
        bool InCross(Box b) => b.m_posIndex.y == 3 || b.m_posIndex.x == 6;

        // Its row and column; an opened chest goes off in turn and reaches its four neighbours.
        var chests = before.Keys.Where(b => before[b] == Box.BoxType.TYPE_TREASURE).ToList();
        // Chests in the cross open first; the loop then keeps adding any chest one step from an
        // opened one until none is left, since an opened chest also goes off.
        var opened = chests.Where(InCross).ToList();
        // Distance of exactly 1 between grid indexes means a horizontal or vertical neighbour.
        bool Near(Box b) => opened.Any(c => Vector2.Distance(c.m_posIndex, b.m_posIndex) == 1);
        while (chests.Except(opened).FirstOrDefault(Near) is Box more) opened.Add(more);

        // Afterwards the bomb's own cell is hidden, monsters in the cross or next to an opened
        // chest are normal, and only the expected chests are finished.
        gm.crossBomb(bomb);
        Play.Wait(3);
        Assert.False(bomb.transform.parent.gameObject.activeSelf);
        foreach (var (b, type) in before.Where(p => p.Key != bomb))
        {
            if (type == Box.BoxType.TYPE_MONSTER)
                Assert.Equal(InCross(b) || Near(b) ? Box.BoxType.TYPE_NORMAL : Box.BoxType.TYPE_MONSTER, b.m_type);
            if (type == Box.BoxType.TYPE_TREASURE)
                Assert.Equal(opened.Contains(b) ? Box.BoxState.State_FINISH : Box.BoxState.State_NORMAL, b.m_state);
        }

        // A bombed tile turns a neighbouring monster normal; its character shows after the flip.
        Box monster = Tiles().FirstOrDefault(b => b.m_type == Box.BoxType.TYPE_MONSTER);
        // Guarded because the cross may already have turned every monster normal.
        if (monster != null)
        {
            // Bombing around a neighbouring tile turns the monster normal at once, but its
            // character shows only after a two-second flip.
            Box next = Tiles().First(b => Vector2.Distance(b.m_posIndex, monster.m_posIndex) == 1);
            gm.bombAroundBlocks(next.gameObject);
            Assert.Equal(Box.BoxType.TYPE_NORMAL, monster.m_type);
            Play.Wait(2);
            Assert.Equal(monster.m_txt, monster.getText());
        }
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ClockRunsOutToTheFailDialogAndStandsStillWhileTheIdiomListIsOpen()
    {
        GM_XXL gm = Replay();
        // The open idiom list pauses the slider; closing it lets time run again.
        gm.showHuLuContent();
        float paused = Elapsed();
        Play.Wait(5);
        Assert.Equal(paused, Elapsed());
        Play.Get<RelatedCYListDLG>("Canvas/RelatedCYList_DLG").OnCloseClick();
        Play.Wait(2);
        Assert.True(Elapsed() > paused);

        // A hundred more seconds run the clock out: the fail dialog shows, there is no finish
        // dialog, coins, knowledge and unlocks stay at 100, 1 and 1, and no prize is stored.
        Play.Wait(100);
        Assert.Equal("<color=#2680F1>叶公</color>一脸鄙夷的看着你，你恨不得钻到地缝里去。。。继续努力吧。", Play.Text(Fail + "/prize_show/Text"));
        Assert.Null(Play.Find(Finish + "/prize_show"));
        Assert.Equal((100, 1, 1), (UserData.g_money, UserData.g_knum, UserData.g_chapter1_enableNum));
        Assert.False(UserDBHandler.bExistInPrizeTB("goods_画卷"));

        // Escape from the fail dialog returns to SelectLevel.
        Play.Escape();
        Assert.Equal("SelectLevel", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RenewDealsAFreshBoardInPlaceOfTheOldOneOnOneClock()
    {
        GM_XXL gm = Replay();
        // Box and grid background counts from before the renew; equal counts after it show the old
        // board was replaced rather than added to.
        int boxes = Boxes().Count, bgs = Play.Find("Canvas/Image/grid/gridBg").transform.childCount;
        Spell("画蛇添足");
        gm.OnRenewClick();
        Play.Wait(1);
        Assert.Equal((boxes, bgs), (Boxes().Count, Play.Find("Canvas/Image/grid/gridBg").transform.childCount));
        Assert.All(Tiles(), b => Assert.Equal(Box.BoxState.State_NORMAL, b.m_state));
        // The task count is back to 2, and the clock keeps running at about one unit per second: 9
        // to 11 after a 10-second wait.
        Assert.Equal("2", Play.Text("Canvas/Image/top_panel/task_btn/num"));
        float elapsed = Elapsed();
        Play.Wait(10);
        Assert.InRange(Elapsed() - elapsed, 9, 11);

        // The task is the level's own again: its two idioms finish the level.
        Spell("画蛇添足");
        Spell("画龙点睛");
        Play.Wait(6);
        Assert.Equal(Vector3.zero, Play.Find(Finish).transform.localPosition);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FuTipsTeaAddsTimeEachIsSpentAndSavedAndRefusedWhenNoneAreLeft()
    {
        GM_XXL gm = Replay();
        // After a match the bombed tiles are hidden; the fu still finds the next idiom.
        Spell("画蛇添足");
        // From 2 fu, each use lowers UserData and the saved fu_num together, 1 then 0, and the
        // button text follows.
        for (int left = 1; left >= 0; left--)
        {
            gm.OnToolFindClick();
            Assert.Equal((left, left), (UserData.g_fuNum, PlayerPrefs.GetInt("fu_num")));
            Assert.Equal(left.ToString(), Play.Text(Tools + "fuBtn/Text"));
        }
        // Tiles with the tip picture shown, ordered by their place in the idiom, spell the next
        // idiom.
        Assert.Equal("画龙点睛", string.Concat(Tiles().Where(b => b.transform.Find("tip_pic").gameObject.activeSelf)
            .OrderBy(b => "画龙点睛".IndexOf(b.m_txt)).Select(b => b.m_txt)));
        int alerts = Played("alert");
        // A third use with none left keeps 0 and plays the alert clip once.
        gm.OnToolFindClick();
        Assert.Equal((0, alerts + 1), (UserData.g_fuNum, Played("alert")));

        // After 20 seconds, the first tea brings elapsed back to at most 1, the second uses the
        // last tea, and the third, 10 seconds later, is refused, so time stays at 10 or more and
        // alert plays again.
        Play.Wait(20);
        gm.OnToolTeaClick();
        Engine.Frame();
        Assert.Equal("你喝了一壶茶，顿时感觉精力充沛起来。", Play.Text("Canvas/toastPanel/toast(Clone)/Text"));
        Play.Wait(1);
        Assert.True(Elapsed() <= 1);
        gm.OnToolTeaClick();
        Assert.Equal((0, 0, "0"), (UserData.g_teaNum, PlayerPrefs.GetInt("tea_num"), Play.Text(Tools + "teaBtn/Text")));
        Play.Wait(10);
        gm.OnToolTeaClick();
        Play.Wait(1);
        Assert.True(Elapsed() >= 10);
        Assert.Equal(alerts + 2, Played("alert"));

        // OnTipClick must show one ad, counted by AdStandIn.shown, and OnMarketClick must record a
        // link in Application.openedURLs.
        int ads = AdStandIn.shown;
        gm.OnTipClick();
        gm.OnMarketClick();
        Assert.Equal(ads + 1, AdStandIn.shown);
        Assert.Contains("market://details?id=com.qycy.chengyu", Application.openedURLs);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AgainCostsFiftyCoinsElseOneKnowledgeElseNothingAndReplaysWithoutTheStory()
    {
        Replay();
        // Each step gives the expected message, then the saved coins and knowledge: 100 coins pay
        // twice (100, 50, 0), then knowledge pays once (1, 0), then with neither the box refuses
        // and nothing changes.
        var steps = new[] { ("50 文", 50, 1), ("50 文", 0, 1), ("1 点学识", 0, 0), ("没钱又没文化", 0, 0) };
        foreach (var (message, money, knum) in steps)
        {
            Play.Get<XXL_FinishDlg>(Fail).OnAgainClick();
            Assert.Contains(message, Play.Text("Canvas/MessageBox/win/Text"));
            Play.Get<MessageBox>("Canvas/MessageBox").sureClick();
            Engine.RunFrames(2);
            // The defaults 100 and 1 are a new player's values, used when a key was never written.
            Assert.Equal((money, knum), (PlayerPrefs.GetInt("role_money", 100), PlayerPrefs.GetInt("role_knum", 1)));
            Assert.Null(Play.Find("Canvas/MessageBox"));
            // Each replay reloads the level without the story but with the cloud dialog.
            Assert.Null(Play.Find("Canvas/StoryDLG(Clone)"));
            Assert.NotNull(Play.Find("Canvas/CLOUD_DLG(Clone)"));
        }
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TaskKeywordsPickTheirTypeAndCountTheirIdioms()
    {
        // Both idioms are marked finished before the tasks are checked.
        var list = new List<ChengYu> { new ChengYu { Name = "画蛇添足", bFinished = true }, new ChengYu { Name = "守株待兔", bFinished = true } };
        Task related = new Task();
        // An idiom outside the related list does not count; one of its two idioms is recorded but
        // does not finish the task.
        related.readTask("", "related", "画蛇添足,画龙点睛");
        Assert.Equal(Task.TASK_TYPE.RELATED, related.m_taskType);
        Assert.False(related.checkTask(list, "守株待兔"));
        Assert.False(related.checkTask(list, "画蛇添足"));
        Assert.Single(related.m_finishCYList);

        Task num = new Task();
        // cy_num 2 is true on the second check only, and false on the first and third.
        num.readTask("", "cy_num", "2");
        Assert.Equal((false, true, false), (num.checkTask(list, "a"), num.checkTask(list, "b"), num.checkTask(list, "c")));

        Task treasure = new Task();
        treasure.readTask("", "treasure", "");
        // Spelling an idiom does not finish a treasure task.
        Assert.False(treasure.checkTask(list, "画蛇添足"));
        Task patch = new Task();
        // Each comma-separated entry becomes one patch item, here with positions 9 and 15 in
        // order.
        patch.readTask("", "patch", "00000000,01000001");
        Assert.Equal(new[] { 9, 15 }, patch.m_patchItemList.Select(p => p.posIndex));
    }
}
