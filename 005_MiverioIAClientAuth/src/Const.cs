namespace Miverio.IA.Client.Auth
{
    /// <summary>
    /// Holds the permission keys that controls pass as AuthKey to look up their rights. Each value
    /// equals its own member name through nameof, so renaming a member changes the key string it
    /// matches.
    /// </summary>
    public class Const
    {
        /// <summary>
        /// 脑图菜单-版本发布
        /// </summary>
        public static readonly string Brain_VersionPublish_Button = nameof(Brain_VersionPublish_Button);

        /// <summary>
        /// 协作-好友-设置为组织者
        /// </summary>
        public static readonly string Brain_SetOrganizer_FriendMenuItem = nameof(Brain_SetOrganizer_FriendMenuItem);

        /// <summary>
        /// 协作-好友-设置为团队
        /// </summary>
        public static readonly string Brain_SetCooperator_FriendMenuItem = nameof(Brain_SetCooperator_FriendMenuItem);

        /// <summary>
        /// 协作-好友-设置为访客
        /// </summary>
        public static readonly string Brain_SetReader_FriendMenuItem = nameof(Brain_SetReader_FriendMenuItem);

        /// <summary>
        /// 协作-设置为组织者
        /// </summary>
        public static readonly string Brain_SetOrganizer_SynergyMenuItem = nameof(Brain_SetOrganizer_SynergyMenuItem);

        /// <summary>
        /// 协作-设置为团队
        /// </summary>
        public static readonly string Brain_SetCooperator_SynergyMenuItem = nameof(Brain_SetCooperator_SynergyMenuItem);

        /// <summary>
        /// 协作-设置为访客
        /// </summary>
        public static readonly string Brain_SetReader_SynergyMenuItem = nameof(Brain_SetReader_SynergyMenuItem);

        /// <summary>
        /// 脑图菜单-取消协作
        /// </summary>
        public static readonly string Brain_RemoveSynergy_SynergyMenuItem = nameof(Brain_RemoveSynergy_SynergyMenuItem);

        /// <summary>
        /// 脑图菜单-发送新版表格
        /// </summary>
        public static readonly string Brain_SendrecentVersion_ReadTable = nameof(Brain_SendrecentVersion_ReadTable);

        /// <summary>
        /// 脑图菜单-查看状态
        /// </summary>
        public static readonly string Brain_ReadStatue_ReadTable = nameof(Brain_ReadStatue_ReadTable);

        /// <summary>
        /// 脑图菜单-导入银行数据
        /// </summary>
        public static readonly string Diagram_MainView_lst_ImportBankData = nameof(Diagram_MainView_lst_ImportBankData);

        /// <summary>
        /// 脑图菜单-导入手机数据
        /// </summary>
        public static readonly string Diagram_MainView_lst_ImportPhoneData = nameof(Diagram_MainView_lst_ImportPhoneData);

        /// <summary>
        /// 脑图菜单-导入微信数据
        /// </summary>
        public static readonly string Diagram_MainView_lst_ImportWXData = nameof(Diagram_MainView_lst_ImportWXData);

        /// <summary>
        /// 脑图菜单-他卡我卡交易分析
        /// </summary>
        public static readonly string Diagram_MainView_lst_EachOtherTradeAnalysis = nameof(Diagram_MainView_lst_EachOtherTradeAnalysis);

        /// <summary>
        /// 脑图菜单-共同账户分析
        /// </summary>
        public static readonly string Diagram_MainView_lst_CommonAccountAnalysis = nameof(Diagram_MainView_lst_CommonAccountAnalysis);

        /// <summary>
        /// 脑图菜单-直接呼叫分析
        /// </summary>
        public static readonly string Diagram_MainView_lst_DirectPhoneAnalysis = nameof(Diagram_MainView_lst_DirectPhoneAnalysis);

        /// <summary>
        /// 脑图菜单-共同联系人分析
        /// </summary>
        public static readonly string Diagram_MainView_lst_CommonPhoneAnalysis = nameof(Diagram_MainView_lst_CommonPhoneAnalysis);

        /// <summary>
        /// 脑图菜单-筛选面板
        /// </summary>
        public static readonly string Diagram_MainView_lst_FilterPanel = nameof(Diagram_MainView_lst_FilterPanel);

        /// <summary>
        /// 脑图菜单-基础数据信息
        /// </summary>
        public static readonly string Client_MainView_lst_BasicDataInfo = nameof(Client_MainView_lst_BasicDataInfo);

        /// <summary>
        /// 脑图菜单-模板管理
        /// </summary>
        public static readonly string Client_MainView_lst_TemplateManage = nameof(Client_MainView_lst_TemplateManage);

        /// <summary>
        /// 脑图菜单-专家社区
        /// </summary>
        public static readonly string Client_MainView_lst_Community = nameof(Client_MainView_lst_Community);

        /// <summary>
        /// 脑图菜单-参数设置-侦查分析参数设置
        /// </summary>
        public static readonly string Client_SystemManageEntryView_lst_BankParamSetting = nameof(Client_SystemManageEntryView_lst_BankParamSetting);

        /// <summary>
        /// 脑图菜单-参数设置-话单分析参数设置
        /// </summary>
        public static readonly string Client_SystemManageEntryView_lst_PhoneParamSetting = nameof(Client_SystemManageEntryView_lst_PhoneParamSetting);

        /// <summary>
        /// 脑图菜单-参数设置-微信分析参数设置
        /// </summary>
        public static readonly string Client_SystemManageEntryView_lst_WXParamSetting = nameof(Client_SystemManageEntryView_lst_WXParamSetting);

        /// <summary>
        /// 脑图左侧菜单-数据管理
        /// </summary>
        public static readonly string Diagram_MainView_rdb_DataManagement = nameof(Diagram_MainView_rdb_DataManagement);

        /// <summary>
        /// 脑图左侧菜单-战例分析
        /// </summary>
        public static readonly string Diagram_MainView_rdb_BattleAnaly = nameof(Diagram_MainView_rdb_BattleAnaly);

        /// <summary>
        /// 脑图左侧菜单-关系示意图
        /// </summary>
        public static readonly string Diagram_MainView_rdb_RelationDiagram = nameof(Diagram_MainView_rdb_RelationDiagram);
    }
}
