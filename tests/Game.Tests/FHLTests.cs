/*
 * Plays chapter 1, level 3 of the token mode through the scene the game loads. An idiom typed into
 * the input field is checked against the four shown tokens, feeds each token whose character it
 * holds, and fires a bullet at enemies that walk toward the role. Enter sets the globals
 * SelectLevel would set, seeds the random generator and runs one frame. Say, Hit and Play.Wait
 * then drive the typing, physics contacts and time, and each test ends by asserting the engine
 * logged no errors.
 */
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class FHLTests
{
    /// <summary>
    /// Paths into the scene; names ending in (Clone) are objects the game creates at run time.
    /// </summary>
    const string Panel = "Canvas/bottom_panel/Panel/";
    const string Daoke = "Canvas/top_panel/enemy_daoke(Clone)";
    const string Arrow = "Canvas/top_panel/enemy_arrow1(Clone)";
    const string Role = "Canvas/top_panel/role";

    // Level 3 of chapter 1 (fhl1) as SelectLevel starts it, with levels 1 and 2 won. Seed 113
    // shuffles the token types to 舟 normal, 兔 ice, 兵 through, 求 defense.
    static GM_FHL Enter(bool story = false, bool newPlayer = true)
    {
        // Passing newPlayer as false keeps the prizes and progress saved by an earlier Enter, so
        // the same level can be replayed.
        if (newPlayer) { Play.NewPlayer(); Play.Scene(); }
        // Level 3 must be open and current, as if it had been picked from the level list; a win
        // raises the saved count to 4.
        UserData.g_chapter1_enableNum = 3;
        UserData.g_currChapter = 1;
        UserData.g_currLevel = 3;
        Global.g_loadingLevelInfo = new LevelInfo { m_gmName = "gm_fhl", m_dataFileName = "fhl1" };
        Global.g_bEnableDialog = story;
        // The seed is set before the scene loads, so the token shuffle always comes out in the
        // order TokenTypes checks.
        UnityEngine.Random.InitState(113);
        Play.Scene("gm_fhl");
        // One frame lets the scene's start-up code run, so tokens and enemies exist before any
        // assertion.
        Engine.Frame();
        // With the story on, the tokens can only be checked after the dialog is skipped.
        if (!story) TokenTypes();
        return Play.Get<GM_FHL>("Canvas");
    }

    /// <summary>
    /// Substring(8) drops the sprites' common eight-character prefix, leaving names such as qi_ice
    /// to compare in token order.
    /// </summary>
    static void TokenTypes() => Assert.Equal(new[] { "qi_normal", "qi_ice", "qi_through", "qi_defense" },
        Enumerable.Range(1, 4).Select(i => Play.Get<Image>(Panel + "lingPai" + i + "/Image").sprite.name.Substring(8)));

    // What the player's `set` and the submit button do; one token takes 2.8 s, the tiles 0.9 s more.
    static void Say(string idiom, float seconds = 4)
    {
        // Setting the text also writes it into the field's child Text, which is where the game
        // reads the answer.
        Play.Get<InputField>(Panel + "input_edit").text = idiom;
        Play.Get<GM_FHL>("Canvas").submit();
        // The default four seconds fits an answer that feeds one token; answers that feed two
        // tokens pass 7.
        Play.Wait(seconds);
    }

    /// <summary>
    /// Only bullets still in the scene are found, so a bullet destroyed by its hit drops out of the
    /// array.
    /// </summary>
    static FHL_Bullet[] Bullets(string name = "role_bullet1(Clone)") =>
        Play.Find("Canvas/top_panel").GetComponentsInChildren<FHL_Bullet>().Where(b => b.name == name).ToArray();

    // A contact as the physics engine reports it.
    static void Hit(FHL_Bullet bullet, string target)
    {
        // The target's first collider is reported as the contact, and the frame after it lets
        // damage and destruction take effect.
        Engine.CallMessage(bullet, "OnTriggerEnter2D", Play.Find(target).GetComponents<Collider2D>()[0]);
        Engine.Frame();
    }

    /// <summary>
    /// Lists the idioms held under one token, which shows the tokens an answer fed.
    /// </summary>
    static string[] Answers(int token) =>
        Play.Find(Panel + "ling_group" + token + "/Viewport/Content").GetComponentsInChildren<FHL_CY_ANSWER>().Select(a => a.m_cy.chengyu).ToArray();

    [Fact]
    public void WonLevelPaysSavesThePrizeOpensTheNextLevelAndShowsItsDialogs()
    {
        // With the story on, no enemy exists until the story dialog is skipped; the cloud dialog
        // then opens.
        Enter(story: true);
        Assert.Null(Play.Find(Daoke));
        Play.Get<StoryDLG>("Canvas/StoryDLG(Clone)").skip();
        Engine.Frame();
        TokenTypes();
        Assert.NotNull(Play.Find("Canvas/CLOUD_DLG(Clone)"));
        Assert.Equal("舟", Play.Text(Panel + "lingPai1/Text"));

        // One answer per token type: 舟 and then 兔 (the ice bullet) each hit the daoke, whose 2
        // blood are then gone, and after a wait for the archer, 兵's through bullet hits it.
        Say("破釜沉舟");
        Assert.Equal(new[] { "破釜沉舟" }, Answers(1));
        Hit(Bullets().Last(), Daoke);
        Say("守株待兔");
        Hit(Bullets().Last(), Daoke);
        Assert.Null(Play.Find(Daoke));
        Play.Wait(1);
        Say("纸上谈兵");
        Hit(Bullets().Last(), Arrow);
        Play.Wait(3);

        // A dialog is shown by moving it to the origin; otherwise it is parked out of view.
        Assert.Equal(Vector3.zero, Play.Find("Canvas/FINISH_DLG").transform.localPosition);
        Assert.Equal(("100%", "100"), (Play.Text("Canvas/FINISH_DLG/data_show/life/v"), Play.Text("Canvas/FINISH_DLG/data_show/prize/v")));
        // Money goes from 100 to 200 and knowledge from 1 to 3, and the next level is opened and
        // saved as 4.
        Assert.Equal((200, 3, 4), (UserData.g_money, UserData.g_knum, PlayerPrefs.GetInt("chapter1_enableNum")));
        Assert.True(UserDBHandler.bFinishInPrizeTB("goods_令牌"));
        Assert.Single(Play.Find("Canvas/FINISH_DLG/prize_show").GetComponentsInChildren<PrizeItem>());
        Assert.Equal("finish_bg", Global.g_audioManager.GetComponents<AudioSource>()[0].clip.name);
        FHL_FinishDlg dlg = Play.Get<FHL_FinishDlg>("Canvas/FINISH_DLG");
        dlg.OnRoleBtn();
        Assert.Equal("3", Play.Text("Canvas/roleWindow/rect/info/knum"));
        dlg.showFinishCYList();
        Assert.Equal("纸上谈兵", Play.Text("Canvas/RelatedCYList_DLG/rect/list/item2/Text"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AnswersNeedATokenTheLibraryAndNoRepeatAndFeedEveryTokenTheyHold()
    {
        Enter();
        Say("井底之蛙");
        // A real idiom with no token character and a token string that is not an idiom both leave
        // token 1 empty, and the submit button stays usable.
        Say("舟舟舟舟");
        Assert.Empty(Answers(1));
        Assert.True(Play.Get<Button>(Panel + "submit_btn").interactable);

        // 刻舟求剑 holds both 舟 and 求, so it feeds tokens 1 and 4, and the defence token raises
        // defence by one.
        Say("刻舟求剑", 7);
        Assert.Equal(new[] { "刻舟求剑", "刻舟求剑" }, Answers(1).Concat(Answers(4)));
        Assert.Equal("你的防御能力提高1点，现在是1", Play.Text("Canvas/title_panel/tipTxt"));
        // A repeat is refused at once with a toast, and token 1 still holds one answer after the
        // wait.
        Say("刻舟求剑", 0);
        Assert.Equal("这个成语之前已经输入。", Play.Find("Canvas/toastPanel").GetComponentsInChildren<ToastHandler>().Last().m_str);
        Play.Wait(4);
        Assert.Single(Answers(1));

        // A bullet's strength is the number of answers its token holds.
        Say("破釜沉舟");
        Say("守株待兔");
        // The first shot came while token 1 held one answer, the second after 破釜沉舟 made it two,
        // and the third is 兔's ice bullet.
        Assert.Equal(new float[] { 1, 2, 1 }, Bullets().Select(b => b.m_powerNum));
        Assert.Equal(FHL_Bullet.BulletType.TYPE_ICE, Bullets()[2].m_type);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BulletsHurtFreezeOrPassEnemiesWalkAndStrikeAndDefenceSoftensHits()
    {
        Enter();
        FHL_enemy daoke = Play.Get<FHL_enemy>(Daoke);
        // The entry "daoke,40,2,5,0" is type, speed, blood, attack, start time.
        Assert.Equal((5f, 0f, 2f, 40f), (daoke.m_attackHurt, daoke.m_defenseNum, daoke.m_allLifeNum, daoke.m_moveSpeed));
        Say("守株待兔");
        // Status 1 starts the walk: the velocity is the speed of 40 toward negative x.
        Engine.CallMessage(daoke, "setStatus", 1);
        Assert.Equal(new Vector2(-40, 0), daoke.GetComponent<Rigidbody2D>().velocity);
        Hit(Bullets().Last(), Daoke);
        Assert.Empty(Bullets());
        // Ice stops the body and its animation, and one point of damage leaves half of the 2 blood
        // on the bar.
        Assert.Equal((Vector2.zero, 0f, 0.5f), (daoke.GetComponent<Rigidbody2D>().velocity, daoke.GetComponent<Animator>().speed,
            daoke.transform.Find("xuetiao").GetComponent<Slider>().value));
        daoke.beIce(5);   // a second ice hit while frozen, as FHL_Bullet deals it
        Play.Wait(5);
        // Five seconds later the freeze has ended and the walk has resumed at full speed.
        Assert.Equal(new Vector2(-40, 0), daoke.GetComponent<Rigidbody2D>().velocity);

        // Melee enemies stop in front of the role, then the next walk turns into an attack.
        Play.Wait(6);
        // Six more seconds bring the melee enemy up to the role, where it stops short of x 82.
        Assert.Equal(Vector2.zero, daoke.GetComponent<Rigidbody2D>().velocity);
        Assert.True(daoke.transform.localPosition.x < 82);
        Engine.CallMessage(daoke, "setStatus", 1);
        Assert.Equal(1, daoke.GetComponent<Animator>().GetInteger("attack"));
        // An attack of 5 with no defence takes 5 life, leaving 15.
        Engine.CallMessage(daoke, "handleAttackEnd", null);
        Assert.Equal(15f, Play.Get<FHL_Role>(Role).m_currlifeNum);

        Say("刻舟求剑", 7);
        Engine.CallMessage(daoke, "handleAttackEnd", null);
        // With defence 1 the same attack takes only 4 life, from 15 down to 11.
        Assert.Equal(11f, Play.Get<FHL_Role>(Role).m_currlifeNum);

        Say("纸上谈兵");
        Hit(Bullets().Last(), Daoke);
        // The through bullet is still in the scene after hitting the daoke.
        Assert.Equal(FHL_Bullet.BulletType.TYPE_THROUGH, Bullets().Last().m_type);
        Play.Wait(1);
        Engine.CallMessage(Play.Get<FHL_enemy>(Arrow), "handleAttackBegin", null);
        // The archer's projectile reaches the role and takes 4 life, from 11 down to 7.
        Hit(Bullets("enemy_bullet_chui(Clone)").Single(), Role);
        Assert.Equal(7f, Play.Get<FHL_Role>(Role).m_currlifeNum);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LostLevelTakesMoneyAndGoodsAndAgainChargesCoinsThenKnowledgeThenNothing()
    {
        Enter();
        FHL_enemy daoke = Play.Get<FHL_enemy>(Daoke);
        // Four attacks of 5 use up the role's 20 life.
        for (int i = 0; i < 4; i++) Engine.CallMessage(daoke, "handleAttackEnd", null);
        Play.Wait(3);
        Assert.Equal(Vector3.zero, Play.Find("Canvas/FAIL_DLG").transform.localPosition);
        Assert.Equal(0f, daoke.GetComponent<Animator>().speed);
        Assert.Contains("强盗在你身上一阵乱搜", Play.Text("Canvas/FAIL_DLG/data_show/lostString"));
        // The robbery takes every coin and leaves knowledge at 1 and four goods in all.
        Assert.Equal((0, 1, 4), (UserData.g_money, UserData.g_knum, UserData.g_fuNum + UserData.g_teaNum + UserData.g_shengNum));

        // With 60 coins, the first replay costs 50 and leaves 10; the next finds too few coins and
        // takes the one knowledge, and the last charges nothing.
        UserData.addMoney(60);
        foreach (var (money, knum) in new[] { (10, 1), (10, 0), (10, 0) })
        {
            Play.Get<FHL_FinishDlg>("Canvas/FAIL_DLG").OnAgainClick();
            Play.Get<MessageBox>("Canvas/MessageBox").sureClick();
            // Two frames let the requested scene load at the end of one frame and start in the
            // next.
            Engine.RunFrames(2);
            Assert.Equal("gm_fhl", SceneManager.GetActiveScene().name);
            // A replay goes straight to the enemies, with no story dialog.
            Assert.Null(Play.Find("Canvas/StoryDLG(Clone)"));
            Assert.NotNull(Play.Find(Daoke));
            Assert.Equal((money, knum), (PlayerPrefs.GetInt("role_money"), PlayerPrefs.GetInt("role_knum")));
        }

        // Escape leaves the level for the level list.
        Play.Escape();
        Assert.Equal("SelectLevel", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TipsAndGinsengAreSpentSavedAndRefusedWhenNoneAreLeft()
    {
        GM_FHL gm = Enter();
        FHL_Role role = Play.Get<FHL_Role>(Role);
        // Taking 15 of 20 life leaves 5; one ginseng raises it to 15 and a second stops at 20.
        role.beAttacked(15);
        gm.onShengClick();
        Assert.Equal(15f, role.m_currlifeNum);
        gm.onShengClick();
        Assert.Equal(20f, role.m_currlifeNum);
        // The default of 9 shows the key was written as 0 rather than left unset.
        Assert.Equal((0, "0"), (PlayerPrefs.GetInt("sheng_num", 9), Play.Text("Canvas/title_panel/shengBtn/Text")));
        role.beAttacked(5);
        // With no ginseng left, the click restores nothing and life stays at 15.
        gm.onShengClick();
        Assert.Equal(15f, role.m_currlifeNum);

        gm.onTipClick();
        // The first tip shows 守株待兔 in a fu toast.
        Assert.Equal("守株待兔", Play.Text("Canvas/toastPanel/fu(Clone)/text"));
        gm.onTipClick();
        Assert.Equal((0, "0"), (PlayerPrefs.GetInt("fu_num", 9), Play.Text("Canvas/title_panel/fuBtn/Text")));
        gm.onTipClick();
        // With no tips left, the third click adds no third fu toast.
        Assert.Equal(2, Play.Find("Canvas/toastPanel").GetComponentsInChildren<Transform>().Count(t => t.name == "fu(Clone)"));

        UserData.g_fuNum = 1;
        // Even with a tip in hand, the level refuses a further tip and leaves the count at 1.
        gm.onTipClick();
        Assert.Equal("不能再提示了，自己好好想想~", Play.Find("Canvas/toastPanel").GetComponentsInChildren<ToastHandler>().Last().m_str);
        Assert.Equal(1, UserData.g_fuNum);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ReplayingAWonLevelPaysOneKnowledgeWithoutAPrizeAndStillFinishes()
    {
        Enter();
        // Marks the token prize as found, so the replay has no prize left to pay.
        UserData.savePrize(new List<string> { "goods_令牌" }, new List<string> { "goods_令牌" }, 1, 3);
        Enter(newPlayer: false);
        // Answers in a new order: bullets 0 and 2 hit the daoke, and bullet 1, with power 2 from
        // token 1, hits the archer.
        Say("刻舟求剑", 7);
        Say("破釜沉舟");
        Say("守株待兔");
        FHL_Bullet[] b = Bullets();
        Hit(b[0], Daoke);
        Hit(b[2], Daoke);
        Play.Wait(1);
        Hit(b[1], Arrow);
        Play.Wait(3);
        Assert.Equal("很遗憾，什么东西也没有发现。。。", Play.Text("Canvas/FINISH_DLG/prize_show/Text"));
        // A replayed win raises knowledge by one, from 1 to 2, and the open level stays at 4.
        Assert.Equal((2, 4), (UserData.g_knum, UserData.g_chapter1_enableNum));
        Assert.Equal("finish_bg", Global.g_audioManager.GetComponents<AudioSource>()[0].clip.name);
        Assert.Empty(Engine.Errors);
    }
}
