namespace EvroNix.Web.Contract
{
    /// <summary>
    /// Usage report sent by the client. The code fields are strings holding numeric codes, so
    /// values like 01 and 02 keep their leading zero.
    /// </summary>
    public class ClientUseDto : WepApiBaseDto
    {
        /// <summary>
        /// 账号
        /// </summary>
        public string AccountID
        {
            get;
            set;
        }

        /// <summary>
        /// Ipv4地址
        /// </summary>
        public string IpV4
        {
            get;
            set;
        }

        /// <summary>
        /// IPV6地址
        /// </summary>
        public string IpV6
        {
            get;
            set;
        }

        /// <summary>
        /// 产品编码
        /// </summary>
        public string ProductCode
        {
            get;
            set;
        }

        /// <summary>
        /// 客户端版本号
        /// </summary>
        public string ClientVersion
        {
            get;
            set;
        }

        /// <summary>
        /// 系统版本号
        /// </summary>
        public string SystemVersion
        {
            get;
            set;
        }

        /// <summary>
        ///计算机名
        /// </summary>
        public string ComputerName
        {
            get;
            set;
        }
        /// <summary>
        /// 机器码
        /// </summary>
        public string MachineCode
        {
            get;
            set;
        }

        /// <summary>
        /// 客户端状态（1打开2关闭）
        /// </summary>
        public string ClientState
        {
            // Holds 1 for open and 2 for closed, as text rather than a number.
            get;
            set;
        }

        /// <summary>
        /// 操作类型（1激活2续费3增加）
        /// </summary>
        public string OperaType
        {
            // Holds 1 for activation, 2 for renewal and 3 for an addition.
            get;
            set;
        }

        /// <summary>
        /// 激活类型（01试用激活 02正版激活）
        /// </summary>
        public string VersionType
        {
            // Two-digit text code, so 01 must not be sent as 1.
            get;
            set;
        }

        /// <summary>
        /// 子激活类型
        /// </summary>
        public string ChildVersionType { get; set; }

        /// <summary>
        /// 激活渠道
        /// </summary>
        public string ClientChannel
        {
            get;
            set;
        }

        /// <summary>
        /// 周期标识
        /// </summary>
        public string PeriodIdentification
        {
            get;
            set;
        }

        /// <summary>
        /// 模块总图数
        /// </summary>
        public int MaxChart
        {
            // MaxChart and CurrentChart describe the module's chart capacity and how much is used;
            // for example 10 and 3 leave room for 7 more charts.
            get;
            set;
        }

        /// <summary>
        /// 模块现有图数
        /// </summary>
        public int CurrentChart
        {
            get;
            set;
        }

        /// <summary>
        /// 模块类型
        /// </summary>
        public string ModuleType
        {
            get;
            set;
        }

        /// <summary>
        /// 事件类型（1模块打开2模块关闭3模块保存4模块运行5自动调参成功6添加图,7自动调参失败, 8设置斜畸标识点9设置特征矫正重映射点10设置杆中心位置）
        /// </summary>
        public string EventOpera
        {
            // Numeric codes 1 to 10 sent as text; a new event needs a new code agreed by both
            // sides.
            get;
            set;
        }
    }
}
