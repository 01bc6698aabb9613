//成语词条
public class CiTiao
{
    /// <summary>
    /// Every field starts as an empty string rather than null, so any field can be displayed as is.
    /// </summary>
    public string chengyu = "";//没查到时为空
    public string pinyin = "";
    public string mean = "";//释义
    public string chuchu = "";//出处
    public string jinyici = "";//近义词
    public string fanyici = "";//反义词
}
