/*
 * Defines the event-operation labels used for tracking as public string constants, each value
 * spelled exactly like its name, so an identifier yields the exact text. The class holds no state;
 * members are read through the type name.
 */
namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// Being const, each value is copied into every assembly that references it at compile time, so
    /// changed text here takes effect elsewhere only after those assemblies are rebuilt.
    /// </summary>
    public class TrackingEventOpera
    {
        public const string 登录 = "登录";

        public const string 退出 = "退出";

        /// <summary>
        /// 创建, 添加时间, 详细创建, 新建目标 and 添加参与人 also exist with identical text in TrackingOperaType, so a
        /// recorded value alone does not show which set it came from.
        /// </summary>
        public const string 创建 = "创建";

        public const string 打开 = "打开";

        public const string 导入 = "导入";

        public const string 导出 = "导出";

        public const string 置顶 = "置顶";

        public const string 删除 = "删除";

        public const string 归档 = "归档";

        public const string 画布 = "画布";

        public const string 伙伴 = "伙伴";

        public const string 协同 = "协同";

        public const string 风格 = "风格";

        public const string 概要 = "概要";

        public const string 加入协同 = "加入协同";

        /// <summary>
        /// 添加事项 lacks the 完成 suffix of TrackingOperaType.添加事项完成, so the two never compare equal.
        /// </summary>
        public const string 添加事项 = "添加事项";

        public const string 添加待办 = "添加待办";

        public const string 添加时间 = "添加时间";

        public const string 添加图标 = "添加图标";

        public const string 事项设置 = "事项设置";

        public const string 事项详情 = "事项详情";

        /// <summary>
        /// 事项面板 has the same text as TrackingModuletype.事项面板.
        /// </summary>
        public const string 事项面板 = "事项面板";



        public const string 布局结构 = "布局结构";

        public const string 主题样式 = "主题样式";

        public const string 邀请伙伴参与 = "邀请伙伴参与";



        public const string 引用 = "引用";

        public const string 高亮 = "高亮";

        public const string 模板 = "模板";

        public const string 附件 = "附件";

        public const string 描述 = "描述";

        public const string 事项节点 = "事项节点";


        public const string 切换分类 = "切换分类";

        public const string 隐藏显示项 = "隐藏显示项";

        public const string 新建目标 = "新建目标";

        public const string 快速新建事项 = "快速新建事项";

        public const string 详细创建 = "详细创建";

        public const string 事项列表 = "事项列表";

        public const string 日历 = "日历";

        public const string 修改信息 = "修改信息";

        public const string 事项提醒 = "事项提醒";

        public const string 添加参与人 = "添加参与人";

        public const string 按目标分类 = "按目标分类";

        public const string 新增伙伴 = "新增伙伴";

        public const string 我的伙伴 = "我的伙伴";
        /// <summary>
        /// 恢复 and 清空 are whole-string values; string equality is exact, so they do not match longer
        /// labels such as 恢复附件 or 清空回收站.
        /// </summary>
        public const string 恢复 = "恢复";

        public const string 清空 = "清空";

        public const string 图表操作 = "图表操作";

        public const string 手机分析画像 = "手机分析画像";

        public const string 账户分析画像 = "账户分析画像";

        public const string 分析 = "分析";

        public const string 数据管理 = "数据管理";

        public const string 战法分析 = "战法分析";

        public const string 保存 = "保存";

        public const string 档案列表 = "档案列表";

        public const string 操作 = "操作";

        public const string 样式 = "样式";


        public const string 视图 = "视图";

        public const string 搜索栏查询 = "搜索栏查询";

        public const string 地点 = "地点";

        public const string 人员 = "人员";

        public const string 事件 = "事件";

        public const string 管理分组 = "管理分组";

        public const string 参数设置 = "参数设置";

        public const string 轨迹 = "轨迹";

        public const string 关系图 = "关系图";

        public const string 思维导图 = "思维导图";


        public const string 架构图 = "架构图";

        public const string 主页 = "主页";


        public const string 详情页 = "详情页";
    }
}
