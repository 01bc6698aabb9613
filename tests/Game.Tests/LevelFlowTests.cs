/*
 * Walks the menus from the start scene through chapter and level selection into a game, and checks
 * shared UI pieces such as the idiom list, the object pool, the clouds and prize cards.
 * EnterChapters creates a fresh player, opens the start scene and presses start, which for a new
 * player opens the guide story. The tests then move between scenes by calling the scenes' click
 * handlers. They check scene names, lock icons, message box text, PlayerPrefs and the globals that
 * Loading and the game scenes read.
 */
using System.Collections.Generic;
using System.Linq;
using ReuseScroller;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LevelFlowTests
{
    /// <summary>
    /// Path of the story dialog, which is instantiated as a clone under the canvas.
    /// </summary>
    const string Story = "Canvas/StoryDLG(Clone)";

    static void EnterChapters()
    {
        Play.NewPlayer();
        Play.Scene();
        Play.Get<StartScene>("Canvas").OnStartBtn();
        // Two frames let the scene change settle before anything is looked up.
        Engine.RunFrames(2);
    }

    [Fact]
    public void ChapterOneLevelOneReachesItsGameThroughLoadingWithTheStoryOn()
    {
        EnterChapters();
        Play.Get<StoryDLG>(Story).skip();
        Engine.RunFrames(2);
        // Turned off here so the check after loading shows that entering level 1 turns it on
        // again.
        Global.g_bEnableDialog = false;

        Play.Get<SelectChapter>("Canvas").OnChapterClick(1);
        Engine.RunFrames(2);
        Assert.Equal("SelectLevel", SceneManager.GetActiveScene().name);
        // A new player has only level 1 unlocked.
        Assert.False(Play.Find("Canvas/levelPanel/level1/lock").activeSelf);
        Assert.True(Play.Find("Canvas/levelPanel/level2/lock").activeSelf);

        Play.Get<SelectLevel>("Canvas").OnLevelClick(1);
        Engine.RunFrames(2);
        // Level entry passes through the Loading scene, and four seconds let it finish.
        Assert.Equal("Loading", SceneManager.GetActiveScene().name);
        Play.Wait(4);

        Assert.Equal("gm_jl", SceneManager.GetActiveScene().name);
        Assert.Equal("jl1", Global.g_loadingLevelInfo.m_dataFileName);
        // The chosen chapter and level are kept for the game scene.
        Assert.Equal((1, 1), (UserData.g_currChapter, UserData.g_currLevel));
        Assert.True(Global.g_bEnableDialog);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LockedChaptersAndLevelsAreRefusedAndCheckEnableNextLevelOpensTheNextGame()
    {
        EnterChapters();
        Play.Get<SelectChapter>("Canvas").OnChapterClick(2);
        Engine.RunFrames(2);
        // A locked chapter keeps the player on SelectChapter and shows a message box.
        Assert.Equal("SelectChapter", SceneManager.GetActiveScene().name);
        Assert.Equal("本章尚未开启。", Play.Text("Canvas/MessageBox/win/Text"));
        Assert.True(Play.Find("Canvas/chapterPanel/chapter2/lock").activeSelf);

        Play.Get<SelectChapter>("Canvas").OnChapterClick(1);
        Engine.RunFrames(2);
        Play.Get<SelectLevel>("Canvas").OnLevelClick(2);
        Engine.RunFrames(2);
        Assert.Equal("SelectLevel", SceneManager.GetActiveScene().name);
        Assert.Contains("尚未开启", Play.Text("Canvas/MessageBox/win/Text"));

        // Acts as winning level 1 of chapter 1, which opens level 2; its game is gm_xxl with data
        // xxl1.
        UserData.checkEnableNextLevel(1, 1);
        Play.Get<SelectLevel>("Canvas").OnLevelClick(2);
        Engine.RunFrames(2);
        Assert.Equal(("gm_xxl", "xxl1", 2), (Global.g_loadingLevelInfo.m_gmName, Global.g_loadingLevelInfo.m_dataFileName, UserData.g_currLevel));

        // One past the last listed level is refused even when it is open.
        UserData.g_chapter1_enableNum = 9;
        // The scene is reloaded so the level panel redraws from the new enable count.
        Play.Scene("SelectLevel");
        Play.Get<SelectLevel>("Canvas").OnLevelClick(9);
        Engine.RunFrames(2);
        Assert.Equal("SelectLevel", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheNewGuideStorySteppedThroughStoresFirstActiveAndStartThenSaysContinue()
    {
        EnterChapters();
        StoryDLG dlg = Play.Get<StoryDLG>(Story);
        // The guide opens with the speaker's name shown.
        Assert.Equal("夫子", Play.Text(Story + "/rect/npc/Text"));

        // A tap while typing finishes the line; the next tap shows the next line.
        dlg.nextClick();
        Assert.Equal("少年，你来了。成语是先人留下的智慧，四个字里藏着一段故事。", Play.Text(Story + "/rect/dialog/Text"));
        dlg.nextClick();
        // The five-second waits let each line finish typing before the next tap.
        Play.Wait(5);
        Assert.Equal("此去游历四方，每到一处都有成语的关卡等你去闯。", Play.Text(Story + "/rect/dialog/Text"));
        dlg.nextClick();
        Play.Wait(5);
        // first_active stays at 1 until the last line is dismissed; closing the story stores 0.
        Assert.Equal(1, PlayerPrefs.GetInt("first_active", 1));
        dlg.nextClick();
        Engine.RunFrames(2);
        Assert.Null(Play.Find(Story));
        Assert.Equal(0, PlayerPrefs.GetInt("first_active", 1));

        // After a restart, the saved flag makes the start button read continue and skips the
        // story.
        Play.Restart();
        Play.Scene();
        Assert.Equal("继续游历", Play.Text("Canvas/Image/btnPanel/startBtn/Text"));
        Play.Get<StartScene>("Canvas").OnStartBtn();
        Engine.RunFrames(2);
        Assert.Null(Play.Find(Story));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SharedPartsListFavouritesResumeTheTimerPoolEffectsAndGrantOneKnowledgePoint()
    {
        Play.NewPlayer();
        Play.Scene();

        // Idiom list: the dictionary's rows; a row's toggle adds to and removes from myLoveCY; the
        // timer resumes when the list is closed and when the scene is left with it open.
        Global.g_myTimePause();
        RelatedCYListDLG list = Global.g_createPrefabWnd("RelatedCYList_DLG").GetComponent<RelatedCYListDLG>();
        // A single row is shown, with its love flag set.
        list.displayCyList(new List<DicViewItemData> { new DicViewItemData { name = "守株待兔", bItemLoveFlag = true } });
        Engine.RunFrames(2);
        Assert.Equal("守株待兔", Play.Text("Canvas/RelatedCYList_DLG/rect/list/item0/Text"));
        Play.Get<DicViewCell>("Canvas/RelatedCYList_DLG/rect/list/item0").OnLoveToggle(true);
        // Toggling on adds the idiom to myLoveCY, and toggling off removes it.
        Assert.True(UserDBHandler.bExistInMyCyBook("守株待兔"));
        Assert.True(Play.Get<Toggle>("Canvas/RelatedCYList_DLG/rect/list/item0/love").isOn);
        Play.Get<DicViewCell>("Canvas/RelatedCYList_DLG/rect/list/item0").OnLoveToggle(false);
        Assert.False(UserDBHandler.bExistInMyCyBook("守株待兔"));
        list.OnCloseClick();
        Engine.RunFrames(2);
        Assert.False(Global.g_onTimePause);
        Assert.Null(Play.Find("Canvas/RelatedCYList_DLG"));
        Global.g_myTimePause();
        Global.g_createPrefabWnd("RelatedCYList_DLG");
        // Leaving the scene while the list is still open also resumes the timer.
        Play.Scene("SelectLevel");
        Assert.False(Global.g_onTimePause);

        // Pool: a recycled effect is handed out again, active.
        GameObject ef = Effect.createPD_CYBomb_Ef(Vector3.zero);
        // A recycled effect is deactivated and kept for reuse.
        ObjectPool.GetInstance().RecycleObj(ef);
        Assert.False(ef.activeSelf);
        Assert.Same(ef, Effect.createPD_CYBomb_Ef(Vector3.one));
        Assert.True(ef.activeSelf && ef.GetComponent<ParticleSystem>().isPlaying);
        // reset empties the pool, so the next request builds a new object.
        ObjectPool.GetInstance().reset();
        Assert.NotSame(ef, ObjectPool.GetInstance().GetObj("ef_pd_explosion"));

        // Clouds part and go; the prize card opens its detail and its first click adds one point.
        GameObject cloud = Object.Instantiate(Resources.Load("prefabs/CLOUD_DLG")) as GameObject;
        cloud.GetComponent<MoveCloudDLG>().initByPicName("pic/ui/left_cloud", "pic/ui/right_cloud");
        // Play mode 0 parts the clouds; after 2.2 s the object is destroyed, and Unity's bool
        // check on it is then false.
        cloud.GetComponent<MoveCloudDLG>().movePlayMode(0);
        Assert.Equal("pic/ui/left_cloud", cloud.transform.Find("left").GetComponent<Image>().sprite.name);
        Play.Wait(2.2f);
        Assert.False(cloud);

        GameObject card = Object.Instantiate(Resources.Load("prefabs/PrizeItem")) as GameObject;
        card.GetComponent<PrizeItem>().init("people_孔子", true);
        card.GetComponent<PrizeItem>().OnClickPrize();
        // Only the first click adds a point, which takes knowledge from 1 to 2; the second click
        // adds nothing.
        card.GetComponent<PrizeItem>().OnClickPrize();
        Engine.RunFrames(2);
        Assert.Equal(2, UserData.g_knum);
        Assert.Contains("儒家学派", Play.Text("Canvas/peopleDetail/rect/bottom_Panel/Panel/content"));
        Assert.Contains("学识额外增加 1 点", Play.Find("Canvas/toastPanel").GetComponentsInChildren<Text>().Single().text);
        // The toast disappears within 3.2 s.
        Play.Wait(3.2f);
        Assert.Empty(Play.Find("Canvas/toastPanel").GetComponentsInChildren<Text>());
        Assert.Empty(Engine.Errors);
    }
}
