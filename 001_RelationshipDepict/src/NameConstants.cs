/*
 * Gathers string constants used as keys and field labels. Every constant's value repeats its own
 * name except DBVersion, whose value is "version". The Chinese-named constants hold Chinese label
 * text and the English region holds separate identifiers, so a Chinese label and an English
 * identifier never compare equal. Because these are const, each value is copied into the calling
 * code when it compiles, and a changed value takes effect elsewhere only after those callers are
 * rebuilt.
 */
namespace RelationshipDepict
{
    /// <summary>
    /// 常量表
    /// </summary>
    public class NameConstants
    {
        /// <summary>
        /// These eleven display-item keys are distinct strings, one per kind of item, so each can
        /// serve as its own lookup key without collision. A new kind needs its own constant with a
        /// value no other constant uses.
        /// </summary>
        public const string PersonDisplayItemKey = "PersonDisplayItemKey";
        public const string PhoneDisplayItemKey = "PhoneDisplayItemKey";
        public const string CompanyDisplayItemKey = "CompanyDisplayItemKey";
        public const string BankCardDisplayItemKey = "BankCardDisplayItemKey";
        public const string PlaceDisplayItemKey = "PlaceDisplayItemKey";        // 地点
        public const string GoodsDisplayItemKey = "GoodsDisplayItemKey";        // 物品
        public const string EventInfoDisplayItemKey = "EventInfoDisplayItemKey";        // 事件
        public const string NetworkInfoDisplayItemKey = "NetworkInfoDisplayItemKey";        // 网络地址                                                                                     
        public const string TransportInfoDisplayItemKey = "TransportInfoDisplayItemKey";        // 交通工具                                  
        public const string VirtualAccountInfoDisplayItemKey = "VirtualAccountInfoDisplayItemKey";        // 虚拟账户  
        public const string CustomInfoDisplayItemKey = "CustomInfoDisplayItemKey";        // 自定义

        /// <summary>
        /// IsOnlyExportDiagram 【导出当前图 优先级高于 IsOnlyExportRelation 】
        /// </summary>
        public const string IsOnlyExportDiagram = "IsOnlyExportDiagram";

        public const string LIMITCHARTCOUNTSETTING = "LIMITCHARTCOUNTSETTING";
        /// <summary>
        /// 弃用 使用下面几个快捷关键字
        /// </summary>
        [System.Obsolete]
        public const string IS_REMOVE_DUMPLICATE_CALLS_KEY = "IS_REMOVE_DUMPLICATE_CALLS_KEY";
        /// <summary>
        /// 弃用 使用下面几个快捷关键字
        /// </summary>
        [System.Obsolete]
        public const string IS_REMOVE_DUMPLICATE_BANKACCOUNTS_KEY = "IS_REMOVE_DUMPLICATE_BANKACCOUNTS_KEY";
        /// <summary>
        /// 弃用 使用下面几个快捷关键字
        /// </summary>
        [System.Obsolete]
        public const string IS_REMOVE_DUMPLICATE_BANKSTATEMENT_KEY = "IS_REMOVE_DUMPLICATE_BANKSTATEMENT_KEY";

        /// <summary>
        /// Referring to the three [Obsolete] keys just above compiles with a warning, not an error,
        /// because the attribute is applied without its error flag; those keys still hold their own
        /// names as values.
        /// </summary>
        public const string BANKCARDDETAILSCHECKREPEAT           = "BANKCARDDETAILSCHECKREPEAT";
        public const string PHONEDETAILSCHECKREPEAT              = "PHONEDETAILSCHECKREPEAT";               
        public const string BANKCARDUSERINFOCHECKREPEAT           = "BANKCARDUSERINFOCHECKREPEAT";
        /// <summary>
        /// The two import keys differ only in BANKCARD versus PHONE, so mixing them up silently
        /// selects the other key.
        /// </summary>
        public const string IMPORTCREATEPERSONBYBANKCARD         = "IMPORTCREATEPERSONBYBANKCARD";
        public const string IMPORTCREATEPERSONBYPHONE            = "IMPORTCREATEPERSONBYPHONE";
        /// <summary>
        /// 护照号
        /// </summary>
        public const string 护照号 = "护照号";
        /// <summary>
        /// 身份证
        /// </summary>
        public const string 身份证 = "身份证";
        /// <summary>
        /// 手机号
        /// </summary>
        public const string 手机号 = "手机号";
        /// <summary>
        /// 银行账户
        /// </summary>
        public const string 银行账户 = "银行账户";
        /// <summary>
        /// 标签
        /// </summary>
        public const string 标签 = "标签";
        /// <summary>
        /// 地位作用
        /// </summary>
        public const string 地位作用 = "地位作用";
        /// <summary>
        /// 描述
        /// </summary>
        public const string 描述 = "描述";

        /// <summary>
        /// 地址
        /// </summary>
        public const string 地址 = "地址";

        /// <summary>
        /// 经营状态
        /// </summary>
        public const string 经营状态 = "经营状态";


        /// <summary>
        /// 团伙别名
        /// </summary>
        public const string 团伙别名 = "团伙别名";

        /// <summary>
        /// 可能使用人
        /// </summary>
        public const string 可能使用人 = "可能使用人";
        /// <summary>
        /// 机主
        /// </summary>
        public const string 机主 = "机主";


        /// <summary>
        /// 归属地
        /// </summary>
        public const string 归属地 = "归属地";

        /// <summary>
        /// 账户名称
        /// </summary>
        public const string 账户名称 = "账户名称";
        /// <summary>
        /// 发生的时间
        /// </summary>
        public const string 发生时间 = "发生时间";

        #region 英文对应的字段
        /// <summary>
        /// These English identifiers are separate strings from the Chinese labels above, so a
        /// lookup made with one form does not match entries keyed by the other. 可能使用人 has no
        /// English constant in this region.
        /// </summary>
        public const string IDCard = "IDCard";
        public const string Passport = "Passport";
        public const string Phone = "Phone";
        public const string BankAccount = "BankAccount";
        public const string Tag = "Tag";
        public const string PositionRole = "PositionRole";
        public const string Remark = "Remark";

        public const string Address = "Address";
        /// <summary>
        /// MangeState and CallAttributon keep this exact spelling as their values, so any
        /// comparison must use these strings as written.
        /// </summary>
        public const string MangeState = "MangeState";
        /// <summary>
        /// 团伙别名
        /// </summary>
        public const string Nickname = "Nickname";
        /// <summary>
        /// 机主
        /// </summary>
        public const string MaybeOwner = "MaybeOwner";

        /// <summary>
        /// 账户名称
        /// </summary>
        public const string AccountName = "AccountName";

        /// <summary>
        /// 归属地
        /// </summary>
        public const string CallAttributon = "CallAttributon";

        public const string EventTime = "EventTime";

        #endregion
        /// <summary>
        /// 图标集缓存在本地文件中key
        /// </summary>
        public const string IconCollectionKey = "IconCollectionKey";

        /// <summary>
        /// 数据库版本
        /// </summary>
        public const string DBVersion = "version";

        /// <summary>
        /// ElementIconCollectionKey and IconCollectionKey are different strings, so they never
        /// address the same entry.
        /// </summary>
        public const string ElementIconCollectionKey = "ElementIconCollectionKey";

        /// <summary>
        /// Dumplicate is spelled this way here and in the obsolete keys, so a search for the usual
        /// spelling will not find these constants.
        /// </summary>
        public const string DumplicateTradeDeviationRangeKey = "DumplicateTradeDeviationRangeKey";
        public const string ExchangeRateKey = "ExchangeRateKey";

        /// <summary>
        /// 旧机器码对应新机器码
        /// </summary>
        public const string OldMachineCodeToNew = "OldMachineCodeToNew";
        /// <summary>
        /// 数据库升级时，存储应上传的机器信息
        /// </summary>
        public const string UploadMachineInfo = "UploadMachineInfo";
        /// <summary>
        /// 是否需要社区清理
        /// </summary>
        public const string CommunityUpdate = "CommunityUpdate";
    }
}
