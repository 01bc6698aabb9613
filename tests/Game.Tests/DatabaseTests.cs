/*
 * Checks the player and idiom databases directly. Prizes are saved through UserData and read back
 * through UserDBHandler, favourites are added, searched and deleted, and idiom lookups follow the
 * language chosen before DBHandler.openDB. Each test starts with Play.NewPlayer and opens the
 * database it reads before querying.
 */
using System.Collections.Generic;
using Xunit;

public class DatabaseTests
{
    [Fact]
    public void PrizesAreInsertedThenUpdated()
    {
        Play.NewPlayer();
        UserDBHandler.openDB();
        var codes = new List<string> { "cygs_守株待兔", "book_论语" };
        // The first list holds every prize code and the second the ones found; 1 and 3 come back
        // as "1-3" below. Only 论语 is found, so 守株待兔 is stored but left unfinished.
        UserData.savePrize(codes, new List<string> { "book_论语" }, 1, 3);
        Assert.True(UserDBHandler.bFinishInPrizeTB("book_论语"));
        Assert.False(UserDBHandler.bFinishInPrizeTB("cygs_守株待兔"));
        Assert.True(UserDBHandler.bExistInPrizeTB("cygs_守株待兔"));

        // Saving again with both found updates the row already stored, so the book type below
        // still yields a single item.
        UserData.savePrize(codes, codes, 1, 3);
        Assert.True(UserDBHandler.bFinishInPrizeTB("cygs_守株待兔"));
        // The type is the code's prefix before the underscore, and the item's name comes back
        // without it.
        List<Prize_ITEM> books = UserDBHandler.getPrizeItemListByType("book");
        Assert.Single(books);
        Assert.Equal(("论语", "1-3", true), (books[0].name, books[0].chapterLevelNum, books[0].bFinish));
    }

    [Fact]
    public void FavouritesAreAddedFoundAndDeleted()
    {
        Play.NewPlayer();
        UserDBHandler.openDB();
        Assert.False(UserDBHandler.bExistInMyCyBook("画蛇添足"));
        UserDBHandler.addToMyCyBook("画蛇添足");
        UserDBHandler.addToMyCyBook("对牛弹琴");
        Assert.True(UserDBHandler.bExistInMyCyBook("画蛇添足"));
        // The search matches part of a name, and below an empty pattern returns every favourite
        // that is left.
        Assert.Equal(new[] { "画蛇添足" }, UserDBHandler.searchMyCYBook("蛇"));
        UserDBHandler.delFromMyCyBook("画蛇添足");
        Assert.False(UserDBHandler.bExistInMyCyBook("画蛇添足"));
        Assert.Equal(new[] { "对牛弹琴" }, UserDBHandler.searchMyCYBook(""));
    }

    [Fact]
    public void IdiomLookupsReadTheDatabaseOfTheLanguage()
    {
        Play.NewPlayer();
        UserData.g_languageType = MyLanguageType.LAN_TYPE_CH;
        DBHandler.openDB();
        CiTiao ci = DBHandler.searchCiTiaoDetail("守株待兔");
        Assert.Equal(("守株待兔", "shǒu zhū dài tù"), (ci.chengyu, ci.pinyin));
        Assert.Contains("韩非子", ci.chuchu);
        // A missing idiom gives an entry whose chengyu is empty, not a null result.
        Assert.Equal("", DBHandler.searchCiTiao("没有此词").chengyu);
        Assert.Equal(new[] { "画蛇添足", "画龙点睛" }, DBHandler.searchCyByName("画"));
        Assert.Equal(4, DBHandler.getQuestionDataForQuiz(1).Count);

        UserData.g_languageType = MyLanguageType.LAN_TYPE_CH_TR;
        // The database is reopened after the language changes, and the same search then answers in
        // traditional characters.
        DBHandler.openDB();
        Assert.Equal(new[] { "畫蛇添足", "畫龍點睛" }, DBHandler.searchCyByName("畫"));
        DBHandler.closeDB();
        // The language is global, so it is closed and set back to simplified for the tests that
        // follow.
        UserData.g_languageType = MyLanguageType.LAN_TYPE_CH;
    }
}
