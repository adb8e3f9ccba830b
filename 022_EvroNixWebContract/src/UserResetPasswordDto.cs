namespace EvroNix.Web.Contract
{
    /// <summary>
    /// A reset needs the SMS code along with the mobile number and new password.
    /// </summary>
    public class UserResetPasswordDto
    {
        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 验证码
        /// </summary>
        public string Code { get; set; }
    }
}
