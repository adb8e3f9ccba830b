/*
 * Defines module labels for tracking as string constants whose values equal their names.
 */
namespace Miverio.IA.Client.Common
{
    public class TrackingModuletype
    {
        public const string 系统登录 = "系统登录";
        public const string 系统首页 = "系统首页";
        public const string 目标愿景 = "目标愿景";
        /// <summary>
        /// 首页 and 系统首页, and likewise 伙伴面板 and 首页伙伴面板, are distinct values under exact comparison.
        /// </summary>
        public const string 首页 = "首页";
        public const string 事项 = "事项";
        public const string 组件面板 = "组件面板";
        public const string 样式面板 = "样式面板";
        public const string 伙伴面板 = "伙伴面板";
        public const string 首页伙伴面板 = "首页伙伴面板";
        public const string 模板中心 = "模板中心";
        public const string 事项面板 = "事项面板";

        public const string 个人中心 = "个人中心";
        public const string 附件面板 = "附件面板";
    }
}
