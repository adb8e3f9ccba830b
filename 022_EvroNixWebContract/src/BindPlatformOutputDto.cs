/*
 * Carries the result of binding a third-party platform: platform type, nickname, avatar and
 * thirtySign.
 */
namespace EvroNix.Web.Contract
{
    public class BindPlatformOutputDto
    {
        public string platformType { get; set; }
        public string nickName { get; set; }
        public string avatar { get; set; }
        public string thirtySign { get; set; }
    }
}
