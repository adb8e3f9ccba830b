/*
 * Gathers the application's broadcast keys as static MessageToken fields, so a sender and a
 * receiver agree on a key by naming the same field instead of passing strings around. Most tokens
 * wrap Guid.NewGuid(), so their Guid is different on every run and only has meaning inside one
 * process; the six icon and style tokens instead parse fixed Guid strings and keep the same value
 * across runs. All the fields are initialized together when the type is first used. Some are
 * readonly, and others are plain statics that can be reassigned, after which code holding the
 * earlier instance keeps a token that no longer equals the field.
 */
using System;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// Message Tokens
    /// </summary>
    public class MessageTokens
    {
        /// <summary>
        /// Controls whether the Main Window is Visible or Hidden
        /// </summary>
        public static MessageToken ShowMainWindowView = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// 当界面启动完成后广播
        /// </summary>
        public static MessageToken WindowStartComplete = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// 场景角色添加成功
        /// </summary>
        public static MessageToken AddSynergyRoleComplete = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// 当图保存完成
        /// </summary>
        public static MessageToken SaveDiagramComplete = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// 优势发布回执完成
        /// </summary>
        public static MessageToken ReleaseComplete = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// 优势发布回执完成
        /// </summary>
        public static MessageToken PublishComplete = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// 优势发布发生异常
        /// </summary>
        public static MessageToken CancelPublishEvent = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// 当删除的图完成
        /// </summary>
        public static MessageToken DeleteDiagramComplete = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// 引用亲友
        /// </summary>
        public static MessageToken RefFriends = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// 新增tabItem
        /// </summary>
        public static MessageToken NewTabItem = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// Has no summary, so its name is the only hint of its use. It wraps its own random Guid,
        /// which makes it a separate key from NewTabItem and ModifyTabItem even though the three
        /// are declared together. It is neither readonly nor built from a fixed string, so its
        /// value is new each run and the field may be replaced at run time.
        /// </summary>
        public static MessageToken CloseTabItem = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// Like CloseTabItem, a mutable static with no summary. A token carries no payload type of
        /// its own; NewTabItemArg describes only the new-tab case through Id, Header, Ico and
        /// Content, so the argument sent with this token has to be agreed between sender and
        /// receiver outside this class.
        /// </summary>
        public static MessageToken ModifyTabItem = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// 删除同步用户
        /// </summary>
        public static MessageToken DeleteSnycUser = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// 当新的报价完成
        /// </summary>
        public static MessageToken AddQuoteComplete = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// Last of the mutable tokens in this opening group: from OpenChart down to ShowError every
        /// token is static readonly and cannot be reassigned after type initialization, while this
        /// one can. Like the other tokens without a fixed string, it receives a fresh random Guid
        /// each run, so its value must not be stored or compared across runs.
        /// </summary>
        public static MessageToken OpenSurveryArchive = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// 打开一张图
        /// </summary>
        public static readonly MessageToken OpenChart = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 捆绑码后激活信息
        /// </summary>
        public static readonly MessageToken UnbundleActivateInfo = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 更新码后激活信息
        /// </summary>
        public static readonly MessageToken UpdateActivateInfo = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 模板更新（状态广播）
        /// </summary>
        public static readonly MessageToken UpdateDataTemplate = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 图标选中发生改变
        /// </summary>
        public static readonly MessageToken IconSelectedEvent = new MessageToken(Guid.Parse("b480ea90-1a17-4445-9382-6b0aae4438de"));
        /// <summary>
        /// 图标转化成图片
        /// </summary>
        public static readonly MessageToken IconChangeToImageEvent = new MessageToken(Guid.Parse("9dc5fbc5-4145-430f-96c5-83cdef707d9f"));
        /// <summary>
        /// 样式列表变化时发送的
        /// </summary>
        public static readonly MessageToken StyleListFreshEvent = new MessageToken(Guid.Parse("6073c215-75b3-4ab8-bfae-bda5ff04403a"));
        /// <summary>
        /// 默认样式发送变化，需要发送广播，默认列表发生变化的时候的广播
        /// </summary>
        public static readonly MessageToken DefaultStyleChangedEvent = new MessageToken(Guid.Parse("8ef29b08-8604-4403-99f8-bcbf94acd3bb"));
        /// <summary>
        /// 样式删除后的广播事件
        /// </summary>
        public static readonly MessageToken StyleDeleteEvent = new MessageToken(Guid.Parse("804d7fc7-e76f-4534-b226-8bb91a9e048b"));
        /// <summary>
        /// 切换场景:当删除了一个样式，如果这个样式里是默认样式，那么要执行切换，此时发送广播，让相应的
        /// 场景切换默认样式，并进行保存
        /// 当改变了默认样式时，也发送此广播，让场景切换默认样式，并在保存
        /// </summary>
        public static readonly MessageToken StyleDefaultFreshEvent = new MessageToken(Guid.Parse("d38d9f7f-3b1f-4491-bd93-670ab7cdf66d"));
        /// <summary>
        /// 请求刷新场景列表数据
        /// </summary>
        public static readonly MessageToken RefreshSnerypData = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 请求刷新亲友列表数据
        /// </summary>
        public static readonly MessageToken RefreshParnerData = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 登出事件
        /// </summary>
        public static readonly MessageToken LoginOutEvent = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 登入事件
        /// </summary>
        public static readonly MessageToken LoginEvent = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 刷新调查内容
        /// </summary>
        public static readonly MessageToken RefreshSurveyArchiveListEvent = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 回传临时消息
        /// </summary>
        [Obsolete("请使用 MessageTokens.LightMessageEvent + LightMessageArgs 组合")]
        public static readonly MessageToken TemporaryMessageEvent = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 回传临时消息
        /// </summary>
        public static readonly MessageToken LightMessageEvent = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 呼出遮罩层
        /// </summary>
        public static readonly MessageToken ShowMask = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// 替换信息提示层
        /// </summary>
        public static readonly MessageToken ShowMessageAlterEvent = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 当修改字符后发送的广播
        /// </summary>
        public static readonly MessageToken ReNameCopyChar = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 重新加载场景面板数据
        /// </summary>
        public static readonly MessageToken ReLoadSnergyPanelData = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 改变消息数据库操作状态
        /// </summary>
        public static readonly MessageToken MessageChangeRead = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 同步消息
        /// </summary>
        public static readonly MessageToken MessageSynch = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// 消息服务中有本地的提醒时间发生变化时发通知
        /// </summary>
        public static readonly MessageToken LocalScheduleChanged = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 众脑图中提醒时间发生变化时发通知
        /// </summary>
        public static readonly MessageToken RemindTimeChanged = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 众脑图中提醒时间删除时发通知
        /// </summary>
        public static readonly MessageToken RemindTimeDeleted = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 启动远程
        /// </summary>
        public static readonly MessageToken StartPublicEvent = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// 改变视图显示
        /// </summary>
        public static readonly MessageToken ViewShowChangedEvent = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// 点击越策面板中的按钮
        /// </summary>
        public static readonly MessageToken ShowSnergyPanel = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// 点击右侧面板中的按钮
        /// </summary>
        public static readonly MessageToken ShowRightPanel = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 版本已包下载完成的消息
        /// </summary>
        public static readonly MessageToken VersionDownLoadedEvent = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 重新排序亲友的首次登陆顺序
        /// </summary>
        public static readonly MessageToken ReOrderFriendOnlineEvent = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 刷新模板数据
        /// </summary>
        public static readonly MessageToken RefreshTemplateListEvent = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 下载缩略图
        /// </summary>
        public static readonly MessageToken DownloadThumbnail = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// 添加调查档案
        /// </summary>
        public static readonly MessageToken AddSurveyArchive = new MessageToken(Guid.NewGuid());

        #region 问题处理

        /// <summary> 透传错误的消息
        /// </summary>
        public static readonly MessageToken ShowError = new MessageToken(Guid.NewGuid());

        #endregion


        #region 社区

        /// <summary>
        /// 埋点
        /// </summary>
        public static MessageToken ByryingPoint = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 众脑图pdf导出结束
        /// </summary>
        public static MessageToken CommunityDiagramPDFExportFinish = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 众脑图pdf导出开始
        /// </summary>
        public static MessageToken CommunityDiagramPDFExportStart = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 心智魔方分析作图
        /// </summary>
        public static MessageToken CommunityMindAnalysis = new MessageToken(Guid.NewGuid());



        #endregion

        /// <summary>
        /// Has no summary and sits outside every region; like the community tokens just above, it
        /// is a mutable static with a random Guid. It and RefreshTargetAttachFileList at the end of
        /// the class are separate tokens with separate Guids, so a broadcast on one is a different
        /// key from the other.
        /// </summary>
        public static MessageToken AddAttachFileEvent = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// Declared right after AddAttachFileEvent but with its own random Guid, so adding and
        /// deleting an attachment travel under two different keys, and code that deals with both
        /// has to refer to each field.
        /// </summary>
        public static MessageToken DeleteAttachFileEvent = new MessageToken(Guid.NewGuid());


        #region IO操作

        /// <summary>
        /// 是否需要打开登录界面
        /// </summary>
        public static readonly MessageToken OpenLoginWindow = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// 手机号码验证界面结果返回
        /// </summary>
        public static readonly MessageToken RelashPhoneBind = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// 手机号码设置新密码界面结果返回
        /// </summary>
        public static readonly MessageToken RelashPhoneBindAndSetPassword = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// Has no summary; it is a readonly token with a Guid independent of LoginOutEvent declared
        /// earlier, so the two are different keys. The VersionFilesUploadCompleted token just
        /// below, although in the same region, is not readonly.
        /// </summary>
        public static readonly MessageToken LoginOutFinishedEvent = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// 版本升级文件上传全部完成
        /// </summary>
        public static MessageToken VersionFilesUploadCompleted = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// 日程列表刷新
        /// </summary>
        public static readonly MessageToken ScheduleListRefresh = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 日程添加成功
        /// </summary>
        public static readonly MessageToken CreateScheduleFinishEvent = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 当删除文件出现异常时发送
        /// </summary>
        public static readonly MessageToken DeleteFailFileEvent = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 当一张脑图的状态发生改变时发送
        /// </summary>
        public static readonly MessageToken BrainMapStateChanged = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 当日程图的状态发生改变时发送
        /// </summary>
        public static readonly MessageToken ReloadCalendarDataEvent = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 启动检测服务器上是否有更新
        /// </summary>
        public static readonly MessageToken AppUpgrade = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 亲友分组改变后要求刷新视图
        /// </summary>
        public static readonly MessageToken RefreshParnerGroupData = new MessageToken(Guid.NewGuid());

        /// <summary>
        /// 新消息数量广播
        /// </summary>
        public static readonly MessageToken UnreadMsg = new MessageToken(Guid.NewGuid());

        #region 日程相关
        /// <summary>
        /// 检索全部日程
        /// </summary>
        public static readonly MessageToken SearchSchedule = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// 移除中央Tab中的某项(通常为日程)
        /// </summary>
        public static readonly MessageToken RemoveTabItem = new MessageToken(Guid.NewGuid());
        #endregion

        #endregion
        /// <summary>
        /// 当交付中心的zip包上传完成计算文件规模并上传时
        /// </summary>
        public static readonly MessageToken RefreshTargetAttachFileList = new MessageToken(Guid.NewGuid());
    }
}
