/*
 * A single process-wide dictionary that caches SVG visuals by string key, shared by chart views.
 */
using System.Collections.Generic;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 图表视图共用的 SVG 图标缓存；关闭全部图表选项卡时清空
    /// </summary>
    public static class SvgVisualDic
    {
        public static readonly Dictionary<string, object> svgVisualDic = new Dictionary<string, object>();
    }
}
