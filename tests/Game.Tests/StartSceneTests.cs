/*
 * Checks the start scene for a new player: the agreement window on first run, the background
 * music, the window each menu button opens, and leaving for chapter selection.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartSceneTests
{
    [Fact]
    public void FirstRunAsksForAgreementThenLaterRunsGoStraightIn()
    {
        Play.NewPlayer();
        Play.Scene();
        Play.Wait(3);

        Assert.Equal("开始游历", Play.Text("Canvas/Image/btnPanel/startBtn/Text"));
        Assert.NotNull(Play.Find("Canvas/AlertWin"));
        AudioSource bgm = Global.g_audioManager.GetComponents<AudioSource>()[0];
        Assert.Equal("start", bgm.clip.name);
        Assert.True(bgm.isPlaying);

        // Disagreeing keeps the window up and shows a message about the user agreement (用户协议).
        Play.Get<AlertWin>("Canvas/AlertWin").disagree();
        Engine.Frame();
        Assert.NotNull(Play.Find("Canvas/AlertWin"));
        Assert.Contains("用户协议", Play.Text("Canvas/MessageBox/win/Text"));
        Assert.True(Play.Find("Canvas/MessageBox/win/sureBtn").activeSelf);

        Play.Get<AlertWin>("Canvas/AlertWin").agree();
        Engine.Frame();
        Assert.Null(Play.Find("Canvas/AlertWin"));
        // Agreeing closes the window and saves firstRun as 0. The default of 1 would fail the
        // check if nothing was written.
        Assert.Equal(0, PlayerPrefs.GetInt("firstRun", 1));

        // Restart keeps the same persistent folder, so the saved firstRun skips the window, and
        // only one AudioManager root exists after the second start.
        Play.Restart();
        Play.Scene();
        Play.Wait(3);
        Assert.Null(Play.Find("Canvas/AlertWin"));
        Assert.Single(Engine.Roots, r => r.GetComponents<AudioManager>().Length == 1);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ButtonsOpenTheirWindowsAndStartLeavesForTheChapters()
    {
        Play.NewPlayer();
        Play.Scene();
        StartScene start = Play.Get<StartScene>("Canvas");

        // Each window shows new-player values: 100 coins, music on, 2 teas and the dictionary's
        // first idiom.
        start.OnRoleBtn();
        Assert.Equal("100文", Play.Text("Canvas/roleWindow/rect/info/money"));
        start.OnSettingBtn();
        Assert.True(Play.Get<UnityEngine.UI.Toggle>("Canvas/settingWindow/rect/music/Toggle").isOn);
        start.OnShopBtn();
        Assert.Equal("2", Play.Text("Canvas/shopWindow/rect/goods/tea/num"));
        start.OnTestBtn();
        Assert.NotNull(Play.Find("Canvas/testWindow").GetComponents<TestWnd>().SingleOrDefault());
        start.OnDictionaryBtn();
        Assert.Equal("守株待兔", Play.Text("Canvas/dictionaryWindow/rect/bottom_Panel/ScrollViewVertical/item0/Text"));

        start.OnStartBtn();
        Engine.Frame();
        Assert.Equal("SelectChapter", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Errors);
    }
}
