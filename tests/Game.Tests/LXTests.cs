/*
 * Drives the gm_lx leaf-linking level from start to end with the shared Play, Engine and Input
 * helpers, and checks payouts, lives, items, replays and saved prizes. Each test begins with
 * Enter, which resets the player, puts coins, knowledge and chapter-1 progress in PlayerPrefs,
 * sets the globals the level scene reads, and then loads the scene. The helpers find leaves under
 * the grid and pair them by their shared m_timuItem. A link is simulated as hover, press, drag and
 * release, with one frame for each step. SolveGroup clears a group, linking the leaf that carries
 * a floating treasure first so the prize is collected, and the tests then read UI text,
 * PlayerPrefs and the prize table.
 */
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LXTests
{
    // A player with chapter 1's first four levels won enters lx1 (level 5) as SelectLevel sends them.
    static void Enter(bool story, int money = 100, int knum = 1)
    {
        Play.NewPlayer();
        PlayerPrefs.SetInt("role_money", money);
        PlayerPrefs.SetInt("role_knum", knum);
        // Five enabled levels leaves level 5 open, so a win raises the count to 6, which the first
        // test asserts.
        PlayerPrefs.SetInt("chapter1_enableNum", 5);
        Play.Scene();
        // These globals are set just before gm_lx loads, in the same way SelectLevel leaves them.
        // The story argument decides whether the story dialog opens on entry.
        Global.g_loadingLevelInfo = new LevelInfo { m_gmName = "gm_lx", m_dataFileName = "lx1" };
        UserData.g_currChapter = 1;
        UserData.g_currLevel = 5;
        Global.g_bEnableDialog = story;
        Play.Scene("gm_lx");
    }

    /// <summary>
    /// The leaves are fetched again on every call, so leaves of pairs already linked and removed
    /// are no longer counted.
    /// </summary>
    static List<LX_Leaf> Leaves() => Play.Find("Canvas/Image/grid").GetComponentsInChildren<LX_Leaf>().ToList();
    /// <summary>
    /// Finds the other leaf with the same m_timuItem. First throws if no such leaf is left.
    /// </summary>
    static LX_Leaf Partner(LX_Leaf a) => Leaves().First(l => l != a && l.m_timuItem == a.m_timuItem);
    /// <summary>
    /// Lives are read from the icons: life n is held while the nth icon is active.
    /// </summary>
    static bool Life(int n) => Play.Find("Canvas/Image/titlePanel/lifeDis/lifeIcon" + n).activeSelf;
    /// <summary>
    /// Returns the first Treasure whose m_bAppear is set, or null when none is showing.
    /// </summary>
    static Treasure Floating() => Engine.AllObjects(false).SelectMany(g => g.GetComponents<Treasure>()).FirstOrDefault(t => t.m_bAppear);

    // Hover a (the leaf's event trigger), press on it, drag and release at b.
    static void Link(LX_Leaf a, Vector3 b)
    {
        a.OnMouseEnter(null);
        Input.Press(a.transform.position);
        // A frame after each input step lets the leaf see the press, the move and the release as
        // separate events.
        Engine.Frame();
        Input.Move(b);
        Engine.Frame();
        Input.Release(b);
        Engine.Frame();
    }

    // Links the rest of the group, the leaf carrying a treasure first when one floats.
    static void SolveGroup()
    {
        // The 2.5 s waits let the group appear and let each linked pair leave before the leaves
        // are looked up again.
        Play.Wait(2.5f);
        // Five links clear the ten leaves of a group. Leaves()[0] is always unsolved, because
        // solved leaves are removed.
        for (int i = 0; i < 5; i++)
        {
            Treasure t = Floating();
            // A floating treasure's m_bind_object is a leaf, so linking that leaf first picks up
            // the prize.
            LX_Leaf a = t != null ? t.m_bind_object.GetComponent<LX_Leaf>() : Leaves()[0];
            Link(a, Partner(a).transform.position);
            Play.Wait(2.5f);
        }
    }

    static bool Finished(string code)
    {
        // checkItemInPrizeTB fills a name through ref, which is not used here. The last test shows
        // that a prize saved but missed returns false.
        string name = "";
        return UserDBHandler.checkItemInPrizeTB(code, ref name);
    }

    [Fact]
    public void WinningPaysSavesPrizesAndOpensTheNextLevel()
    {
        Enter(story: true);
        Play.Wait(2.5f);
        Assert.Equal("河上的桥断了，只剩一片片浮在水面的树叶。", Play.Text("Canvas/StoryDLG(Clone)/rect/dialog/Text"));
        // The clouds appear only after the story is skipped.
        Assert.Null(Play.Find("Canvas/CLOUD_DLG(Clone)"));
        Play.Get<StoryDLG>("Canvas/StoryDLG(Clone)").skip();
        Engine.Frame();
        Assert.NotNull(Play.Find("Canvas/CLOUD_DLG(Clone)"));
        // Ten leaves make the five pairs of the first group; leaves with direction 0 hold the left
        // halves, in grid order.
        Assert.Equal(10, Leaves().Count);
        Assert.Equal(new[] { "守株", "画蛇", "亡羊", "狐假", "刻舟" },
            Leaves().Where(l => l.m_direction == 0).Select(l => l.transform.Find("Text").GetComponent<Text>().text));

        SolveGroup();
        // After the first group is cleared, the grid refills with the second group's left halves.
        Assert.Equal(new[] { "掩耳", "卧薪", "破釜", "纸上", "画龙" },
            Leaves().Where(l => l.m_direction == 0).Select(l => l.m_timuItem.m_left));
        SolveGroup();
        // Gives the finish dialog time to come up after the last pair.
        Play.Wait(3);

        // Coins: the percent of the 100 s left (about 35 s were played); knowledge: 1 + 2 prizes.
        int pay = int.Parse(Play.Text("Canvas/FINISH_DLG/data_show/jiangli_txt"));
        Assert.InRange(pay, 60, 70);
        Assert.Equal(pay + "%", Play.Text("Canvas/FINISH_DLG/data_show/jingli_txt"));
        // The pay is added to the 100 starting coins.
        Assert.Equal(100 + pay, PlayerPrefs.GetInt("role_money"));
        Assert.Equal(4, PlayerPrefs.GetInt("role_knum"));
        Assert.Equal("学识+2", Play.Text("Canvas/FINISH_DLG/prize_show/prizeText"));
        Assert.Equal("你已经收集齐全部的【宝贝】", Play.Text("Canvas/FINISH_DLG/prize_show/memo"));
        Assert.Equal(2, Play.Find("Canvas/FINISH_DLG/prize_show").GetComponentsInChildren<PrizeItem>().Length);
        Assert.True(Finished("goods_玉佩") && Finished("people_孟子"));
        // The win unlocks level 6.
        Assert.Equal(6, PlayerPrefs.GetInt("chapter1_enableNum"));
        // A local position of zero means the dialog has slid into view; while hidden it sits at
        // (0, 1500), as the loss test shows.
        Assert.Equal(Vector3.zero, Play.Find("Canvas/FINISH_DLG").transform.localPosition);

        LX_FinishDlg dlg = Play.Get<LX_FinishDlg>("Canvas/FINISH_DLG");
        dlg.showFinishCYList();
        // item9 is the tenth row, so the idioms of both groups are listed.
        Assert.Equal("画龙点睛", Play.Text("Canvas/RelatedCYList_DLG/rect/list/item9/Text"));
        dlg.OnRoleBtn();
        Assert.NotNull(Play.Find("Canvas/roleWindow"));
        dlg.contiuneBtnClick();
        Engine.Frame();
        Assert.Equal("SelectLevel", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void OnlyADifferentActiveLeafIsJudgedAndTwoWrongLinksLose()
    {
        Enter(story: false);
        Play.Wait(1.5f);
        LX_Leaf a = Leaves().First(l => l.m_timuItem.m_left == "守株");
        // Releasing on the same leaf, or far off the grid at (2000, 2000), is not judged: no line
        // particle shows, no leaf goes and no life is lost.
        Link(a, a.transform.position);
        Link(a, new Vector3(2000, 2000, 0));
        Assert.False(Play.Find("Canvas/Image/LineParticle").activeSelf);
        Play.Wait(2);
        Assert.Equal(10, Leaves().Count);
        Assert.True(Life(2));

        Vector3 aPos = a.transform.position;
        Link(a, Partner(a).transform.position);
        // The line particle starts at the dragged leaf's position.
        Assert.Equal(aPos, Play.Get<LineParticle>("Canvas/Image/LineParticle").GetPosition(0));
        Play.Wait(2.5f);
        // The correct pair is removed, which leaves 8 leaves.
        Assert.Equal(8, Leaves().Count);

        // A wrong link costs a life when the hammer lands, not on release.
        LX_Leaf b = Leaves().First(l => l.m_direction == 0);
        // c is a right-half leaf from another pair, so this link is wrong.
        LX_Leaf c = Leaves().First(l => l.m_direction == 1 && l.m_timuItem != b.m_timuItem);
        Vector3 cPos = c.transform.position;
        Link(b, cPos);
        // 0.55 s after release the life is still shown; by 1.25 s it is gone.
        Play.Wait(0.55f);
        Assert.True(Life(2));
        Play.Wait(0.7f);
        Assert.False(Life(2));
        Assert.True(Life(1));
        // The wrong partner stays where it was and is not removed.
        Assert.Equal(cPos, c.transform.position);
        Assert.Equal(8, Leaves().Count);

        Assert.Equal(new Vector3(0, 1500, 0), Play.Find("Canvas/FAIL_DLG").transform.localPosition);
        // A second wrong link takes the last life and brings the fail dialog into view.
        Link(b, cPos);
        Play.Wait(2);
        Assert.False(Life(1));
        Assert.Equal(Vector3.zero, Play.Find("Canvas/FAIL_DLG").transform.localPosition);
        LX_FinishDlg fail = Play.Get<LX_FinishDlg>("Canvas/FAIL_DLG");
        fail.showFinishCYList();
        // The fail list holds only the one idiom that was solved.
        Assert.Equal("守株待兔", Play.Text("Canvas/RelatedCYList_DLG/rect/list/item0/Text"));
        Assert.Null(Play.Find("Canvas/RelatedCYList_DLG/rect/list/item1"));
        // No coins are paid and the prize is not saved after a loss.
        Assert.Equal(100, UserData.g_money);
        Assert.False(UserDBHandler.bExistInPrizeTB("goods_玉佩"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void GinsengAndCharmAreSpentSavedAndRefusedWhenNoneAreLeft()
    {
        Enter(story: false);
        GM_LX gm = Play.Get<GM_LX>("Canvas");
        // Two ginseng take a new player from 2 lives to 4 and spend the whole stock. A third click
        // with none left adds no life.
        gm.OnEatFoodClick();
        gm.OnEatFoodClick();
        Assert.True(Life(4));
        Assert.Equal(0, PlayerPrefs.GetInt("sheng_num", -1));
        Assert.Equal("0", Play.Text("Canvas/Image/titlePanel/shengBtn/Text"));
        gm.OnEatFoodClick();
        Assert.False(Life(5));

        // With 3 given, the first click reaches five lives; the second is refused at five and
        // spends nothing, so 2 remain.
        UserData.g_shengNum = 3;
        gm.OnEatFoodClick();
        gm.OnEatFoodClick();
        Assert.True(Life(5));
        Assert.Equal(2, UserData.g_shengNum);

        // The charm shows the first unsolved idiom for five seconds; no second one meanwhile.
        gm.OnTipClick();
        Assert.Equal("守株待兔", Play.Text("Canvas/Image/fu/Text"));
        // A second charm while one is showing is not spent, so 1 is left.
        gm.OnTipClick();
        Assert.Equal(1, PlayerPrefs.GetInt("fu_num", -1));
        Play.Wait(5.1f);
        Assert.False(Play.Find("Canvas/Image/fu").activeSelf);
        // After the first charm hides, this click spends the last one. The click after it, with
        // none left, shows nothing.
        gm.OnTipClick();
        Play.Wait(5.1f);
        gm.OnTipClick();
        Assert.False(Play.Find("Canvas/Image/fu").activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("fu_num", -1));
        Assert.Equal("0", Play.Text("Canvas/Image/titlePanel/fuBtn/Text"));

        // The lives bought in the first group are kept in the second: a wrong link there leaves four.
        SolveGroup();
        LX_Leaf b = Leaves().First(l => l.m_direction == 0);
        // Links a left half to the right half of a different pair, which costs one life.
        Link(b, Leaves().First(l => l.m_direction == 1 && l.m_timuItem != b.m_timuItem).transform.position);
        Play.Wait(2);
        Assert.True(Life(4));
        Assert.False(Life(5));
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(50, 1, 0, 1)]
    [InlineData(49, 1, 49, 0)]
    [InlineData(0, 0, 0, 0)]
    public void AgainChargesCoinsElseKnowledgeAndReplaysWithoutTheStory(int money, int knum, int moneyAfter, int knumAfter)
    {
        Enter(story: true, money, knum);
        // The again button on the hidden fail dialog works before any loss. sureClick confirms the
        // charge in the message box.
        Play.Get<LX_FinishDlg>("Canvas/FAIL_DLG").OnAgainClick();
        Play.Get<MessageBox>("Canvas/MessageBox").sureClick();
        // Two frames let the scene reload.
        Engine.Frame();
        Engine.Frame();
        Assert.Equal(moneyAfter, UserData.g_money);
        Assert.Equal(knumAfter, UserData.g_knum);
        Assert.Equal(knumAfter, PlayerPrefs.GetInt("role_knum", -1));
        Assert.Equal("gm_lx", SceneManager.GetActiveScene().name);
        // The replay skips the story even though the story was enabled on entry.
        Assert.Null(Play.Find("Canvas/StoryDLG(Clone)"));
        Assert.Equal(10, Leaves().Count);

        // Escape leaves the level for SelectLevel.
        Play.Escape();
        Assert.Equal("SelectLevel", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AMissedPrizeIsSavedUnfinishedAndAFinishedOneIsNotOfferedAgain()
    {
        Enter(story: false);
        // Records goods_玉佩 as collected for chapter 1, level 5, so the reloaded level offers only
        // the other prize.
        UserDBHandler.savePrizes(new List<string> { "goods_玉佩" }, new List<string> { "goods_玉佩" }, 1, 5);
        // The scene is loaded again so the level reads the updated prize table.
        Play.Scene("gm_lx");

        // One prize left: it floats over one of the two groups; let it drift off unpicked.
        Play.Wait(12);
        // Twelve seconds give a treasure that appeared time to drift off without being picked.
        Assert.Null(Floating());
        SolveGroup();
        Play.Wait(12);
        Assert.Null(Floating());
        SolveGroup();
        Play.Wait(3);
        Assert.Equal("还剩余 1 件【宝贝】没有收集到", Play.Text("Canvas/FINISH_DLG/prize_show/memo"));
        Assert.Equal("终于过了桥，你庆幸地松了一口气。", Play.Text("Canvas/FINISH_DLG/prize_show/Text"));
        // Knowledge is 1 at start plus 1 for the win, with no prize points added.
        Assert.Equal(2, UserData.g_knum);
        // The missed prize is stored but not marked finished, while the earlier prize stays
        // finished.
        Assert.True(UserDBHandler.bExistInPrizeTB("people_孟子"));
        Assert.False(Finished("people_孟子"));
        Assert.True(Finished("goods_玉佩"));
        Assert.Empty(Engine.Errors);
    }
}
