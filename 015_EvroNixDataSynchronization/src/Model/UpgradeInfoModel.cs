/*
 * Carries the installed version, the newer version and its release notes to an upgrade prompt.
 */
namespace EvroNix.DataSynchronization.Model
{
    /// <summary>
    /// 心跳带回的新版本提示（AppUpgrade 的参数）
    /// </summary>
    public class UpgradeInfoModel
    {
        public string VerNow { get; set; }

        public string VerUpgrade { get; set; }

        public string UpgradeContent { get; set; }
    }
}
