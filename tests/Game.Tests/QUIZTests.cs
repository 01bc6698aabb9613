/*
 * Plays the chapter 1 level 8 quiz (data file quiz3) through the Play harness and checks answers,
 * lives, the clock, items, rewards, saves and the cost of Again. Enter makes a new player, can
 * record the task item goods_虎符 from level 1 as won or missed, sets the level fields and loads the
 * scene. Click presses an answer through its button handler and waits for the feedback to clear.
 * Lives counts visible life icons and Alerts counts alert sounds played. Sure confirms a
 * MessageBox and runs two frames so the requested reload happens.
 */
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class QUIZTests
{
    const string Ans = "Canvas/optPanel/answer/item";
    const string MessageText = "Canvas/MessageBox/win/Text";
    const string Fin = "Canvas/FINISH_DLG/";

    /// <summary>Enters quiz3 (chapter 1, level 8) as SelectLevel does; taskWon: goods_虎符 from level 1 won (true), missed (false), never seen (null).</summary>
    static GM_QUIZ Enter(bool story = false, bool? taskWon = true)
    {
        Play.NewPlayer();
        Play.Scene();
        // null records nothing, and false saves the item as offered but not won, which blocks the
        // level.
        if (taskWon != null)
        {
            UserData.savePrize(new List<string> { "goods_虎符" }, taskWon.Value ? new List<string> { "goods_虎符" } : new List<string>(), 1, 1);
        }
        UserData.g_chapter1_enableNum = 8;
        (UserData.g_currChapter, UserData.g_currLevel) = (1, 8);
        Global.g_loadingLevelInfo = new LevelInfo { m_gmName = "gm_quiz", m_dataFileName = "quiz3" };
        Global.g_bEnableDialog = story;
        Play.Scene("gm_quiz");
        return Play.Get<GM_QUIZ>("Canvas");
    }

    static void Click(int item, float wait = 0.5f)
    {
        // A half-second wait is long enough for the option's colour to turn white again, as the
        // lives test shows.
        Play.Get<QUIZ_OptBtn>(Ans + item).handleClick();
        Play.Wait(wait);
    }

    static int Lives() => Enumerable.Range(1, 5).Count(i => Play.Find("Canvas/titlePanel/lifeDis/lifeIcon" + i).activeSelf);
    static Color Colour(int item) => Play.Get<Image>(Ans + item).color;
    static string Question() => Play.Text("Canvas/timuPanel/paper/Text");
    static int Alerts() => Global.g_audioManager.GetComponents<AudioSource>().Sum(a => a.played.Count(c => c == "alert"));

    static void Sure()
    {
        Play.Get<MessageBox>("Canvas/MessageBox").sureClick();
        Engine.RunFrames(2);
    }

    [Fact]
    public void AWonLevelPaysSavesOpensTheNextLevelShowsCardsRoleAndIdiomsAndAReplayPaysOnlyTheBonus()
    {
        Enter(story: true);
        Assert.Equal("夫子", Play.Text("Canvas/StoryDLG(Clone)/rect/npc/Text"));
        Assert.Null(Play.Find("Canvas/timuPanel"));
        Play.Get<StoryDLG>("Canvas/StoryDLG(Clone)").skip();
        Engine.Frame();

        Assert.Equal("比喻见识狭小的成语是？", Question());
        Assert.Equal(new[] { "井底之蛙", "对牛弹琴", "狐假虎威" }, new[] { 1, 2, 3 }.Select(i => Play.Text(Ans + i + "/Text")));
        Assert.False(Play.Find(Ans + 4).activeSelf);
        // The answers here are items 1, 2, 1 and 2, matching the answerIndex values in quiz3.
        Click(1);
        Click(2);
        Assert.Equal("“井底之蛙”的故事出自《庄子》的哪一篇？", Question());
        Click(1);
        Click(2, 1);

        // The bonus is counted 0.2 s after the last answer, 1.7 s in: ticks at 0 and 1 s leave 198 of 200 -> 99%.
        Assert.Equal(("99%", "99"), (Play.Text(Fin + "data_show/jingli_txt"), Play.Text(Fin + "data_show/jiangli_txt")));
        // 199 coins is 100 plus the 99 bonus. Knowledge 4 is the starting 1, plus 1 for the win,
        // plus 2 prizes.
        Assert.Equal((199, 4), (UserData.g_money, UserData.g_knum));
        Assert.Equal((199, 4), (PlayerPrefs.GetInt("role_money"), PlayerPrefs.GetInt("role_knum")));
        Assert.Equal(("你已经收集齐全部的【宝贝】", "学识+2"), (Play.Text(Fin + "prize_show/memo"), Play.Text(Fin + "prize_show/prizeText")));
        Assert.Equal("<color=#548B54>【夫子】</color>很欣赏你的才华，递给你一样东西。", Play.Text(Fin + "prize_show/Text"));
        Assert.Equal(2, Play.Find(Fin + "prize_show").GetComponentsInChildren<PrizeItem>().Length);
        Assert.True(UserDBHandler.bFinishInPrizeTB("book_庄子") && UserDBHandler.bFinishInPrizeTB("book_史记"));
        // Level 8 was the highest open level, so the win opens 9.
        Assert.Equal((9, 9), (UserData.g_chapter1_enableNum, PlayerPrefs.GetInt("chapter1_enableNum")));

        QUIZ_FinishDlg dlg = Play.Get<QUIZ_FinishDlg>("Canvas/FINISH_DLG");
        dlg.OnRoleBtn();
        Engine.Frame();
        Assert.Equal("4", Play.Text("Canvas/roleWindow/rect/info/knum"));
        dlg.showFinishCYList();
        Engine.Frame();
        Assert.Equal("纸上谈兵", Play.Text("Canvas/RelatedCYList_DLG/rect/list/item1/Text"));

        // Again: 50 coins, no story; both prizes are already won, so nothing is dealt.
        dlg.OnAgainClick();
        Assert.Equal("重新来一次需要花费 50 文", Play.Text(MessageText));
        Sure();
        Assert.Equal(149, UserData.g_money);
        Assert.Null(Play.Find("Canvas/StoryDLG(Clone)"));
        // Both prizes are already won, so nothing is dealt: prizeText stays empty and knowledge
        // goes from 4 to 5 for the win alone. Level 8 is no longer the highest open level, so 9
        // stays the limit.
        foreach (int i in new[] { 1, 2, 1, 2 }) Click(i);
        Play.Wait(0.5f);
        Assert.Equal(("", 5), (Play.Text(Fin + "prize_show/prizeText"), UserData.g_knum));
        Assert.Equal("<color=#548B54>【夫子】</color>向你投来赞许的目光。", Play.Text(Fin + "prize_show/Text"));
        Assert.Empty(Play.Find(Fin + "prize_show").GetComponentsInChildren<PrizeItem>());
        Assert.Equal(9, UserData.g_chapter1_enableNum);

        Play.Get<QUIZ_FinishDlg>("Canvas/FINISH_DLG").contiuneBtnClick();
        Engine.RunFrames(2);
        Assert.Equal("SelectLevel", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AMissingTaskItemBlocksTheLevelWithTheDialogWhoseButtonsOpenTheRoleAndReturn()
    {
        // A missed task item puts the blocking dialog on screen instead of the story or the
        // questions, and both need and finish list 虎符.
        Enter(story: true, taskWon: false);
        Assert.Equal(Vector3.zero, Play.Find("Canvas/disableDLG").transform.localPosition);
        Assert.Equal(("虎符  ", "虎符  "), (Play.Text("Canvas/disableDLG/rect/dialog/need/Text"), Play.Text("Canvas/disableDLG/rect/dialog/finish/Text")));
        Assert.Equal("pic/story/sishu", Play.Get<Image>("Canvas/disableDLG/rect/des_pic").overrideSprite.name);
        Assert.Null(Play.Find("Canvas/StoryDLG(Clone)"));
        Assert.Null(Play.Find("Canvas/timuPanel"));
        QUIZ_disableDLG dlg = Play.Get<QUIZ_disableDLG>("Canvas/disableDLG");
        dlg.OnRoleBtn();
        Engine.Frame();
        Assert.NotNull(Play.Find("Canvas/roleWindow"));
        dlg.returnClick();
        Engine.RunFrames(2);
        Assert.Equal("SelectLevel", SceneManager.GetActiveScene().name);

        // Once the item is won the same level starts.
        UserData.savePrize(new List<string> { "goods_虎符" }, new List<string> { "goods_虎符" }, 1, 1);
        // g_loadingLevelInfo is still set from Enter, so reloading gm_quiz enters the same level,
        // now with the story. The dialog loses its rect and stays parked at y 1500.
        Play.Scene("gm_quiz");
        Play.Get<StoryDLG>("Canvas/StoryDLG(Clone)").skip();
        Engine.Frame();
        Assert.Equal("比喻见识狭小的成语是？", Question());
        Assert.Null(Play.Find("Canvas/disableDLG/rect"));
        Assert.Equal(new Vector3(0, 1500, 0), Play.Find("Canvas/disableDLG").transform.localPosition);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void WrongAnswersCostLivesUntilZeroShowsTheFailDialogAndStopsTheClockWhileTimeOutOnlyEmptiesTheBonus()
    {
        Enter();
        Slider clock = Play.Get<Slider>("Canvas/titlePanel/MPSlider");
        Assert.Equal(200, clock.maxValue);
        // Enter starts with 2 lives, since three ginsengs fill them to 5 in the item test. The
        // wrong item 3 turns gray at once and leaves 1 life.
        Play.Get<QUIZ_OptBtn>(Ans + 3).handleClick();
        Assert.Equal(Color.gray, Colour(3));
        Assert.Equal(1, Lives());
        Assert.Equal(new Vector3(0, 1500, 0), Play.Find("Canvas/FAIL_DLG").transform.localPosition);
        Play.Wait(0.5f);
        Assert.Equal(Color.white, Colour(3));
        Assert.Equal("比喻见识狭小的成语是？", Question());
        // Item 1 is right, turns green, and goes white again after half a second.
        Play.Get<QUIZ_OptBtn>(Ans + 1).handleClick();
        Assert.Equal(Color.green, Colour(1));
        Play.Wait(0.5f);
        Assert.Equal(Color.white, Colour(1));
        // On the second question the answer is 2, so item 1 takes the last life and the fail
        // dialog text is set.
        Click(1);
        Assert.Equal(0, Lives());
        Assert.Equal("<color=#548B54>【夫子】</color>略带失望的看着你，眼里满是鼓励的表情。", Play.Text("Canvas/FAIL_DLG/prize_show/Text"));
        // The clock freezes while the fail dialog moves in, and the finish dialog's data_show is
        // never created.
        float stopped = clock.value;
        Play.Wait(3);
        Assert.Equal(stopped, clock.value);
        Assert.Equal(Vector3.zero, Play.Find("Canvas/FAIL_DLG").transform.localPosition);
        Assert.Null(Play.Find(Fin + "data_show"));

        // Time out: the clock fills and stops, play goes on, and the win pays 0%.
        Enter();
        clock = Play.Get<Slider>("Canvas/titlePanel/MPSlider");
        // Past 200 seconds the slider stays at its maximum, but the answers still count. The win
        // pays 0% and leaves 100 coins, while knowledge still reaches 4.
        Play.Wait(205);
        Assert.Equal(200, clock.value);
        foreach (int i in new[] { 1, 2, 1, 2 }) Click(i);
        Assert.Equal(("0%", 100), (Play.Text(Fin + "data_show/jingli_txt"), UserData.g_money));
        Assert.Equal(4, UserData.g_knum);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TipAndGinsengAreSpentSavedAndRefusedWhenNoneAreLeftOrLivesAreFull()
    {
        Enter();
        GM_QUIZ gm = Play.Get<GM_QUIZ>("Canvas");
        // A tip marks the right option, item 1, in yellow and uses one of the 2 starting tips,
        // which is saved as 1.
        gm.OnTipClick();
        Assert.Equal(Color.yellow, Colour(1));
        Assert.Equal((1, 1, "1"), (UserData.g_fuNum, PlayerPrefs.GetInt("fu_num"), Play.Text("Canvas/titlePanel/fuBtn/Text")));
        UserData.g_fuNum = 0;
        Play.Get<Image>(Ans + 1).color = Color.white;
        // With no tips left, a tip plays one alert and changes nothing.
        gm.OnTipClick();
        Assert.Equal((1, Color.white, 1), (Alerts(), Colour(1), PlayerPrefs.GetInt("fu_num")));

        UserData.g_shengNum = 5;
        // Three ginsengs take lives from 2 to the full 5, leaving 2 of the 5 given.
        for (int i = 0; i < 3; i++) gm.OnShengClick();
        Assert.Equal((5, 2, 2, "2"), (Lives(), UserData.g_shengNum, PlayerPrefs.GetInt("sheng_num"), Play.Text("Canvas/titlePanel/shengBtn/Text")));
        // A fourth ginseng is refused at full lives with a toast, not an alert.
        gm.OnShengClick();
        Assert.Equal((5, 2), (Lives(), UserData.g_shengNum));
        Engine.Frame();
        Assert.Equal("老大，虽然咱家大业大不缺钱，可人参也不能当饭吃啊！", Play.Find("Canvas/toastPanel").GetComponentsInChildren<Text>().Last().text);
        UserData.g_shengNum = 0;
        // The wrong answer drops lives to 4. With no ginseng left, the click gives the second
        // alert and nothing is spent.
        Click(2);
        gm.OnShengClick();
        Assert.Equal((2, 4, 2), (Alerts(), Lives(), PlayerPrefs.GetInt("sheng_num")));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AgainWithoutCoinsCostsOneKnowledgeThenNothingAndEscapeReturnsToSelectLevel()
    {
        Enter();
        (UserData.g_money, UserData.g_knum) = (49, 1);
        Play.Get<QUIZ_FinishDlg>("Canvas/FAIL_DLG").OnAgainClick();
        Assert.Equal("你穷得连50文都没有了，重来一次需要扣除 1 点学识", Play.Text(MessageText));
        Sure();
        // role_knum's default of 9 proves that 0 was actually written.
        Assert.Equal((49, 0, 0), (UserData.g_money, UserData.g_knum, PlayerPrefs.GetInt("role_knum", 9)));
        Assert.Equal("gm_quiz", SceneManager.GetActiveScene().name);
        Play.Get<QUIZ_FinishDlg>("Canvas/FAIL_DLG").OnAgainClick();
        // With neither coins nor knowledge a different message shows, nothing is taken, and the
        // level still restarts at its first question.
        Assert.Equal("你没钱又没文化，好惨。赶快多学习点！", Play.Text(MessageText));
        Sure();
        Assert.Equal((49, 0), (UserData.g_money, UserData.g_knum));
        Assert.Equal("比喻见识狭小的成语是？", Question());

        Play.Escape();
        Assert.Equal("SelectLevel", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheLevelNumberPicksTheIdiomQuestionsByKindAndTwoLiteratureRowsAtTwiceItInEitherScript()
    {
        Play.NewPlayer();
        Play.Scene();
        // readData loads quiz3 from the database: four questions with three options each, answer
        // indices 1, 2, 1 and 2, the NPC, and one task item.
        MapData_QUIZ m = MapData_QUIZ.readData("quiz3");
        Assert.Equal(new[] { 1, 2, 1, 2 }, m.dataList.Select(q => q.answerIndex));
        Assert.Equal("“唐宋八大家”中唐代有几位？", m.dataList[3].questionStr);
        Assert.All(m.dataList, q => Assert.Equal(3, q.opts.Length));
        Assert.Equal(("夫子", "goods_虎符"), (m.people, m.taskItemList.Single()));

        // Switching to traditional Chinese and reopening the database brings back the same rows in
        // traditional script. Both settings are then put back.
        UserData.g_languageType = MyLanguageType.LAN_TYPE_CH_TR;
        DBHandler.openDB();
        m = MapData_QUIZ.readData("quiz3");
        Assert.Equal(new[] { "比喻見識狹小的成語是？", "“紙上談兵”說的是誰？", "“井底之蛙”的故事出自《莊子》的哪一篇？", "“唐宋八大家”中唐代有幾位？" }, m.dataList.Select(q => q.questionStr));
        UserData.g_languageType = MyLanguageType.LAN_TYPE_CH;
        DBHandler.openDB();
    }
}
