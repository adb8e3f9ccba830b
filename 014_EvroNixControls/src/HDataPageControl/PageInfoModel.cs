namespace EvroNix.Controls.HDataPageControl
{
    /// <summary>
    /// 分页按钮信息：Type 0 为页码按钮（Content 为页码），其他为省略按钮（跳到 HidePageIndex）
    /// </summary>
    public class PageInfoModel
    {
        public int Type { get; set; }
        public string Content { get; set; }
        public int HidePageIndex { get; set; }
    }
}
