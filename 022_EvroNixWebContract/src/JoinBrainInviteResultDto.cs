/*
 * Pairs a success flag and message with the invite record as a BrainInviteResultDto.
 */
namespace EvroNix.Web.Contract
{
    /// <summary>
    /// 返回外界：更新成功还是失败，以及提示的信息
    /// 返回给大脑客户端：（邀请成功时）邀请信息
    /// </summary>
    public class JoinBrainInviteResultDto
    {
        public bool IsSuccess { get; set; }

        public string Msg { get; set; }

        public BrainInviteResultDto InviteInfoData { get; set; }
    }
}
