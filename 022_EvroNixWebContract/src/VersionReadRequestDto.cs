/*
 * Target ids to query; the list has no initializer and is null until set.
 */
namespace EvroNix.Web.Contract
{
    using System.Collections.Generic;

    /// <summary>
    /// 获取目标的已读和未读信息
    /// </summary>
    public class VersionReadRequestDto
    {
        public List<string> targetIds { get; set; }
    }
}
