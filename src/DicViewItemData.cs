namespace ReuseScroller
{
    //成语列表的一行
    public struct DicViewItemData
    {
        public string name;//成语
        public bool bLove;//已收藏
        public bool bItemLoveFlag;//收藏状态已从用户库读出（没读时为 false）
        public bool bHighlight;//高亮
    }
}
