namespace ReuseScroller
{
    //成语列表的一行
    public struct DicViewItemData
    {
        public string name;//成语
        public bool bLove;//已收藏
        public bool bItemLoveFlag;//显示收藏按钮
        public bool bHighlight;//高亮
    }
}
