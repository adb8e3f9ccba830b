/*
 * Same three fields as BrainUserStateDto, as a plain model without the ISyncDtoBase accessors.
 */
namespace EvroNix.Web.Contract
{
    using System;

    public class BrainUserStateModel
    {
        public string AccountId { get; set; }
        public bool IsUserLogin { get; set; }
        /// <summary>
        /// 用户在线状态变更时间
        /// </summary>
        public DateTime? UserInfoModifyTime { get; set; }
    }
}
