/*
 * Plays the crossword level, chapter 1 level 4, where hidden cells of two crossing idioms are
 * filled by clicking option tiles against a clock that also sends treasures away. Level resets the
 * player, sets money, knowledge and level globals and loads gm_hsjl. Tile and Cell find objects by
 * their character, and DlgPosition reads a dialog's place, which is the origin when shown. Tests
 * cover early and late wins, the tip and tea tools, and the paid replay from the fail dialog.
 */
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HSJLTests
{
    // hsjl1: 画龙点睛 across and 画蛇添足 down from the shared 画 at (2,5); hidden: 画, 点, 蛇.
    static GM_HSJL Level(bool story = false, int money = 100, int knum = 1)
    {
        Play.NewPlayer();
        Play.Scene();
        UserData.g_money = money;
        UserData.g_knum = knum;
        // Level 4 must be the open level; a win raises it to 5.
        UserData.g_chapter1_enableNum = 4;
        UserData.g_currChapter = 1;
        UserData.g_currLevel = 4;
        Global.g_loadingLevelInfo = new LevelInfo { m_gmName = "gm_hsjl", m_dataFileName = "hsjl1" };
        Global.g_bEnableDialog = story;
        Play.Scene("gm_hsjl");
        return Play.Get<GM_HSJL>("Canvas");
    }

    /// <summary>
    /// Inactive tiles are searched too but only an active one is taken, since a placed tile is
    /// hidden and returns when its box is cleared.
    /// </summary>
    static HSJL_OptBox Tile(string txt) => Play.Find("Canvas/opt_panel").GetComponentsInChildren<HSJL_OptBox>(true)
        .First(o => o.m_txt == txt && o.gameObject.activeSelf);

    /// <summary>
    /// Single holds because each character has one box, the shared 画 being one box bound to both
    /// idioms.
    /// </summary>
    static HSJL_Box Cell(string txt) => Play.Find("Canvas/timu_panel/Panel").GetComponentsInChildren<HSJL_Box>(true)
        .Single(b => b.m_txt == txt);

    static Vector3 DlgPosition(string name) => Play.Find("Canvas/" + name).transform.localPosition;

    [Fact]
    public void WonLevelPaysTheRemainingTimeSavesPrizesAndOpensTheNextLevel()
    {
        GM_HSJL gm = Level();
        Tile("画").onClick();
        Tile("点").onClick();
        Tile("蛇").onClick();
        // Three seconds let the finish dialog move into place.
        Play.Wait(3);

        Assert.Equal(Vector3.zero, DlgPosition("FINISH_DLG"));
        // The reward of 99 coins matches the time left and is added to the player's 100.
        Assert.Equal("99", Play.Text("Canvas/FINISH_DLG/data_show/jiangli_txt"));
        // Knowledge rises from 1 to 4, and the open level from 4 to 5.
        Assert.Equal((199, 4, 5), (UserData.g_money, UserData.g_knum, UserData.g_chapter1_enableNum));
        Assert.True(UserDBHandler.bFinishInPrizeTB("cygs_画龙点睛") && UserDBHandler.bFinishInPrizeTB("goods_丹青"));
        Assert.Equal("你已经收集齐全部的【宝贝】", Play.Text("Canvas/FINISH_DLG/prize_show/memo"));
        Assert.Equal(2, Play.Find("Canvas/FINISH_DLG/prize_show").GetComponentsInChildren<PrizeItem>().Length);

        HSJL_FinishDlg dlg = Play.Get<HSJL_FinishDlg>("Canvas/FINISH_DLG");
        dlg.showFinishCYList();
        Assert.Equal("画蛇添足", Play.Text("Canvas/RelatedCYList_DLG/rect/list/item1/Text"));
        dlg.OnRoleBtn();
        Assert.Equal("199文", Play.Text("Canvas/roleWindow/rect/info/money"));
        // Continue requests SelectLevel, and the next frame lets the load happen.
        dlg.contiuneBtnClick();
        Engine.Frame();
        Assert.Equal("SelectLevel", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void StoryComesFirstThenTheGridSharesCrossingCellsAndFocusFollowsTheIdiom()
    {
        Level(story: true);
        Assert.NotNull(Play.Find("Canvas/StoryDLG(Clone)"));
        // While the story shows, only the template box exists; the grid is built after the skip.
        Assert.Single(Play.Find("Canvas/timu_panel/Panel").GetComponentsInChildren<HSJL_Box>());
        Play.Get<StoryDLG>("Canvas/StoryDLG(Clone)").skip();
        Engine.Frame();
        Assert.NotNull(Play.Find("Canvas/CLOUD_DLG(Clone)"));

        // One box per cell (7 + the template), one tile per hidden cell; the crossing is bound to both.
        Assert.Equal(8, Play.Find("Canvas/timu_panel/Panel").GetComponentsInChildren<HSJL_Box>().Length);
        // Skip(1) drops the template tile, and sorting makes the check independent of tile order.
        Assert.Equal(new[] { "点", "画", "蛇" }, Play.Find("Canvas/opt_panel").GetComponentsInChildren<HSJL_OptBox>()
            .Skip(1).Select(o => o.m_txt).OrderBy(t => t));
        Assert.Equal(2, Cell("画").m_chengyuList.Count);
        // Shown cells count as complete and display their character, while hidden ones start
        // empty.
        Assert.True(Cell("龙").m_bOK && Cell("龙").m_disTxt == "龙" && Cell("画").m_disTxt == "");
        GM_HSJL gm = Play.Get<GM_HSJL>("Canvas");
        // Focus starts on the crossing, the first hidden cell.
        Assert.Same(Cell("画"), gm.m_focusBox);

        // A wrong tile finishes nothing and focus moves on in the same idiom; clicking the box
        // takes the tile back and focuses it.
        Tile("蛇").onClick();
        // Any tile fills the focused box, right or wrong.
        Assert.Equal("蛇", Cell("画").m_disTxt);
        Assert.Same(Cell("点"), gm.m_focusBox);
        Cell("画").onClick();
        Assert.Equal("", Cell("画").m_disTxt);
        Assert.True(Tile("蛇").gameObject.activeSelf);
        Assert.Same(Cell("画"), gm.m_focusBox);

        // Filling the crossing last finishes both idioms at once.
        Cell("点").onClick();
        Tile("点").onClick();
        Cell("蛇").onClick();
        Tile("蛇").onClick();
        // The idiom through 蛇 still waits on the empty crossing.
        Assert.False(Cell("蛇").m_chengyuList[0].bFinish);
        Cell("画").onClick();
        Tile("画").onClick();
        Assert.True(Cell("画").m_chengyuList.All(c => c.bFinish));
        // Once both idioms are done, the finish dialog arrives within 2.5 seconds.
        Play.Wait(2.5f);
        Assert.Equal(Vector3.zero, DlgPosition("FINISH_DLG"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TreasuresLeaveAtSixtyAndThirtySecondsAndTimeOutShowsTheFailDialog()
    {
        Level();
        // With 60 seconds left, two prize treasures are still in view; a second later the third
        // treasure has gone to FAR_AWAY.
        Play.Wait(38.5f);
        Assert.Equal(2, Play.Find("Canvas/treasurePanel").GetComponentsInChildren<Treasure>().Count(t => !string.IsNullOrEmpty(t.m_prizeCode) && t.transform.localPosition != Global.FAR_AWAY));
        Play.Wait(1);
        Assert.Equal(Global.FAR_AWAY, Play.Find("Canvas/treasurePanel").GetComponentsInChildren<Treasure>()[2].transform.localPosition);
        // Thirty seconds on, with 30 left, the second treasure has gone as well.
        Play.Wait(30);
        Assert.Equal(Global.FAR_AWAY, Play.Find("Canvas/treasurePanel").GetComponentsInChildren<Treasure>()[1].transform.localPosition);

        Play.Wait(29);
        // The time is spent by now, but the fail dialog takes a moment more to move into place.
        Assert.NotEqual(Vector3.zero, DlgPosition("FAIL_DLG"));
        Play.Wait(3.2f);
        Assert.Equal(Vector3.zero, DlgPosition("FAIL_DLG"));
        Assert.NotEqual(Vector3.zero, DlgPosition("FINISH_DLG"));
        // The counter no longer changes once the level is lost.
        string counter = Play.Text("Canvas/TitlePanel/timeCounter");
        Play.Wait(3);
        Assert.Equal(counter, Play.Text("Canvas/TitlePanel/timeCounter"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LateWinFindsNothingAndFoundPrizesAreNotOfferedAgain()
    {
        Level();
        // With under 30 seconds left, every treasure has gone, so the win finds nothing.
        Play.Wait(71);
        Tile("画").onClick();
        Tile("点").onClick();
        Tile("蛇").onClick();
        Play.Wait(3);
        Assert.Equal("很遗憾，解谜速度需要加快，什么东西也没有发现。。。", Play.Text("Canvas/FINISH_DLG/prize_show/Text"));
        Assert.Equal("还剩余 2 件【宝贝】没有收集到", Play.Text("Canvas/FINISH_DLG/prize_show/memo"));
        // A late win still raises knowledge by one, from 1 to 2.
        Assert.Equal(2, UserData.g_knum);
        // Prizes a late win did not collect are recorded as present but not found.
        Assert.True(UserDBHandler.bExistInPrizeTB("goods_丹青") && !UserDBHandler.bFinishInPrizeTB("goods_丹青"));

        // Saved as found: that prize is dropped from the level; with none left the dialog says so.
        UserDBHandler.savePrizes(new List<string> { "cygs_画龙点睛", "goods_丹青" },
            new List<string> { "cygs_画龙点睛" }, 1, 4);
        // Reloading rebuilds the level one treasure short, and the one left carries the goods
        // prize.
        Play.Scene("gm_hsjl");
        Assert.Equal(2, Play.Find("Canvas/treasurePanel").GetComponentsInChildren<Treasure>().Length);
        Assert.Equal("goods_丹青", Play.Find("Canvas/treasurePanel").GetComponentsInChildren<Treasure>()[1].m_prizeCode);
        UserDBHandler.savePrizes(new List<string> { "goods_丹青" },
            new List<string> { "goods_丹青" }, 1, 4);
        // With both prizes found, the win shows the message for having nothing left to find.
        Play.Scene("gm_hsjl");
        Tile("画").onClick();
        Tile("点").onClick();
        Tile("蛇").onClick();
        Play.Wait(3);
        Assert.Equal("你长舒了一口气，似乎心中的自信又增加了几分。", Play.Text("Canvas/FINISH_DLG/prize_show/Text"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TipAndTeaAreSpentSavedAndRefusedWhenNoneAreLeft()
    {
        GM_HSJL gm = Level();
        // A tip puts the right character in the focused box, moves focus on and spends one of two
        // tips, saved at once.
        gm.OnTipClick();
        Assert.Equal("画", Cell("画").m_disTxt);
        Assert.Equal((1, 1), (UserData.g_fuNum, PlayerPrefs.GetInt("fu_num")));
        Assert.Equal("1", Play.Text("Canvas/TitlePanel/tipBtn/Text"));
        Assert.Same(Cell("点"), gm.m_focusBox);
        gm.OnTipClick();
        gm.OnTipClick();
        // The third click finds no tips left and fills nothing.
        Assert.Equal("", Cell("蛇").m_disTxt);
        Assert.Equal((0, 0), (UserData.g_fuNum, PlayerPrefs.GetInt("fu_num", 9)));

        // Tea gives 50 seconds back but never more than the full time: one tick later 99 are left.
        Play.Wait(40);
        gm.OnTeaClick();
        Engine.Frame();
        Assert.Equal("你喝了一壶茶，顿时感觉精力充沛起来。", Play.Text("Canvas/toastPanel/toast(Clone)/Text"));
        // One of two teas is spent, and the count is saved at once.
        Assert.Equal((1, 1), (UserData.g_teaNum, PlayerPrefs.GetInt("tea_num")));
        Play.Wait(1);
        Assert.Equal(1f, Play.Get<Slider>("Canvas/TitlePanel/MPSlider").value, 3);
        // The third click finds no tea left and changes nothing.
        gm.OnTeaClick();
        gm.OnTeaClick();
        Assert.Equal((0, 0), (UserData.g_teaNum, PlayerPrefs.GetInt("tea_num", 9)));
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// Each row gives money and knowledge before and after, and the phrase the question shows: 50
    /// coins if there are at least 50, else one knowledge, else nothing.
    /// </summary>
    [Theory]
    [InlineData(60, 1, 10, 1, "花费 50 文")]
    [InlineData(49, 1, 49, 0, "扣除 1 点学识")]
    [InlineData(0, 0, 0, 0, "没钱又没文化")]
    public void AgainChargesCoinsElseKnowledgeElseNothingAndSkipsTheStory(int money, int knum, int moneyAfter, int knumAfter, string ask)
    {
        Level(story: true, money: money, knum: knum);
        Play.Get<HSJL_FinishDlg>("Canvas/FAIL_DLG").OnAgainClick();
        Assert.Contains(ask, Play.Text("Canvas/MessageBox/win/Text"));
        Play.Get<MessageBox>("Canvas/MessageBox").sureClick();
        Engine.RunFrames(2);
        Assert.Equal((moneyAfter, knumAfter), (UserData.g_money, UserData.g_knum));
        // The starting values are the defaults, so a key left unwritten passes only when nothing
        // was charged.
        Assert.Equal((moneyAfter, knumAfter), (PlayerPrefs.GetInt("role_money", money), PlayerPrefs.GetInt("role_knum", knum)));
        Assert.Null(Play.Find("Canvas/StoryDLG(Clone)"));
        // Four tiles, three plus the template, show the grid was built at once with no story in
        // the way.
        Assert.Equal(4, Play.Find("Canvas/opt_panel").GetComponentsInChildren<HSJL_OptBox>().Length);

        Play.Escape();
        Assert.Equal("SelectLevel", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Errors);
    }
}
