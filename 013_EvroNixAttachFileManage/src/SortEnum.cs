/*
 * Names the three keys an attachment list can be sorted by.
 */
namespace EvroNix.AttachFileManage
{
    /// <summary>
    /// 附件列表排序方式
    /// </summary>
    public enum SortEnum
    {
        Time,
        Size,
        Type,
    }
}
