//收集品（成语故事、书籍、物品）
public class Prize_ITEM
{
    public string name = "";
    public string chapterLevelNum = "";//在哪一关得到，例如 "3-12"
    /// <summary>
    /// Defaults to false, so a new item counts as not collected.
    /// </summary>
    public bool bFinish = false;//已经收集到
}
