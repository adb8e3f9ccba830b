/*
 * Defines the operation-type labels used for tracking as public string constants. Up to the
 * 删除回收站附件 entry each value is spelled exactly like its name. After the 数据洞察 marker most values are
 * written as Unicode escape sequences, which the compiler turns into the characters they stand for
 * just as if typed directly, and the final few are typed as plain text. Under ordinary string
 * equality, which is exact and case-sensitive, labels that share a stem, such as one with and one
 * without the 完成 suffix, never match each other.
 */
namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// An instance has no fields; as const members, the values are inlined into callers when they
    /// compile.
    /// </summary>
    public class TrackingOperaType
    {
        public const string 打开软件 = "打开软件";
        public const string 用户登录 = "用户登录";
        /// <summary>
        /// 退出系统 and 退出登录 share their first two characters but are separate values and never compare
        /// equal.
        /// </summary>
        public const string 退出系统 = "退出系统";



        public const string 退出登录 = "退出登录";


        /// <summary>
        /// The five target-vision values, 新建, 打开, 置顶, 删除 and 归档, all end in 目标愿景, while 取消归档 below
        /// does not.
        /// </summary>
        public const string 新建目标愿景 = "新建目标愿景";

        public const string 打开目标愿景 = "打开目标愿景";

        public const string 导入脑力图文件 = "导入脑力图文件";

        /// <summary>
        /// Xmind keeps its capital X; comparison is case-sensitive, so a lower-case variant would
        /// be a different value.
        /// </summary>
        public const string 导入Xmind文件 = "导入Xmind文件";

        public const string 导出文件 = "导出文件";

        public const string 置顶目标愿景 = "置顶目标愿景";

        public const string 删除目标愿景 = "删除目标愿景";

        public const string 归档目标愿景 = "归档目标愿景";

        public const string 取消归档 = "取消归档";

        public const string 保存画布 = "保存画布";


        /// <summary>
        /// Values ending in 完成, such as 添加伙伴完成, 协同发布完成 and 提交修订完成, carry that suffix in the text
        /// itself, so dropping it yields a different label.
        /// </summary>
        public const string 添加伙伴完成 = "添加伙伴完成";
        public const string 删除联系人 = "删除联系人";
        public const string 添加参与人 = "添加参与人";
        public const string 移除参与人 = "移除参与人";
        /// <summary>
        /// The 设置角色为 and 指定伙伴为 groups each name the same three roles, 组织者, 协作者 and 围观者, with
        /// different prefixes, giving six distinct values.
        /// </summary>
        public const string 设置角色为组织者 = "设置角色为组织者";
        public const string 设置角色为协作者 = "设置角色为协作者";
        public const string 设置角色为围观者 = "设置角色为围观者";

        public const string 指定伙伴为组织者 = "指定伙伴为组织者";
        public const string 指定伙伴为协作者 = "指定伙伴为协作者";
        public const string 指定伙伴为围观者 = "指定伙伴为围观者";
        public const string 协同发布完成 = "协同发布完成";

        public const string 提交修订完成 = "提交修订完成";

        /// <summary>
        /// 保存风格 and 应用风格 are separate from TrackingEventOpera.风格.
        /// </summary>
        public const string 保存风格 = "保存风格";
        public const string 应用风格 = "应用风格";
        /// <summary>
        /// The Latin letters in 导出PNG and 导出PDF are part of the value and compared
        /// case-sensitively; 导出文件 above is a third, separate export value.
        /// </summary>
        public const string 导出PNG = "导出PNG";
        public const string 导出PDF = "导出PDF";

        /// <summary>
        /// 使用概要 differs from TrackingEventOpera.概要.
        /// </summary>
        public const string 使用概要 = "使用概要";
        public const string 加入协同完成 = "加入协同完成";
        public const string 添加事项完成 = "添加事项完成";
        public const string 添加待办完成 = "添加待办完成";
        public const string 添加时间完成 = "添加时间完成";

        /// <summary>
        /// The four 设置 entries are independent constants; 选择优先级 further down differs from 设置优先级 in
        /// its first two characters.
        /// </summary>
        public const string 设置优先级 = "设置优先级";

        public const string 设置进度 = "设置进度";

        public const string 设置人物 = "设置人物";

        public const string 设置符号 = "设置符号";


        /// <summary>
        /// 事项标记为 starts three values: 已完成 and 未完成 here, 进行中 further down.
        /// </summary>
        public const string 事项标记为已完成 = "事项标记为已完成";

        public const string 事项标记为未完成 = "事项标记为未完成";

        /// <summary>
        /// 事项删除, 删除事项 and 右键删除事项 use the same characters in a different order or with a prefix, and
        /// are three unequal values.
        /// </summary>
        public const string 事项删除 = "事项删除";

        /// <summary>
        /// 退出事项 and the later 右键退出事项 are likewise distinct.
        /// </summary>
        public const string 退出事项 = "退出事项";


        public const string 修改布局结构 = "修改布局结构";

        public const string 修改主题样式 = "修改主题样式";


        /// <summary>
        /// Both invitation values begin with 点击, like 点击跳转画布 below, yet are plain literals, unlike
        /// the escaped 点击 constants after the 数据洞察 marker.
        /// </summary>
        public const string 点击生成邀请码 = "点击生成邀请码";

        public const string 点击复制链接和邀请码 = "点击复制链接和邀请码";



        public const string 引用成功 = "引用成功";

        /// <summary>
        /// 解除引用 contains 引用 but is not equal to TrackingEventOpera.引用.
        /// </summary>
        public const string 解除引用 = "解除引用";

        /// <summary>
        /// 设置高亮 is separate from TrackingEventOpera.高亮.
        /// </summary>
        public const string 设置高亮 = "设置高亮";

        /// <summary>
        /// Template values are 保存为模板 and 应用模板 here, then 模板删除 and 模板重命名 below, which put 模板 first.
        /// </summary>
        public const string 保存为模板 = "保存为模板";
        public const string 应用模板 = "应用模板";

        public const string 模板删除 = "模板删除";

        public const string 模板重命名 = "模板重命名";



        public const string 插入附件 = "插入附件";

        /// <summary>
        /// 删除附件 and 移除附件 are distinct, as is 恢复附件 further down.
        /// </summary>
        public const string 删除附件 = "删除附件";
        public const string 移除附件 = "移除附件";

        /// <summary>
        /// 下载附件 is a fourth attachment value alongside 插入附件, 删除附件 and 移除附件.
        /// </summary>
        public const string 下载附件 = "下载附件";

        public const string 添加描述 = "添加描述";

        /// <summary>
        /// 右键添加描述 carries the 右键 prefix and is a separate value from 添加描述.
        /// </summary>
        public const string 右键添加描述 = "右键添加描述";

        public const string 删除描述 = "删除描述";


        public const string 事项标记为进行中 = "事项标记为进行中";

        public const string 右键删除事项 = "右键删除事项";

        public const string 选择优先级 = "选择优先级";

        /// <summary>
        /// 添加时间 differs from 添加时间完成 above by its suffix only.
        /// </summary>
        public const string 添加时间 = "添加时间";

        /// <summary>
        /// 添加提醒 differs from TrackingEventOpera.事项提醒.
        /// </summary>
        public const string 添加提醒 = "添加提醒";

        public const string 删除事项 = "删除事项";

        public const string 中止事项 = "中止事项";

        /// <summary>
        /// 取消编辑, 取消创建 and 取消归档 all begin with 取消 but are separate values.
        /// </summary>
        public const string 取消编辑 = "取消编辑";

        public const string 保存事项 = "保存事项";





        public const string 我待办的 = "我待办的";

        public const string 我派发的 = "我派发的";


        public const string 隐藏已归档 = "隐藏已归档";

        public const string 隐藏已完成 = "隐藏已完成";


        public const string 新建目标 = "新建目标";



        public const string 选择时间 = "选择时间";

        /// <summary>
        /// 选择参与人 differs from 添加参与人 and 移除参与人 above.
        /// </summary>
        public const string 选择参与人 = "选择参与人";


        /// <summary>
        /// 创建 is a prefix of 创建事项, and 取消创建 and 详细创建 end with it; only exact equality keeps these
        /// four apart.
        /// </summary>
        public const string 创建 = "创建";

        public const string 详细创建 = "详细创建";

        public const string 取消创建 = "取消创建";

        public const string 创建事项 = "创建事项";


        public const string 点击跳转画布 = "点击跳转画布";

        public const string 查看详情 = "查看详情";




        public const string 右键退出事项 = "右键退出事项";

        /// <summary>
        /// 右键新建事项 is separate from 创建事项 and from TrackingEventOpera.快速新建事项.
        /// </summary>
        public const string 右键新建事项 = "右键新建事项";







        /// <summary>
        /// 扫码登陆 must be matched character for character; passing this constant rather than a
        /// retyped literal avoids a one-character mismatch.
        /// </summary>
        public const string 扫码登陆 = "扫码登陆";

        public const string 绑定微信 = "绑定微信";

        /// <summary>
        /// 添加伙伴 differs from 添加伙伴完成 above and from TrackingEventOpera.新增伙伴.
        /// </summary>
        public const string 添加伙伴 = "添加伙伴";
        public const string 新增分组 = "新增分组";

        public const string 删除分组 = "删除分组";

        public const string 修改备注 = "修改备注";

        public const string 删除伙伴 = "删除伙伴";

        /// <summary>
        /// The values 恢复附件, 清空回收站 and 删除回收站附件 are longer than TrackingEventOpera's 恢复 and 清空 and
        /// never equal them.
        /// </summary>
        public const string 恢复附件 = "恢复附件";

        public const string 清空回收站 = "清空回收站";

        public const string 删除回收站附件 = "删除回收站附件";


        //#####################################数据洞察

        //新增【关系图】
        public const string 点击新增关系图 = "\u65b0\u589e\u3010\u5173\u7cfb\u56fe\u3011";

        //新增【关系图表】
        public const string 点击新增关系图表 = "\u65b0\u589e\u3010\u5173\u7cfb\u56fe\u8868\u3011";

        //【导出图片】
        public const string 点击导出图片 = "\u3010\u5bfc\u51fa\u56fe\u7247\u3011";

        //【导出PDF】
        public const string 点击导出PDF = "\u3010\u5bfc\u51fa\u0050\u0044\u0046\u3011";

        //【列出表格】
        public const string 点击列出表格 = "\u3010\u5217\u51fa\u8868\u683c\u3011";

        //【图标面板】
        public const string 点击图标面板 = "\u3010\u56fe\u6807\u9762\u677f\u3011";

        //【元素面板】
        public const string 点击元素面板 = "\u3010\u5143\u7d20\u9762\u677f\u3011";

        //【手机画像】
        public const string 点击手机画像 = "\u3010\u624b\u673a\u753b\u50cf\u3011";

        //【通话明细】
        public const string 点击通话明细 = "\u3010\u901a\u8bdd\u660e\u7ec6\u3011";

        //【通话对象】
        public const string 点击通话对象 = "\u3010\u901a\u8bdd\u5bf9\u8c61\u3011";

        //【导出报告】
        public const string 点击导出报告 = "\u3010\u5bfc\u51fa\u62a5\u544a\u3011";

        //【导出】
        public const string 点击导出 = "\u3010\u5bfc\u51fa\u3011";

        //【账户画像】
        public const string 点击账户画像 = "\u3010\u8d26\u6237\u753b\u50cf\u3011";

        //【交易明细】
        public const string 点击交易明细 = "\u3010\u4ea4\u6613\u660e\u7ec6\u3011";

        //【交易对手】
        public const string 点击交易对手 = "\u3010\u4ea4\u6613\u5bf9\u624b\u3011";

        //【存取现】
        public const string 点击存取现 = "\u3010\u5b58\u53d6\u73b0\u3011";

        //【导入人员】
        public const string 点击导入人员 = "\u3010\u5bfc\u5165\u4eba\u5458\u3011";

        //【导入话单】
        public const string 点击导入话单 = "\u3010\u5bfc\u5165\u8bdd\u5355\u3011";

        //【导入微信】
        public const string 点击导入微信 = "\u3010\u5bfc\u5165\u5fae\u4fe1\u3011";

        //【导入资金】
        public const string 点击导入资金 = "\u3010\u5bfc\u5165\u8d44\u91d1\u3011";

        //【自定义-新建导入】
        public const string 点击自定义新建导入 = "\u3010\u81ea\u5b9a\u4e49\u002d\u65b0\u5efa\u5bfc\u5165\u3011";

        //【人员关系分析】
        public const string 点击人员关系分析 = "\u3010\u4eba\u5458\u5173\u7cfb\u5206\u6790\u3011";

        //【相互交易分析】
        public const string 点击相互交易分析 = "\u3010\u76f8\u4e92\u4ea4\u6613\u5206\u6790\u3011";

        //【共同账户分析】
        public const string 点击共同账户分析 = "\u3010\u5171\u540c\u8d26\u6237\u5206\u6790\u3011";

        //【直接通话分析】
        public const string 点击直接通话分析 = "\u3010\u76f4\u63a5\u901a\u8bdd\u5206\u6790\u3011";

        //【共同通话分析】
        public const string 点击共同通话分析 = "\u3010\u5171\u540c\u901a\u8bdd\u5206\u6790\u3011";

        //【数据管理】
        public const string 点击数据管理 = "\u3010\u6570\u636e\u7ba1\u7406\u3011";

        //【资产统计】
        public const string 点击资产统计 = "\u3010\u8d44\u4ea7\u7edf\u8ba1\u3011";

        //【对手统计】
        public const string 点击对手统计 = "\u3010\u5bf9\u624b\u7edf\u8ba1\u3011";

        //【目标人员】
        public const string 点击目标人员 = "\u3010\u76ee\u6807\u4eba\u5458\u3011";

        //【目标手机】
        public const string 点击目标手机 = "\u3010\u76ee\u6807\u624b\u673a\u3011";

        //【目标账户】
        public const string 点击目标账户 = "\u3010\u76ee\u6807\u8d26\u6237\u3011";

        //【财付通】
        public const string 点击财付通 = "\u3010\u8d22\u4ed8\u901a\u3011";

        //【来源去向】
        public const string 点击来源去向 = "\u3010\u6765\u6e90\u53bb\u5411\u3011";

        //【快进快出】
        public const string 点击快进快出 = "\u3010\u5feb\u8fdb\u5feb\u51fa\u3011";

        //【保存】
        public const string 点击保存 = "\u3010\u4fdd\u5b58\u3011";

        //【返回】
        public const string 点击返回 = "\u3010\u8fd4\u56de\u3011";

        //【导出文件】
        public const string 点击导出文件 = "\u3010\u5bfc\u51fa\u6587\u4ef6\u3011";

        //【导入文件】
        public const string 点击导入文件 = "\u3010\u5bfc\u5165\u6587\u4ef6\u3011";


        //【架构图-思维导图】
        public const string 创建架构图思维导图 = "\u521b\u5efa\u3010\u67b6\u6784\u56fe\u002d\u601d\u7ef4\u5bfc\u56fe\u3011";

        //【架构图-组织架构图】
        public const string 创建架构图组织架构图 = "\u521b\u5efa\u3010\u67b6\u6784\u56fe\u002d\u7ec4\u7ec7\u67b6\u6784\u56fe\u3011";

        //【架构图-思维导图表】
        public const string 新增架构图思维导图 = "\u65b0\u589e\u3010\u67b6\u6784\u56fe\u002d\u601d\u7ef4\u5bfc\u56fe\u8868\u3011";

        //【架构图-组织架构图表】
        public const string 新增架构图组织架构图 = "\u65b0\u589e\u3010\u67b6\u6784\u56fe\u002d\u7ec4\u7ec7\u67b6\u6784\u56fe\u8868\u3011";

        //【布局样式】
        public const string 点击布局样式 = "\u3010\u5e03\u5c40\u6837\u5f0f\u3011";

        //【照片显示位置】
        public const string 点击照片显示位置 = "\u3010\u7167\u7247\u663e\u793a\u4f4d\u7f6e\u3011";

        //【轨迹图】
        public const string 打开轨迹图 = "\u6253\u5f00\u3010\u8f68\u8ff9\u56fe\u3011";

        //【搜索地址】
        public const string 点击搜索地址 = "\u3010\u641c\u7d22\u5730\u5740\u3011";

        //【添加地点】
        public const string 点击添加地点 = "\u3010\u6dfb\u52a0\u5730\u70b9\u3011";

        //【添加事件】
        public const string 点击添加事件 = "\u3010\u6dfb\u52a0\u4e8b\u4ef6\u3011";

        //【添加人员】
        public const string 点击添加人员 = "\u3010\u6dfb\u52a0\u4eba\u5458\u3011";

        //【上传事件图片】
        public const string 点击上传事件图片 = "\u3010\u4e0a\u4f20\u4e8b\u4ef6\u56fe\u7247\u3011";

        //【上传地点图片】
        public const string 点击上传地点图片 = "\u3010\u4e0a\u4f20\u5730\u70b9\u56fe\u7247\u3011";

        //【移位】
        public const string 点击移位 = "\u3010\u79fb\u4f4d\u3011";

        //【编辑】
        public const string 点击编辑 = "\u3010\u7f16\u8f91\u3011";

        //【删除】
        public const string 点击删除 = "\u3010\u5220\u9664\u3011";

        //【删除全部】
        public const string 点击删除全部 = "\u3010\u5220\u9664\u5168\u90e8\u3011";

        //【人员面板】
        public const string 点击人员面板 = "\u3010\u4eba\u5458\u9762\u677f\u3011";

        //【事件面板】
        public const string 点击事件面板 = "\u3010\u4e8b\u4ef6\u9762\u677f\u3011";

        //【管理分组】
        public const string 点击管理分组 = "\u3010\u7ba1\u7406\u5206\u7ec4\u3011";

        //【新增分组】
        public const string 点击新增分组 = "\u3010\u65b0\u589e\u5206\u7ec4\u3011";

        //【新增属性字段】
        public const string 点击新增属性字段 = "\u3010\u65b0\u589e\u5c5e\u6027\u5b57\u6bb5\u3011";

        //【新增状态图标】
        public const string 点击新增状态图标 = "\u3010\u65b0\u589e\u72b6\u6001\u56fe\u6807\u3011";

        //【地图参数设置】
        public const string 点击地图参数设置 = "\u3010\u5730\u56fe\u53c2\u6570\u8bbe\u7f6e\u3011";

        //【打开事件】
        public const string 点击打开事件 = "\u3010\u6253\u5f00\u4e8b\u4ef6\u3011";

        //【按分组展示】
        public const string 点击按分组展示 = "\u3010\u6309\u5206\u7ec4\u5c55\u793a\u3011";

        //【生成轨迹】
        public const string 点击生成轨迹 = "\u3010\u751f\u6210\u8f68\u8ff9\u3011";

        //【修改交通方式】
        public const string 点击修改交通方式 = "\u3010\u4fee\u6539\u4ea4\u901a\u65b9\u5f0f\u3011";

        //【添加标题】
        public const string 点击添加标题 = "\u3010\u6dfb\u52a0\u6807\u9898\u3011";

        //【演示播放】
        public const string 点击演示播放 = "\u3010\u6f14\u793a\u64ad\u653e\u3011";

        //【调节播放时长】
        public const string 点击调节播放时长 = "\u3010\u8c03\u8282\u64ad\u653e\u65f6\u957f\u3011";

        //【关系图】
        public const string 打开关系图 = "\u6253\u5f00\u3010\u5173\u7cfb\u56fe\u3011";

        //【架构图】
        public const string 打开架构图 = "\u6253\u5f00\u3010\u67b6\u6784\u56fe\u3011";


        //【设为目标】
        public const string 点击设为目标 = "\u3010\u8bbe\u4e3a\u76ee\u6807\u3011";

        //【设为高亮】
        public const string 点击设为高亮 = "\u3010\u8bbe\u4e3a\u9ad8\u4eae\u3011";

        //【添加对象标签】
        public const string 点击添加对象标签 = "\u3010\u6dfb\u52a0\u5bf9\u8c61\u6807\u7b7e\u3011";

        //【添加折点】
        public const string 点击添加折点 = "\u3010\u6dfb\u52a0\u6298\u70b9\u3011";

        //【添加外框】
        public const string 点击添加外框 = "\u3010\u6dfb\u52a0\u5916\u6846\u3011";

        //【上传文件】
        public const string 点击上传文件 = "\u3010\u4e0a\u4f20\u6587\u4ef6\u3011";

        //【自定义-右键导入】
        public const string 点击自定义右键导入 = "\u3010\u81ea\u5b9a\u4e49\u002d\u53f3\u952e\u5bfc\u5165\u3011";

        //【更换图片】
        public const string 点击更换图片 = "\u3010\u66f4\u6362\u56fe\u7247\u3011";

        //【添加到人员】
        public const string 点击添加到人员 = "\u3010\u6dfb\u52a0\u5230\u4eba\u5458\u3011";



        //【保存风格】
        public const string 点击保存风格 = "\u3010\u4fdd\u5b58\u98ce\u683c\u3011";


        //【发布】
        public const string 点击发布 = "【发布】";


        //【社区】
        public const string 点击社区 = "【社区】";


        //【搜索】
        public const string 点击搜索 = "【搜索】";


        //【查看详情】
        public const string 点击查看详情 = "【查看详情】";


        //【使用】
        public const string 点击使用 = "【使用】";
    }
}
