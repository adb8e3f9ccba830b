/*
 * Carries the registration form's mobile, password, SMS code and nickname as the Register request
 * body.
 */
namespace EvroNix.UserManage.View
{
    /// <summary>
    /// 注册信息（Register 的请求体）；注册成功后以其手机号与密码登录
    /// </summary>
    public class UserRegisterDto
    {
        public string Mobile { get; set; }

        public string Password { get; set; }

        public string Code { get; set; }

        public string NickName { get; set; }
    }
}
