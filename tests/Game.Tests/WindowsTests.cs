/*
 * Drives the start screen's windows end to end through the Play and Engine helpers. Each test gets
 * a new player and a fresh scene from Start, then opens a window with a StartScene button. It acts
 * on components fetched by hierarchy path and checks UI text, UserData fields, PlayerPrefs and
 * database queries. Some tests call Play.Restart and Play.Scene to prove that choices survive a
 * reload. Engine.Frame follows actions whose results appear only on the next frame, and most tests
 * end by asserting that Engine.Errors stayed empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ReuseScroller;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class WindowsTests
{
    /// <summary>
    /// Hierarchy path of the dictionary scroll view; single cells are reached by appending /itemN
    /// to it.
    /// </summary>
    const string DictList = "Canvas/dictionaryWindow/rect/bottom_Panel/ScrollViewVertical";
    /// <summary>
    /// Text of the shared MessageBox, read by the feedback and shop tests to check what the player
    /// was told.
    /// </summary>
    const string MessageText = "Canvas/MessageBox/win/Text";

    /// <summary>
    /// Every test begins here so it runs against a new player's data and a freshly loaded start
    /// scene; the StartScene component on Canvas is the entry point for opening each window.
    /// </summary>
    static StartScene Start()
    {
        Play.NewPlayer();
        Play.Scene();
        return Play.Get<StartScene>("Canvas");
    }

    /// <summary>
    /// Reads the idiom names in the order of the DicViewCell components under the scroll view, so
    /// an empty list yields an empty array.
    /// </summary>
    static string[] Rows() =>
        Play.Find(DictList).GetComponentsInChildren<DicViewCell>().Select(c => c.transform.Find("Text").GetComponent<Text>().text).ToArray();

    /// <summary>
    /// Types into the search field and presses search as a player would; the frame afterwards lets
    /// the list rebuild before Rows reads it.
    /// </summary>
    static void Search(string text)
    {
        Play.Get<InputField>("Canvas/dictionaryWindow/rect/top_Panel/InputField").text = text;
        Play.Get<DictionaryWindow>("Canvas/dictionaryWindow").OnSearchBtnClick();
        Engine.Frame();
    }

    [Fact]
    public void DictionaryListsSearchesAndShowsTheDetail()
    {
        StartScene start = Start();
        start.OnDictionaryBtn();
        Engine.Frame();
        // The full list comes from DBHandler with an empty name, so the first assertion ties the
        // unfiltered window list to the database query rather than to a fixed count.
        string[] all = DBHandler.searchCyByName("").ToArray();
        Assert.Equal(all, Rows());
        Assert.Equal(new[] { "守株待兔", "画蛇添足", "亡羊补牢" }, Rows().Take(3));

        // A one-character query keeps names containing it, a query with no match empties the list,
        // and a query of only spaces acts like an empty one and restores the full list.
        Search("画");
        Assert.Equal(new[] { "画蛇添足", "画龙点睛" }, Rows());
        Search("没有这个");
        Assert.Empty(Rows());
        Search("  ");
        Assert.Equal(all, Rows());

        // item9 is clicked after the full list is back; the detail window is then checked for
        // name, pinyin, explanation and source.
        Play.Get<DicViewCell>(DictList + "/item9").OnItemClick();
        Engine.Frame();
        DictionaryDetailWin detail = Play.Get<DictionaryDetailWin>("Canvas/dictionaryDetailWin");
        Assert.Equal(("画龙点睛", "huà lóng diǎn jīng"), (detail.mCyName.text, detail.mPinyin.text));
        Assert.Contains("关键处", detail.mExplain.text);
        Assert.EndsWith("《历代名画记》", detail.mChuchu.text);
        // The detail closes first, then the dictionary; the frame after lets both destroyed
        // windows leave the hierarchy so Find returns null.
        detail.CloseWin();
        Play.Get<DictionaryWindow>("Canvas/dictionaryWindow").OnBackBtn();
        Engine.Frame();
        Assert.Null(Play.Find("Canvas/dictionaryDetailWin"));
        Assert.Null(Play.Find("Canvas/dictionaryWindow"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FavouriteToggleAddsAndRemovesAndIsShownOnReopen()
    {
        StartScene start = Start();
        start.OnDictionaryBtn();
        // The same cell is toggled on twice, yet the favourites book must hold a single entry, so
        // a repeated add is not duplicated.
        Play.Get<DicViewCell>(DictList + "/item1").OnLoveToggle(true);
        Play.Get<DicViewCell>(DictList + "/item1").OnLoveToggle(true);
        Assert.Equal(new[] { "画蛇添足" }, UserDBHandler.searchMyCYBook(""));

        // Going back and reopening checks that each cell's love toggle is rebuilt from the stored
        // favourites for the new window.
        Play.Get<DictionaryWindow>("Canvas/dictionaryWindow").OnBackBtn();
        Engine.Frame();
        start.OnDictionaryBtn();
        Assert.True(Play.Get<Toggle>(DictList + "/item1/love").isOn);
        Assert.False(Play.Get<Toggle>(DictList + "/item0/love").isOn);

        // Toggling off must remove the idiom from both the existence check and the book listing.
        Play.Get<DicViewCell>(DictList + "/item1").OnLoveToggle(false);
        Assert.False(UserDBHandler.bExistInMyCyBook("画蛇添足"));
        Assert.Empty(UserDBHandler.searchMyCYBook(""));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SettingsSwitchMusicSoundAndLanguageAndAreSaved()
    {
        StartScene start = Start();
        // The wait lets the background music start; audio[0] is then used as the music source and
        // audio[1] and audio[2] as the click sources.
        Play.Wait(3);
        AudioSource[] audio = Global.g_audioManager.GetComponents<AudioSource>();
        start.OnSettingBtn();
        SettingWindow setting = Play.Get<SettingWindow>("Canvas/settingWindow");

        // Music off stops source 0 at once; after turning it back on, a short wait is needed
        // before it plays again.
        setting.OnMusicToggle(false);
        Assert.False(audio[0].isPlaying);
        setting.OnMusicToggle(true);
        Play.Wait(2);
        Assert.True(audio[0].isPlaying);

        // With sound off, pressing another button must add no clip to the played lists of either
        // click source.
        setting.OnSoundToggle(false);
        int clicks = audio[1].played.Count + audio[2].played.Count;
        start.OnRoleBtn();
        Assert.Equal(clicks, audio[1].played.Count + audio[2].played.Count);

        // Traditional on and simplified off stores CH_TR under the language key; the list then
        // shows traditional forms, so searching a simplified character finds nothing.
        setting.OnChTrToggle(true);
        setting.OnChToggle(false);
        Assert.Equal("CH_TR", PlayerPrefs.GetString("language"));
        start.OnDictionaryBtn();
        Engine.Frame();
        Assert.Equal(new[] { "守株待兔", "畫蛇添足", "亡羊補牢" }, Rows().Take(3));
        Search("画");
        Assert.Empty(Rows());

        // Restart and reload check that music, sound and language are read back from storage and
        // that the database now answers in traditional characters.
        Play.Restart();
        Play.Scene();
        Assert.Equal((true, false, MyLanguageType.LAN_TYPE_CH_TR), (UserData.g_music, UserData.g_sound, UserData.g_languageType));
        Assert.Equal("對牛彈琴", DBHandler.searchCyByName("彈").Single());
        Play.Get<StartScene>("Canvas").OnSettingBtn();
        Assert.True(Play.Get<Toggle>("Canvas/settingWindow/rect/language/ch_tr").isOn);
        // Switching back to simplified reopens the simplified data, as the final search shows.
        Play.Get<SettingWindow>("Canvas/settingWindow").OnChToggle(true);
        Assert.Equal("画蛇添足", DBHandler.searchCyByName("蛇").Single());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AboutOpensTheGroupLink()
    {
        StartScene start = Start();
        start.OnSettingBtn();
        // About opens above the settings window; OnAddQQ must record a link in
        // Application.openedURLs.
        Play.Get<SettingWindow>("Canvas/settingWindow").OnAboutBtn();
        Play.Get<About>("Canvas/aboutWindow").OnAddQQ();
        Assert.StartsWith("https://jq.qq.com/", Application.openedURLs.Last());
        // Each window closes through its own onClose, and one frame lets both be removed.
        Play.Get<About>("Canvas/aboutWindow").onClose();
        Play.Get<SettingWindow>("Canvas/settingWindow").onClose();
        Engine.Frame();
        Assert.Null(Play.Find("Canvas/aboutWindow"));
        Assert.Null(Play.Find("Canvas/settingWindow"));
    }

    [Fact]
    public void FeedbackIsStoredByTheStandInServer()
    {
        // Binding to port 0 lets the OS choose a free loopback port; the listener stops at once so
        // FeedbackServer can take that port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        // A unique file under the temp folder keeps each run's stored feedback apart; it appears
        // only once something is stored, which the empty-message check relies on.
        string file = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N") + ".jsonl");
        FeedbackServer server = new FeedbackServer(port, file);
        server.Start();
        // Points FEEDBACK_URL at the local server, whose stored lines the later asserts read.
        Environment.SetEnvironmentVariable("FEEDBACK_URL", server.Url + "feedback.php");
        try
        {
            StartScene start = Start();
            start.OnSettingBtn();
            Play.Get<SettingWindow>("Canvas/settingWindow").OnFeedbackBtn();
            Feedback feedback = Play.Get<Feedback>("Canvas/feedbackWindow");
            Play.Get<InputField>("Canvas/feedbackWindow/rect/bottom_Panel/contactInput").text = "qq 12345";
            // A message of only spaces is refused with a message box and nothing reaches the
            // server, so the file is never created.
            Play.Get<InputField>("Canvas/feedbackWindow/rect/bottom_Panel/messageInput").text = "   ";
            feedback.OnSend();
            Assert.Equal("反馈信息不能为空。", Play.Text(MessageText));
            Assert.False(File.Exists(file));
            Play.Get<MessageBox>("Canvas/MessageBox").sureClick();
            Engine.Frame();

            // The ampersand and percent sign must arrive unchanged in the stored JSON line.
            Play.Get<InputField>("Canvas/feedbackWindow/rect/bottom_Panel/messageInput").text = "第二关的提示太少了 & 100%";
            feedback.OnSend();
            Engine.Frame();
            Assert.StartsWith("谢谢您的反馈", Play.Text(MessageText));
            string stored = File.ReadAllLines(file).Single();
            Assert.Contains("\"contact\":\"qq 12345\"", stored);
            Assert.Contains("\"message\":\"第二关的提示太少了 & 100%\"", stored);

            // the thanks follow even when the server cannot be reached
            server.Stop();
            Play.Get<MessageBox>("Canvas/MessageBox").sureClick();
            Engine.Frame();
            // The same send with the server stopped still shows the thanks, and the file keeps its
            // single earlier line.
            feedback.OnSend();
            Engine.Frame();
            Assert.StartsWith("谢谢您的反馈", Play.Text(MessageText));
            Assert.Single(File.ReadAllLines(file));
            Assert.Empty(Engine.Errors);
        }
        finally
        {
            // Runs even when an assert fails, so the server and FEEDBACK_URL are not left set for
            // other tests.
            server.Stop();
            Environment.SetEnvironmentVariable("FEEDBACK_URL", null);
        }
    }

    [Fact]
    public void ShopSellsForCoinsAndRefusesWhenTheMoneyIsShort()
    {
        StartScene start = Start();
        start.OnShopBtn();
        shopWindow shop = Play.Get<shopWindow>("Canvas/shopWindow");
        // A new player has 100 coins and 2 tea: one tea costs 50, leaving 50 coins and 3 tea; the
        // fu is refused at 50 coins and leaves 2 fu; a second tea takes the last 50.
        shop.OnBuyTea();
        Assert.Equal(("50文", "3"), (Play.Text("Canvas/shopWindow/rect/money"), Play.Text("Canvas/shopWindow/rect/goods/tea/num")));

        shop.OnBuyFu();
        Assert.Contains("钱不够", Play.Text(MessageText));
        Assert.Equal((50, 2), (UserData.g_money, UserData.g_fuNum));
        shop.OnBuyTea();
        Assert.Equal(0, UserData.g_money);
        shop.OnBuySheng();
        Assert.Equal(2, UserData.g_shengNum);

        // Reloading shows coins and item counts were stored, not only held in UserData.
        Play.Restart();
        Play.Scene();
        Assert.Equal((0, 4, 2), (UserData.g_money, UserData.g_teaNum, UserData.g_fuNum));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RoleWindowGalleriesOpenCollectedItemsAndToastTheOthers()
    {
        StartScene start = Start();
        // Five prizes are listed and three marked collected; the trailing 1 and 4 are what the
        // toast later shows as 1-4.
        UserData.savePrize(new List<string> { "book_论语", "book_史记", "cygs_刻舟求剑", "goods_毛笔", "goods_竹简" },
                           new List<string> { "book_论语", "cygs_刻舟求剑", "goods_竹简" }, 1, 4);
        start.OnRoleBtn();
        RoleWindow role = Play.Get<RoleWindow>("Canvas/roleWindow");

        role.OnBookBtn();
        bookPatch[] books = Play.Find("Canvas/bookWin").GetComponentsInChildren<bookPatch>();
        // Each gallery shows only entries with its own prefix, here the two book_ items in the
        // given order.
        Assert.Equal(new[] { "论语", "史记" }, books.Select(b => b.transform.Find("Text").GetComponent<Text>().text));
        books[0].onClick();
        Assert.Equal("论语", Play.Text("Canvas/bookDetail/rect/bottom_Panel/title"));
        Assert.Contains("孔子及其弟子的言行", Play.Text("Canvas/bookDetail/rect/bottom_Panel/Panel/content"));
        // The uncollected book toasts instead of opening a detail, and the toast is gone after
        // about three seconds.
        books[1].onClick();
        Engine.Frame();
        Assert.Equal("没有收集到，去 1-4 找找看", Play.Text("Canvas/bookWin/toastPanel/toast(Clone)/Text"));
        Play.Wait(3.1f);
        Assert.Null(Play.Find("Canvas/bookWin/toastPanel/toast(Clone)"));

        role.OnCYGSBtn();
        Play.Find("Canvas/cygsWin").GetComponentsInChildren<cygsPatch>().Single().onClick();
        Assert.StartsWith("\r\n楚国人坐船过江", Play.Text("Canvas/cygsDetailWin/rect/bottom_Panel/Panel/content"));

        // The database is reopened after the language change, so the goods detail comes back in
        // traditional characters.
        UserData.g_languageType = MyLanguageType.LAN_TYPE_CH_TR;
        DBHandler.openDB();
        role.OnGoodsBtn();
        goodsPatch[] goods = Play.Find("Canvas/goodsWin").GetComponentsInChildren<goodsPatch>();
        Assert.Equal(2, goods.Length);
        // goods[1] is the collected item and opens its detail; goods[0] is uncollected and only
        // toasts.
        goods[1].onClick();
        Assert.Equal("\r\n古人在削製好的竹片上寫字，再用繩子編連成冊。", Play.Text("Canvas/goodsDetail/rect/bottom_Panel/Panel/content"));
        goods[0].onClick();
        Engine.Frame();
        Assert.NotNull(Play.Find("Canvas/goodsWin/toastPanel/toast(Clone)"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AgreementAndPrivacyShowTheirPages()
    {
        Start();
        // Both pages open from the alert window; each UniWebView must be shown with a URL ending
        // in its page name.
        AlertWin alert = Play.Get<AlertWin>("Canvas/AlertWin");
        alert.showAgreement();
        alert.showPrivacy();
        UniWebView agreement = Play.Get<UniWebView>("Canvas/AgreementWnd/rect/UniWebView");
        UniWebView privacy = Play.Get<UniWebView>("Canvas/PrivacyWnd/rect/UniWebView");
        Assert.True(agreement.shown && privacy.shown);
        Assert.EndsWith("/agreement.html", agreement.url);
        Assert.EndsWith("/privacy.html", privacy.url);
        Play.Get<AgreementWnd>("Canvas/AgreementWnd").onClose();
        Engine.Frame();
        Assert.Null(Play.Find("Canvas/AgreementWnd"));
    }

    [Fact]
    public void TestWindowEmptiesFavouritesAndPrizesAndReloadsTheStartScreen()
    {
        StartScene start = Start();
        // Favourites, a prize and 999 coins are set first so cleanUserDB can be seen to empty the
        // first two, reset coins to 100 and reload StartScene without the test window.
        UserDBHandler.addToMyCyBook("守株待兔");
        UserData.savePrize(new List<string> { "book_论语" }, new List<string> { "book_论语" }, 1, 1);
        UserData.g_money = 999;
        start.OnTestBtn();
        Play.Get<TestWnd>("Canvas/testWindow").cleanUserDB();
        Engine.Frame();
        Assert.Empty(UserDBHandler.searchMyCYBook(""));
        Assert.Empty(UserDBHandler.getPrizeItemListByType("book"));
        Assert.Equal(100, UserData.g_money);
        Assert.Equal("StartScene", SceneManager.GetActiveScene().name);
        Assert.Null(Play.Find("Canvas/testWindow"));
        Assert.Empty(Engine.Errors);
    }
}
