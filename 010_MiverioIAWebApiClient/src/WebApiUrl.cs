/*
 * Holds the relative addresses of the web API and SignalR endpoints as string fields. Each HTTP
 * address is one of two tokens, MainAddress or BrainAddress, followed by a path shaped as
 * service/api/services/app/controller/action. The two SignalR paths carry no token and start with
 * a slash, and BrainSignalRClient appends the friend hub path to the brain site setting. Nothing
 * here puts a host in place of the tokens, so the stored strings keep them literally.
 */
namespace Miverio.IA.WebApiClient
{
    /// <summary>
    /// Static, and every member is const or static readonly, so values are fixed once the type
    /// initialises and no instance is ever made.
    /// </summary>
    public static class WebApiUrl
    {
        /// <summary>
        /// As const values, these two tokens are copied into any assembly compiled against them,
        /// while the static readonly fields below are read at run time. No slash follows the token,
        /// so the path is joined to it directly: CSLoginOut becomes {Main}Id4/account/CSPassLogout,
        /// and the test entry near the end gives {Main}:3001/connect/token.
        /// </summary>
        public const string MainAddress = "{Main}";
        /// <summary>
        /// Prefix for the friend, version, data resource, invite, encryption, message, schedule and
        /// file entries, all under the Friend or NLTCooperation service segment.
        /// </summary>
        public const string BrainAddress = "{Brain}";
        public static readonly string FriendSingalRAddress = "/FriendSignalr/friendhub";
        /// <summary>
        /// Same shape as the friend hub path, with no token and a leading slash.
        /// </summary>
        public static readonly string privilegeSingalRAddress = "/Privilegelogin/privilegehub";

        //全局
        public static readonly string CSLoginOut = MainAddress + "Id4/account/CSPassLogout";
        /// <summary>
        /// Both global entries use the Id4/account path instead of the api/services/app layout used
        /// by the rest.
        /// </summary>
        public static readonly string GetTempKey = MainAddress + "Id4/account/gettempkey";

        //注册相关
        public static readonly string Register = MainAddress + "privilege/api/services/app/Account/Register";
        /// <summary>
        /// These entries spell the service segment privilege, while the later user-info and login
        /// entries spell it Privilege. The strings keep each spelling exactly as written.
        /// </summary>
        public static readonly string ResetPassword = MainAddress + "privilege/api/services/app/Account/ResetPassword";
        public static readonly string SendNoteMessage = MainAddress + "privilege/api/services/app/Account/SendNoteMessage";
        /// <summary>
        /// Only this entry in the group uses the BrainAccount controller; the others use Account.
        /// </summary>
        public static readonly string GetUserInfoForPC = MainAddress + "privilege/api/services/app/BrainAccount/GetUserInfoForPC";
        public static readonly string RefreshLoginStatue = MainAddress + "privilege/api/services/app/Account/RefreshLoginStatue";
        /// <summary>
        /// Its friend counterpart, GetFriendPicInfo, lives under the Friend service instead.
        /// </summary>
        public static readonly string GetUserPicInfo = MainAddress + "privilege/api/services/app/Account/GetUserPicInfo";

        //产品相关
        public static readonly string MigrateMachineCode = MainAddress + "Product/api/services/app/Machine/MigrateMachineCode";
        /// <summary>
        /// Entries in this group spell the service segment as Product or product, and each string
        /// keeps its own spelling, so any search by path should ignore case.
        /// </summary>
        public static readonly string MachineCodeSource = MainAddress + "Product/api/services/app/Machine/MachineCodeSource";
        /// <summary>
        /// GetActiveCode, ActiveByExchangeCode and WPFQueryActiveAccount use the ActiveV2
        /// controller; the machine entries use Machine.
        /// </summary>
        public static readonly string GetActiveCode = MainAddress + "Product/api/services/app/ActiveV2/GetActiveCode";
        public static readonly string GetProductDimensionList = MainAddress + "product/api/services/app/Product/GetProductDimensionList";
        public static readonly string ActiveByExchangeCode = MainAddress + "product/api/services/app/ActiveV2/ActiveByExchangeCode";
        public static readonly string RemoveBindingMachine=MainAddress + "product/api/services/app/Machine/RemoveBindingMachine";
        /// <summary>
        /// Despite its name, GetNewVersion belongs to the product service's ProductVersion
        /// controller, not to the brain version entries further down.
        /// </summary>
        public static readonly string GetNewVersion= MainAddress + "Product/api/services/app/ProductVersion/GetNewVersion";
        public static readonly string WPFQueryActiveAccount = MainAddress + "Product/api/services/app/ActiveV2/WPFQueryActiveAccount";

        //朋友相关
        public static readonly string AddFriend = BrainAddress + "Friend/api/services/app/Friend/AddFriend";
        /// <summary>
        /// Friend entries use three controllers under the Friend service: Friend, HeartBeat for
        /// GetFriendsState, and FriendGroup for the group entries.
        /// </summary>
        public static readonly string DeleteFriend = BrainAddress + "Friend/api/services/app/Friend/DeleteFriend";
        public static readonly string GetAllFriendByAccount = BrainAddress + "Friend/api/services/app/Friend/GetAllFriendByAccount";
        public static readonly string GetAllFriendInfo = BrainAddress + "Friend/api/services/app/Friend/GetAllFriendInfo";
        public static readonly string GetFriendPicInfo = BrainAddress + "Friend/api/services/app/Friend/GetFriendPicInfo";
        public static readonly string SearchFriend = BrainAddress + "Friend/api/services/app/Friend/SearchFriend";
        public static readonly string UpdateFriendNickName = BrainAddress + "Friend/api/services/app/Friend/UpdateFriendNickName";
        public static readonly string UpdateFriendTeam = BrainAddress + "Friend/api/services/app/Friend/UpdateFriendTeam";
        public static readonly string GetFriendsState = BrainAddress + "Friend/api/services/app/HeartBeat/GetFriendsState";
        /// <summary>
        /// Field names and actions differ here. DeleteFriendsGroup points to
        /// FriendGroup/DeleteGroup and AddGroupGroup points to FriendGroup/AddNewGroup, so look
        /// entries up by value as well as by name.
        /// </summary>
        public static readonly string DeleteFriendsGroup = BrainAddress + "Friend/api/services/app/FriendGroup/DeleteGroup";
        public static readonly string UpdateGroupName = BrainAddress + "Friend/api/services/app/FriendGroup/UpdateGroupName";
        public static readonly string AddGroupGroup = BrainAddress + "Friend/api/services/app/FriendGroup/AddNewGroup";
        public static readonly string IsFriend = BrainAddress + "Friend/api/services/app/Friend/IsFriend";
        /// <summary>
        /// AddFriendWithVerify, AgreeFriend and RefuseFriend share the Friend controller with
        /// AddFriend and DeleteFriend.
        /// </summary>
        public static readonly string AddFriendWithVerify = BrainAddress + "Friend/api/services/app/Friend/AddFriendWithVerify";
        public static readonly string AgreeFriend = BrainAddress + "Friend/api/services/app/Friend/AgreeFriend";
        public static readonly string RefuseFriend = BrainAddress + "Friend/api/services/app/Friend/RefuseFriend";
        //版本相关
        public static readonly string PreVersionPublish = BrainAddress + "NLTCooperation/api/services/app/BrainVersion/PreVersionPublish";
        /// <summary>
        /// All version entries go to the NLTCooperation service. The controller is BrainVersion,
        /// BrainAuthority, BrainTarget or BrainVersionHeartBeat, set by each entry and not by its
        /// place in the group.
        /// </summary>
        public static readonly string VersionPublish = BrainAddress + "NLTCooperation/api/services/app/BrainVersion/VersionPublish";
        public static readonly string GetAllVersion = BrainAddress + "NLTCooperation/api/services/app/BrainVersion/GetAllVersion";
        public static readonly string GetAllVersionByTargetId = BrainAddress + "NLTCooperation/api/services/app/BrainVersion/GetAllVersionByTargetId";
        public static readonly string GetTargetAuthData = BrainAddress + "NLTCooperation/api/services/app/BrainAuthority/GetTargetAuthData";
        public static readonly string GetModifyAuthTargetIds = BrainAddress + "NLTCooperation/api/services/app/BrainTarget/GetModifyAuthTargetIds";
        public static readonly string GetModifyDataTargetIds = BrainAddress + "NLTCooperation/api/services/app/BrainTarget/GetModifyDataTargetIds";
        public static readonly string GetVersionDownload = BrainAddress + "NLTCooperation/api/services/app/BrainVersion/GetVersionDownload";
        /// <summary>
        /// GetVersionState, GetVersionRead and GetUserState use BrainVersionHeartBeat, while
        /// SetVersionRead and GetVersionReadData stay on BrainVersion.
        /// </summary>
        public static readonly string GetVersionState = BrainAddress + "NLTCooperation/api/services/app/BrainVersionHeartBeat/GetVersionState";
        public static readonly string GetVersionRead = BrainAddress + "NLTCooperation/api/services/app/BrainVersionHeartBeat/GetVersionRead";
        public static readonly string GetUserState = BrainAddress + "NLTCooperation/api/services/app/BrainVersionHeartBeat/GetUserState";
        public static readonly string SetVersionRead = BrainAddress + "NLTCooperation/api/services/app/BrainVersion/SetVersionRead";
        public static readonly string AuthortityDelete = BrainAddress + "NLTCooperation/api/services/app/BrainAuthority/AuthortityDelete";
        public static readonly string TargetDelete = BrainAddress + "NLTCooperation/api/services/app/BrainTarget/TargetDelete";
        /// <summary>
        /// Each Is entry sits on the same controller as the action it pairs with: IsTargetDelete on
        /// BrainTarget, and IsTargetAuthority on BrainAuthority.
        /// </summary>
        public static readonly string IsTargetDelete = BrainAddress + "NLTCooperation/api/services/app/BrainTarget/IsTargetDelete";
        public static readonly string IsTargetAuthority = BrainAddress + "NLTCooperation/api/services/app/BrainAuthority/IsTargetAuthority";
        public static readonly string AuthorityAdd = BrainAddress + "NLTCooperation/api/services/app/BrainAuthority/AuthorityAdd";
        public static readonly string SetVersionDownloadComplete = BrainAddress + "NLTCooperation/api/services/app/BrainVersion/SetVersionDownloadComplete";
        public static readonly string GetVersionReadData = BrainAddress + "NLTCooperation/api/services/app/BrainVersion/GetVersionReadData";

        /// <summary>
        /// GetClientAuth is the only entry on the BrainAuthConfig controller.
        /// </summary>
        public static readonly string GetClientAuth = BrainAddress + "NLTCooperation/api/services/app/BrainAuthConfig/GetClientAuth";
        //数据资源相关
        public static readonly string TargetPlaceOnFile = BrainAddress + "NLTCooperation/api/services/app/BrainTarget/TargetPlaceOnFile";
        /// <summary>
        /// The data resource entries all use BrainTarget, the same controller as TargetDelete and
        /// IsTargetDelete above.
        /// </summary>
        public static readonly string TargetCancelFile = BrainAddress + "NLTCooperation/api/services/app/BrainTarget/TargetCancelFile";
        public static readonly string TargetChangeName = BrainAddress + "NLTCooperation/api/services/app/BrainTarget/TargetChangeName";

        //智脑邀请
        //获取新的邀请码
        public static readonly string GetNewInviteCode = BrainAddress + "NLTCooperation/api/services/app/BrainInvite/GetNewInviteCode";
        //通过邀请码获取信息
        public static readonly string GetInviteInfoByCode = BrainAddress + "NLTCooperation/api/services/app/BrainInvite/GetInviteInfoByCode";
        //通过邀请码确认加入
        public static readonly string JoinBrainByInviteCode= BrainAddress + "NLTCooperation/api/services/app/BrainInvite/JoinBrainByInviteCode";

        //智脑数据加密
        //创建密码
        public static readonly string CreatePassword = BrainAddress + "NLTCooperation/api/services/app/BrainTarget/CreatePassword";
        //修改密码
        public static readonly string UpdatePassword = BrainAddress + "NLTCooperation/api/services/app/BrainTarget/UpdatePassword";
        //校验密码正确
        public static readonly string VerifyPassword = BrainAddress + "NLTCooperation/api/services/app/BrainTarget/VerifyPassword";
        //删除密码
        public static readonly string DeletePassword = BrainAddress + "NLTCooperation/api/services/app/BrainTarget/DeletePassword";
        /// <summary>
        /// Like the four password entries above it, this one uses BrainTarget, the controller
        /// shared with the data resource and target entries.
        /// </summary>
        public static readonly string GetModifyDataEncryptionIds = BrainAddress + "NLTCooperation/api/services/app/BrainTarget/GetModifyDataEncryptionIds";
  
        //智脑消息清楚 
        //获取数据源所有消息
        public static readonly string GetBrainMessageDtos = BrainAddress + "NLTCooperation/api/services/app/BrainMessage/GetBrainMessageDtos";
        //获取数据源下指定消息状态的消息
        public static readonly string GetBrainMessageDtoByMsgState = BrainAddress + "NLTCooperation/api/services/app/BrainMessage/GetBrainMessageDtoByMsgState";
        //修改消息状态【已同步，已读】
        public static readonly string SetMessageState= BrainAddress + "NLTCooperation/api/services/app/BrainMessage/SetMessageState";
        //获取与指定好友的最近一天的消息
        public static readonly string GetMessagInfoByFromAccountIdAndToAccountId = BrainAddress + "NLTCooperation/api/services/app/BrainMessage/GetMessagInfoByFromAccountIdAndToAccountId";
        //更新全部消息为已阅
        public static readonly string SetAllMessageReadState= BrainAddress + "NLTCooperation/api/services/app/BrainMessage/SetAllMessageReadState";
        //根据Id删除消息
        public static readonly string DeleteMessageById = BrainAddress + "NLTCooperation/api/services/app/BrainMessage/DeleteMessageById";
        //更新消息已弹窗
        public static readonly string SetMessagePopupState = BrainAddress + "NLTCooperation/api/services/app/BrainMessage/SetMessagePopupState";
        
        //定时任务相关
        public static readonly string ScheduleImport = BrainAddress + "NLTCooperation/api/services/app/BrainSchedule/ScheduleImport";
        /// <summary>
        /// Every schedule entry, from ScheduleImport through ScheduleDeleteByTargetIdEnqueue, uses
        /// the BrainSchedule controller under NLTCooperation.
        /// </summary>
        public static readonly string GetSchedule = BrainAddress + "NLTCooperation/api/services/app/BrainSchedule/GetSchedule";
        public static readonly string ScheduleLogImport = BrainAddress + "NLTCooperation/api/services/app/BrainSchedule/ScheduleLogImport";
        public static readonly string GetScheduleLog = BrainAddress + "NLTCooperation/api/services/app/BrainSchedule/GetScheduleLog";
        public static readonly string GetScheduleLogByStatus = BrainAddress + "NLTCooperation/api/services/app/BrainSchedule/GetScheduleLogByStatus";
        public static readonly string ScheduleDeleteByTargetIdEnqueue = BrainAddress + "NLTCooperation/api/services/app/BrainSchedule/ScheduleDeleteByTargetIdEnqueue";
        
        //订单服务相关
        public static readonly string CreateOrder = MainAddress + "Order/api/services/app/WPFOrders/CreateOrder";
        public static readonly string NoPayMyOrders = MainAddress + "Order/api/services/app/WPFOrders/NoPayMyOrders";
        public static readonly string QueryMyOrders = MainAddress + "Order/api/services/app/WPFOrders/QueryMyOrders";
        /// <summary>
        /// The two payment entries leave the Order service for Payment, with one controller per pay
        /// channel: AliPay for PayOrder and WechatPay for PrePayOrder.
        /// </summary>
        public static readonly string PayOrder = MainAddress + "Payment/api/services/app/AliPay/PayOrder";
        public static readonly string PrePayOrder = MainAddress + "Payment/api/services/app/WechatPay/PrePayOrder";

        //版本下载相关
        public static readonly string RecordClientInfo = MainAddress + "Common/api/services/app/ClientStatistics/RecordClientInfo";
        /// <summary>
        /// These two TemplateData entries and RecordClientInfo above all use the Common service.
        /// </summary>
        public static readonly string WPFDowanloadbaleQuantity = MainAddress + "Common/api/services/app/TemplateData/WPFDowanloadbaleQuantity";
        public static readonly string WPFDowanloadDataList = MainAddress + "Common/api/services/app/TemplateData/WPFDowanloadDataList";

        //数据上传相关
        public static readonly string MySampleDataProgress = MainAddress + "Common/api/services/app/SampleData/MySampleDataProgress";
        /// <summary>
        /// All sample data entries use the SampleData controller of the Common service. The error
        /// log and feedback entries below use the same service with their own controllers.
        /// </summary>
        public static readonly string CallBackMySampleDataState = MainAddress + "Common/api/services/app/SampleData/CallBackMySampleDataState";
        public static readonly string QueryOSSInfo = MainAddress + "Common/api/services/app/SampleData/QueryOSSInfo";
        public static readonly string SubmitMySampleData = MainAddress + "Common/api/services/app/SampleData/SubmitMySampleData";
        //错误日志上传
        public static readonly string AddErrorLog = MainAddress + "Common/api/services/app/ErrorLog/AddErrorLog";

        //工坊相关（分享图纸，）
        public static readonly string GetAllSharePower = MainAddress + "Community/api/services/app/PublishAuth/WPFQueryAll";
        /// <summary>
        /// Workshop entries use the Community service. Several share the WPFQueryAll action on
        /// different controllers, so the controller segment is what tells them apart.
        /// </summary>
        public static readonly string GetAllCategroy = MainAddress + "Community/api/services/app/ModuleCategroy/WPFQueryAll";
        public static readonly string GetAllIndustries = MainAddress + "Community/api/services/app/Industries/WPFQueryAll";
        /// <summary>
        /// Every remaining workshop entry, from here to IdToLikeDiagram, uses the Diagrams
        /// controller.
        /// </summary>
        public static readonly string GetDiagramDetailed = MainAddress + "Community/api/services/app/Diagrams/WPFQueryDiagramsFiles";
        public static readonly string GetDiagrams = MainAddress + "Community/api/services/app/Diagrams/WPFQueryDiagrams";
        //点赞
        public static readonly string ToLaudDiagram = MainAddress + "Community/api/services/app/Diagrams/DiagramDoLike";
        //浏览量
        public static readonly string ToGlanceDiagram = MainAddress + "Community/api/services/app/Diagrams/DiagramGlance";
        //使用数
        public static readonly string ToUseDiagram = MainAddress + "Community/api/services/app/Diagrams/DiagramUse";
        //分享通知    
        public static readonly string DiagramsNotifyRemind = MainAddress + "Community/api/services/app/Diagrams/DiagramsNotifyRemind";
        //添加工具
        public static readonly string ToAddDiagram = MainAddress + "Community/api/services/app/Diagrams/WPFAddDiagram";
        //查询自己是否点赞过
        public static readonly string IdToLikeDiagram = MainAddress + "Community/api/services/app/Diagrams/WPFQueryDiagramsDoLike";

        //文件管理相关
        public static readonly string SetUploadFinish = BrainAddress + "NLTCooperation/api/services/app/BrainFileStorage/SetUploadFinish";
        /// <summary>
        /// File storage entries use the BrainFileStorage controller under NLTCooperation, reached
        /// through BrainAddress like the other brain entries.
        /// </summary>
        public static readonly string GetFileInfo = BrainAddress + "NLTCooperation/api/services/app/BrainFileStorage/GetFileInfo";
        public static readonly string GetFileInfoByFeatures = BrainAddress + "NLTCooperation/api/services/app/BrainFileStorage/GetFileInfoByFeatures";
        public static readonly string FileDelete = BrainAddress + "NLTCooperation/api/services/app/BrainFileStorage/FileDelete";

        //文件回收站
        public static readonly string GetTargetFileList = BrainAddress + "NLTCooperation/api/services/app/BrainFileRecycle/GetTargetFileList";
        /// <summary>
        /// Recycle entries all use BrainFileRecycle, including GetTargetFileList, whose name does
        /// not mention the recycle bin.
        /// </summary>
        public static readonly string GetTargetFileRecycleList = BrainAddress + "NLTCooperation/api/services/app/BrainFileRecycle/GetTargetFileRecycleList";
        public static readonly string ClearRecycleByRecycleIds = BrainAddress + "NLTCooperation/api/services/app/BrainFileRecycle/ClearRecycleByRecycleIds";
        public static readonly string RecoveryTargetFile = BrainAddress + "NLTCooperation/api/services/app/BrainFileRecycle/RecoveryTargetFile";
        public static readonly string VerifyTargetFileState = BrainAddress + "NLTCooperation/api/services/app/BrainFileRecycle/VerifyTargetFileState";

        //反馈相关
        public static readonly string SaveFeedback = MainAddress + "Common/api/services/app/Feedback/SaveFeedback";
        //修改用户信息
        public static readonly string ChangeUserInfo = MainAddress + "Privilege/api/services/app/Account/ChangeUserInfo";
        //设置用户密码
        public static readonly string SetNewPassword = MainAddress + "Privilege/api/services/app/InnerPrivilege/SetNewPassword";
        //修改用户密码
        public static readonly string ResetPasswordByPassword = MainAddress + "Privilege/api/services/app/Account/ResetPasswordByPassword";
        //设置新手机验证码
        public static readonly string SetNewMobile = MainAddress + "Privilege/api/services/app/Account/SetNewMobile";
        //根据账号和手机的方式来进行校验
        public static readonly string MobileCodeVerifyByAccount = MainAddress + "Privilege/api/services/app/Account/MobileCodeVerifyByAccount";

        //登录相关
        //请求带TempKey二维码
        public static readonly string LoginQRCode = MainAddress + "Privilege/api/services/app/WechatAccount/LoginQRCode";
        //测试智脑登录
        public static readonly string test = MainAddress +":3001/connect/token";

        //微信快捷登录
        public static readonly string WechatNewAccountAndPass= MainAddress + "Privilege/api/services/app/Account/WechatNewAccountAndPass";
        //有账号无登录方式登录行为
        public static readonly string MiverioBindPlatforminfo = MainAddress + "Privilege/api/services/app/Account/MiverioBindPlatforminfo";
        //个人中心绑定微信
        public static readonly string PersonalCenterBindPlatforminfo = MainAddress + "Privilege/api/services/app/Account/PersonalCenterBindPlatforminfo";
        //解绑账户绑定行为
        public static readonly string MiverioUnbound = MainAddress + "Privilege/api/services/app/Account/MiverioUnbound";

    }
}
