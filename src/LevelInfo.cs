//正在加载的关卡信息
public class LevelInfo
{
    /// <summary>
    /// Both fields start empty rather than null.
    /// </summary>
    public string m_gmName = "";//场景名
    public string m_dataFileName = "";//关卡数据文件名，在 dataMap/<game>/ 下
}
