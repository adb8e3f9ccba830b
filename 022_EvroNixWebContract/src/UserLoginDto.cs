namespace EvroNix.Web.Contract
{
    /// <summary>
    /// Login is by mobile number and password.
    /// </summary>
    public class UserLoginDto
    {
        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }
    }
}
