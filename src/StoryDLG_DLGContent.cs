using Newtonsoft.Json.Linq;

//剧情对话的一句
public class StoryDLG_DLGContent
{
    public string m_content = "";//对话内容
    public string m_picPath = "";//描述图片
    public string m_npcName = "";//说话的人
    public string m_imgPath = "";//插图

    public StoryDLG_DLGContent(JObject o)
    {
        m_content = readString(o, "content");
        m_picPath = readString(o, "picPath");
        m_npcName = readString(o, "npcName");
        m_imgPath = readString(o, "imgPath");
    }

    //没有这个键时为空
    static string readString(JObject o, string key)
    {
        JToken t = o[key];
        if (t == null || t.Type == JTokenType.Null)
        {
            return "";
        }
        return t.ToString();
    }
}
