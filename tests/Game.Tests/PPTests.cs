/*
 * Plays the gm_pp level, where tiles cut from a sentence are dragged onto a character grid,
 * through the Play harness and checks what the player sees, earns and has saved. Each test begins
 * with Load, which resets the player, fills the static UserData and Global fields the level reads,
 * loads the scene and returns its GM_PP. Helpers read the private clock by reflection, find each
 * tile's intended cell and fake a drag by calling DragBox's pointer handlers in event order.
 * Because these statics and PlayerPrefs are shared, the tests rely on the harness running them one
 * at a time.
 */
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PPTests
{
    const string Finish = "Canvas/FINISH_DLG/";
    const string Note = "Canvas/toastPanel/noteDLG/Text";

    // A new player (100 coins, 1 knowledge, 2 fu, 2 tea) entering chapter 1 level 7 as SelectLevel does.
    static GM_PP Load(bool story = false, int mp = 100)
    {
        Play.NewPlayer();
        Play.Scene();
        UserData.g_mp = mp;
        // Level 7 is made the highest open one, which is why a win moves chapter1_enableNum to 8.
        UserData.g_chapter1_enableNum = 7;
        UserData.g_currChapter = 1;
        UserData.g_currLevel = 7;
        Global.g_onTimePause = false;
        Global.g_loadingLevelInfo = new LevelInfo { m_gmName = "gm_pp", m_dataFileName = "pp1" };
        Global.g_bEnableDialog = story;
        Play.Scene("gm_pp");
        Play.Wait(1);
        return Play.Get<GM_PP>("Canvas");
    }

    /// <summary>
    /// The tests treat 200 as the full clock: tea never lifts it past 200, and the pay is the share
    /// of 200 left, as a percentage.
    /// </summary>
    static int Remain(GM_PP gm) => (int)typeof(GM_PP).GetField("m_remainTime", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gm);
    static bool Played(string clip) => Global.g_audioManager.GetComponents<AudioSource>().Any(s => s.played.Contains(clip));
    /// <summary>
    /// Inactive Text children count too, so this is every character the tile carries, and its
    /// length is the tile's size.
    /// </summary>
    static string Word(GameObject box) => string.Concat(box.GetComponentsInChildren<Text>(true).Select(t => t.text));
    static bool Filled(GM_PP gm, int cell) => gm.m_cellList[cell].GetComponent<PP_Cell>().m_bFilled;

    // The cell each tile belongs on: tiles follow the sentence, punctuation cells (shown from the start) are skipped.
    static int Home(GM_PP gm, GameObject box)
    {
        // Walks the tiles in list order along the grid: before each tile, cells that already show
        // text (the punctuation) are skipped, then the tile's length is added. For example, tiles
        // 见兔 and 而顾犬 get 0 and 2; the cursor then reaches 5, the comma, so the next tile gets 6.
        // This only holds before tiles are placed, since placed tiles also write their characters
        // into the cells. A box not in the list gives -1.
        int at = 0;
        foreach (GameObject b in gm.m_optBoxList)
        {
            while (gm.m_cellList[at].transform.Find("Text").GetComponent<Text>().text != "") at++;
            if (b == box) return at;
            at += Word(b).Length;
        }
        return -1;
    }

    // Drags a tile and lets go with its first character over cell `at` (or at a point), as the event system delivers it.
    static void Drop(GM_PP gm, GameObject box, int at, Vector3? point = null)
    {
        DragBox d = box.GetComponent<DragBox>();
        // m_type is the tile's length minus one, and each step moves the drop point 40 units
        // right, so a three-character tile is let go 80 units right of the cell's position.
        Vector3 p = point ?? gm.m_cellList[at].transform.position + new Vector3(40 * (int)d.m_type, 0, 0);
        Input.Move(p);
        PointerEventData e = new PointerEventData { position = p };
        // Begin, drag and end run in that order, as a real drag delivers them, and the frame after
        // lets the drop take effect.
        d.OnBeginDrag(e);
        d.OnDrag(e);
        d.OnEndDrag(e);
        Engine.Frame();
    }

    // Puts every tile not yet on the grid, in order, on the first empty cell.
    static void Solve(GM_PP gm)
    {
        // Only tiles with m_startPosIndex -1, still off the grid, are moved, and ToArray fixes
        // that set before any drop changes it. Taken in list order, each onto the first unfilled
        // cell, they spell out the sentence, as the first test checks.
        foreach (GameObject box in gm.m_optBoxList.Where(b => b.GetComponent<DragBox>().m_startPosIndex == -1).ToArray())
            Drop(gm, box, gm.m_cellList.FindIndex(c => !c.GetComponent<PP_Cell>().m_bFilled));
    }

    [Fact]
    public void BothSentencesRebuiltWinPaySaveThePrizesOpenLevelEightAndShowCardsRoleAndIdioms()
    {
        GM_PP gm = Load(story: true);
        Assert.Equal("夫子", Play.Text("Canvas/StoryDLG(Clone)/rect/npc/Text"));
        Assert.Empty(gm.m_cellList);
        Play.Get<StoryDLG>("Canvas/StoryDLG(Clone)").skip();
        Play.Wait(1);
        Assert.NotNull(Play.Find("Canvas/CLOUD_DLG(Clone)"));
        Assert.Equal(22, gm.m_cellList.Count);
        Assert.Equal("——《战国策·楚策四》", Play.Text("Canvas/GridPanel/miscPanel/Writer"));

        Solve(gm);
        Play.Wait(1.5f);
        Assert.Equal("见兔而顾犬，未为晚也；亡羊而补牢，未为迟也。", string.Concat(gm.m_cellList.Select(c => c.transform.Find("Text").GetComponent<Text>().text)));
        Assert.Single(Play.Find("Canvas/TitlePanel").GetComponentsInChildren<Image>(), i => i.name == "treasure");
        gm.nextQuestion();
        Play.Wait(1);
        Assert.Equal("——《庄子·秋水》", Play.Text("Canvas/GridPanel/miscPanel/Writer"));
        Solve(gm);
        Play.Wait(6.5f);

        // Pay is the whole percent of the 200-second clock left: 190 seconds left gives 95, shown
        // as 95% and paid as 95 coins.
        int pay = (int)(100.0f * Remain(gm) / 200);
        Assert.InRange(pay, 90, 99);
        // A dialog is shown by moving it to the canvas origin, and a hidden one waits at y 1500.
        Assert.Equal(Vector3.zero, Play.Find("Canvas/FINISH_DLG").transform.localPosition);
        Assert.Equal((pay + "%", pay.ToString()), (Play.Text(Finish + "data_show/jingli_txt"), Play.Text(Finish + "data_show/jiangli_txt")));
        Assert.Equal(("你已经收集齐全部的【宝贝】", "学识+2"), (Play.Text(Finish + "prize_show/memo"), Play.Text(Finish + "prize_show/prizeText")));
        // Knowledge 4 is the starting 1, plus 1 for the win, plus 1 for each of the two prizes.
        Assert.Equal((100 + pay, 4, 8), (UserData.g_money, UserData.g_knum, UserData.g_chapter1_enableNum));
        Assert.Equal((100 + pay, 4, 8), (PlayerPrefs.GetInt("role_money"), PlayerPrefs.GetInt("role_knum"), PlayerPrefs.GetInt("chapter1_enableNum")));
        Assert.True(UserDBHandler.bFinishInPrizeTB("book_战国策") && UserDBHandler.bFinishInPrizeTB("people_庄子"));
        Assert.Equal(2, Play.Find(Finish + "prize_show").GetComponentsInChildren<PrizeItem>().Length);

        PP_FinishDlg dlg = Play.Get<PP_FinishDlg>("Canvas/FINISH_DLG");
        dlg.OnRoleBtn();
        dlg.showFinishCYList();
        Engine.Frame();
        Assert.NotEmpty(Play.Find("Canvas/roleWindow").GetComponents<RoleWindow>());
        Assert.Equal(("亡羊补牢", "井底之蛙"), (Play.Text("Canvas/RelatedCYList_DLG/rect/list/item0/Text"), Play.Text("Canvas/RelatedCYList_DLG/rect/list/item1/Text")));
        dlg.contiuneBtnClick();
        Engine.RunFrames(2);
        Assert.Equal("SelectLevel", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SentencesAreCutIntoOneToFourCharacterTilesThatNeverCrossARowAndPunctuationIsPrefilled()
    {
        GM_PP gm = Load();
        MethodInfo newQuestion = typeof(GM_PP).GetMethod("newQuestion", BindingFlags.NonPublic | BindingFlags.Instance);
        string[] sentences = { "见兔而顾犬，未为晚也；亡羊而补牢，未为迟也。", "井蛙不可以语于海者，拘于虚也。" };
        // Twenty seeds alternate between the two sentences. InitState makes each cut repeatable,
        // and the private newQuestion is invoked by reflection with the sentence index.
        for (int seed = 0; seed < 20; seed++)
        {
            Random.InitState(seed);
            newQuestion.Invoke(gm, new object[] { seed % 2 });
            Engine.Frame();
            string s = sentences[seed % 2];
            Assert.Equal(s.Length, gm.m_cellList.Count);
            // The filled cells must be exactly the punctuation, and the tiles joined in list order
            // must spell the rest.
            Assert.Equal(s.Select(c => "，；。".Contains(c)), gm.m_cellList.Select(c => c.GetComponent<PP_Cell>().m_bFilled));
            Assert.Equal(string.Concat(s.Where(c => !"，；。".Contains(c))), string.Concat(gm.m_optBoxList.Select(Word)));
            Assert.Equal(gm.m_optBoxList.Count, gm.m_optBoxList.Select(b => b.name).Distinct().Count());
            foreach (GameObject box in gm.m_optBoxList)
            {
                int len = Word(box).Length, at = Home(gm, box);
                // A tile must stay inside its 8-cell row: three characters homed at cell 6 give 6
                // % 8 + 3 = 9 and fail, while at cell 5 they give 8 and pass.
                Assert.Equal(len, (int)box.GetComponent<DragBox>().m_type + 1);
                Assert.True(at % 8 + len <= 8, s + " tile " + Word(box) + " at " + at);
            }
            Assert.Equal(1, gm.m_optBoxList.Count(b => b.GetComponent<DragBox>().getTreasureCode() != ""));
        }
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TipsRevealOneMoreWordPerSentenceAndTeaAddsFiftySecondsBothSpentSavedAndRefusedAtZero()
    {
        GM_PP gm = Load();
        string first = Word(gm.m_optBoxList[0]), second = Word(gm.m_optBoxList[1]);
        gm.OnTipClick();
        Assert.Equal(" " + first, Play.Text(Note));
        gm.OnTipClick();
        Assert.Equal(" " + first + " " + second, Play.Text(Note));
        // A default of 9 makes the saved-value check fail if the count was never written.
        Assert.Equal((0, 0), (UserData.g_fuNum, PlayerPrefs.GetInt("fu_num", 9)));
        Assert.Equal("0", Play.Text("Canvas/TitlePanel/tipBtn/Text"));
        gm.OnTipClick();
        Assert.True(Played("alert"));
        Assert.Equal(0, UserData.g_fuNum);

        // The count of words shown starts again on the second sentence.
        gm.closeNoteDLG();
        gm.nextQuestion();
        UserData.g_fuNum = 1;
        gm.OnTipClick();
        Assert.Equal(" " + Word(gm.m_optBoxList[0]), Play.Text(Note));

        // About 60 seconds have run, so roughly 140 of 200 remain; the range absorbs frame
        // rounding.
        Play.Wait(60);
        int left = Remain(gm);
        Assert.InRange(left, 135, 145);
        gm.OnTeaClick();
        Assert.Equal(left + 50, Remain(gm));
        // The second tea would reach about 239 and is capped at 200. Both starting teas are now
        // gone and saved as 0.
        gm.OnTeaClick();
        Assert.Equal(200, Remain(gm));
        Assert.Equal((0, 0), (UserData.g_teaNum, PlayerPrefs.GetInt("tea_num", 9)));
        Engine.Frame();
        Assert.Equal("你喝了一壶茶，顿时感觉精力充沛起来。", Play.Find("Canvas/toastPanel").GetComponentsInChildren<Text>().Last().text);
        Play.Wait(10);
        left = Remain(gm);
        gm.OnTeaClick();
        Assert.Equal(left, Remain(gm));
        Assert.Equal("0", Play.Text("Canvas/TitlePanel/teaBtn/Text"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RefusedDropsSnapBackAMovedTreasureIsLostSavedUnfinishedAndOfferedAgainOnReplay()
    {
        GM_PP gm = Load();
        // A tile over the first comma is refused and goes back; one let go over no cell stays where it is.
        GameObject multi = gm.m_optBoxList.First(b => Word(b).Length > 1);
        Vector3 home = multi.transform.position;
        // At cell 4, a tile of two or more characters covers cell 5, the first comma. The drop is
        // refused and the tile goes back to its tray spot with index -1.
        Drop(gm, multi, 4);
        Assert.Equal(home, multi.transform.position);
        Assert.Equal(-1, multi.GetComponent<DragBox>().m_startPosIndex);
        Drop(gm, multi, 0, new Vector3(0, -600, 0));
        Assert.Equal(new Vector3(0, -600, 0), multi.transform.position);
        // Cells 5, 10, 16 and 21 are the punctuation of the 22-character sentence, so no tile got
        // placed.
        Assert.Equal(new[] { 5, 10, 16, 21 }, Enumerable.Range(0, 22).Where(i => Filled(gm, i)));

        // The treasure tile keeps its prize when put down again on the same cell, and loses it when moved.
        GameObject box = gm.m_optBoxList.First(b => b.GetComponent<DragBox>().getTreasureCode() != "");
        int own = Home(gm, box);
        Drop(gm, box, own);
        Drop(gm, box, own);
        Play.Wait(1.3f);
        Assert.Equal("book_战国策", box.GetComponent<DragBox>().getTreasureCode());
        // The target is on another row and starts a run of at least four free cells (11 to 15, or
        // 0 to 4), so a tile of any size fits there.
        Drop(gm, box, own < 8 ? 11 : 0);
        Assert.Equal(own < 8 ? 11 : 0, box.GetComponent<DragBox>().m_startPosIndex);
        // Moving the tile frees its old cell, and after the wait the prize is gone from the tile.
        Assert.False(Filled(gm, own));
        Play.Wait(1.3f);
        Assert.Equal("", box.GetComponent<DragBox>().getTreasureCode());
        Assert.False(box.transform.Find("treasure").gameObject.activeSelf);
        Drop(gm, box, own);
        Vector3 placed = box.transform.position;
        // A refused drop of a tile already on the grid puts it back on its cell, not in the tray.
        Drop(gm, box, 5);
        Assert.Equal((placed, own), (box.transform.position, box.GetComponent<DragBox>().m_startPosIndex));
        Assert.True(Filled(gm, own));

        Solve(gm);
        Play.Wait(1.5f);
        gm.nextQuestion();
        Play.Wait(1);
        Solve(gm);
        Play.Wait(6.5f);
        // With one prize missed, knowledge is 1 + 1 for the win + 1 prize = 3.
        Assert.Equal(("还剩余 1 件【宝贝】没有收集到", "学识+1"), (Play.Text(Finish + "prize_show/memo"), Play.Text(Finish + "prize_show/prizeText")));
        Assert.Equal(3, UserData.g_knum);
        // The missed prize stays recorded but unfinished, and the replay offers only that prize,
        // on exactly one tile.
        Assert.True(UserDBHandler.bExistInPrizeTB("book_战国策") && !UserDBHandler.bFinishInPrizeTB("book_战国策"));
        Assert.True(UserDBHandler.bFinishInPrizeTB("people_庄子"));

        Play.Get<PP_FinishDlg>("Canvas/FINISH_DLG").OnAgainClick();
        Play.Get<MessageBox>("Canvas/MessageBox").sureClick();
        Play.Wait(1);
        gm = Play.Get<GM_PP>("Canvas");
        Assert.Equal(new[] { "book_战国策" }, gm.m_rawMapData.prizeList);
        Assert.Equal("book_战国策", gm.m_optBoxList.Select(b => b.GetComponent<DragBox>().getTreasureCode()).Single(c => c != ""));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheSecondSentenceSolvedSecondsBeforeTheClockRunsOutWins()
    {
        GM_PP gm = Load();
        Solve(gm);
        Play.Wait(1.5f);
        gm.nextQuestion();
        Play.Wait(Remain(gm) - 3);
        Solve(gm);
        Play.Wait(6.5f);
        Assert.Equal(Vector3.zero, Play.Find("Canvas/FINISH_DLG").transform.localPosition);
        Assert.Equal(new Vector3(0, 1500, 0), Play.Find("Canvas/FAIL_DLG").transform.localPosition);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TimeRunningOutShowsTheFailDialogAndAgainChargesFiftyCoinsElseOneKnowledgeElseNothing()
    {
        GM_PP gm = Load(mp: 5);
        Play.Wait(9.5f);
        // By 9.5 seconds the slider reads 100 but the fail dialog is still parked. Within 3 more
        // seconds it is on screen with the fail sound, and the clock is at 0.
        Assert.Equal(100, Play.Get<Slider>("Canvas/TitlePanel/MPSlider").value);
        Assert.Equal(new Vector3(0, 1500, 0), Play.Find("Canvas/FAIL_DLG").transform.localPosition);
        Play.Wait(3);
        Assert.Equal(Vector3.zero, Play.Find("Canvas/FAIL_DLG").transform.localPosition);
        Assert.True(Played("fail"));
        Play.Wait(2);
        Assert.Equal(0, Remain(gm));

        // Again takes 50 coins while 50 are there, then 1 knowledge, then nothing. From 100 coins
        // and 1 knowledge that leaves 50/1, 0/1, 0/0 and 0/0, and each round restarts the level
        // without the story.
        string[] asks = { "重新来一次需要花费 50 文", "重新来一次需要花费 50 文", "你穷得连50文都没有了，重来一次需要扣除 1 点学识", "你没钱又没文化，好惨。赶快多学习点！" };
        (int, int)[] left = { (50, 1), (0, 1), (0, 0), (0, 0) };
        for (int i = 0; i < 4; i++)
        {
            Play.Get<PP_FinishDlg>("Canvas/FAIL_DLG").OnAgainClick();
            Assert.Equal(asks[i], Play.Text("Canvas/MessageBox/win/Text"));
            Play.Get<MessageBox>("Canvas/MessageBox").sureClick();
            Play.Wait(0.5f);
            // The default of 1 matches the starting knowledge in case that key has not been saved
            // yet.
            Assert.Equal(left[i], (PlayerPrefs.GetInt("role_money"), PlayerPrefs.GetInt("role_knum", 1)));
            Assert.Equal("gm_pp", SceneManager.GetActiveScene().name);
            Assert.Null(Play.Find("Canvas/StoryDLG(Clone)"));
            Assert.Equal(22, Play.Get<GM_PP>("Canvas").m_cellList.Count);
        }

        Play.Escape();
        Assert.Equal("SelectLevel", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Errors);
    }
}
