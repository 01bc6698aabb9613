//语言类型
public enum MyLanguageType
{
    /// <summary>
    /// The first value, and the fallback returned for every language other than traditional
    /// Chinese.
    /// </summary>
    LAN_TYPE_CH,//简体中文
    LAN_TYPE_CH_TR,//繁体中文
}
