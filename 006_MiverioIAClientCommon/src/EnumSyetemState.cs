namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// 未登录 is zero, so it is the default value of this enum.
    /// </summary>
    public enum EnumSyetemState
    {
        /// <summary>
        /// 未登录
        /// </summary>
        未登录 = 0,
        /// <summary>
        /// 在线
        /// </summary>
        在线 = 1,
        /// <summary>
        /// 离线
        /// </summary>
        离线 = 2,
        /// <summary>
        /// 注销
        /// </summary>
        注销 = 3
    }
}
