/*
 * Describes one user found by search and whether the current user may add them; AddCommand is
 * assigned by whoever builds the model.
 */
using System.Windows.Input;

namespace EvroNix.Partner.Model
{
    /// <summary>
    /// 搜索到的用户
    /// </summary>
    public class PartnerDetailModel
    {
        public string AccountId { get; set; }
        public string NickName { get; set; }
        public string LoginName { get; set; }
        public string Mobile { get; set; }
        public string Signature { get; set; }
        /// <summary>
        /// 已是好友
        /// </summary>
        public bool IsFriend { get; set; }
        /// <summary>
        /// 搜到的是自己
        /// </summary>
        public bool IsSelf { get; set; }
        /// <summary>
        /// True only when both flags are false; for example, an existing friend (IsFriend true) or
        /// the current user themselves (IsSelf true) gives false.
        /// </summary>
        public bool CanAdd => !IsFriend && !IsSelf;

        /// <summary>
        /// 加为好友（参数为本模型）
        /// </summary>
        public ICommand AddCommand { get; set; }
    }
}
