using System;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 模板：保存为 Id + 模板后缀 的加密 JSON 文件
    /// </summary>
    public class TemplateModel
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// 模板名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 图数据（DiagramInfo 的 JSON）
        /// </summary>
        public string DiagramData { get; set; }

        /// <summary>
        /// 模板使用的主题风格
        /// </summary>
        public string ThemeId { get; set; }

        /// <summary>
        /// 缩略图
        /// </summary>
        public byte[] Thumbnail { get; set; }

        /// <summary>
        /// 系统模板（程序目录下）或自定义模板（用户目录下）
        /// </summary>
        public bool IsSystem { get; set; }

        public DateTime CreateTime { get; set; } = DateTime.Now;
    }
}
