using System.Collections.Generic;

//剧情对话数据
public class StoryDLG_Data
{
    public List<StoryDLG_DLGContent> m_dialogList = new List<StoryDLG_DLGContent>();
}
