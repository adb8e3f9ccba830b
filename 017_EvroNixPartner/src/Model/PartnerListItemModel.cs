/*
 * One friend in the partner list, with a display name that falls back through remark, nickname and
 * phone, and a case-insensitive keyword search across those fields.
 */
namespace EvroNix.Partner.Model
{
    /// <summary>
    /// 伙伴列表中的一项（一个好友）
    /// </summary>
    public class PartnerListItemModel
    {
        /// <summary>
        /// 好友的账号 Id
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// 我给好友的备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 好友自己的昵称
        /// </summary>
        public string NickName { get; set; }
        public string Phone { get; set; }
        public string GroupId { get; set; }
        public string GroupName { get; set; }

        /// <summary>
        /// 显示名：有备注用备注，否则昵称，再否则手机号
        /// </summary>
        public string Name => !string.IsNullOrWhiteSpace(Remark) ? Remark : !string.IsNullOrWhiteSpace(NickName) ? NickName : Phone;

        /// <summary>
        /// 列表按它分组显示
        /// </summary>
        public string GroupBy => GroupName;

        /// <summary>
        /// 关键字（已转小写）出现在显示名、备注、昵称或手机号里
        /// </summary>
        public bool Search(string keyword)
        {
            // Name repeats one of the other three values, so checking it again only costs a
            // comparison.
            foreach (var text in new[] { Name, Remark, NickName, Phone })
            {
                // Empty or null values are skipped before ToLower, which would throw on null. Only
                // the field text is lowered, so the keyword must already be lowercase: "ab"
                // matches a remark "ABC", but "AB" does not.
                if (!string.IsNullOrEmpty(text) && text.ToLower().Contains(keyword))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
