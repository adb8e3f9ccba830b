namespace EvroNix.Web.Contract
{
    using System.Collections.Generic;

    public class HeartBeatDto
    {
        /// <summary>
        /// Only accountIds is created here; targetIds has no initializer and stays null unless the
        /// caller sets it, and productKey is a plain string.
        /// </summary>
        public HeartBeatDto()
        {
            accountIds = new List<string>();
        }

        /// <summary>
        /// 用户Ids, 上线的时候传入该值可以实现批量通知
        /// </summary>
        public List<string> accountIds { get; set; }

        /// <summary>
        /// 目标Ids
        /// </summary>
        public List<string> targetIds { get; set; }

        public string productKey { get; set; }
    }
}
