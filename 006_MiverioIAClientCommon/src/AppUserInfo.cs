using System;
using System.Collections.Generic;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// 用户信息
    /// </summary>
    [Serializable]
    public class AppUserInfo
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// 用户姓名
        /// </summary>
        public string UserTrueName { get; set; }

        /// <summary>
        /// 用户名称
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 标识号
        /// </summary>
        public string PhotoTag { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        public string Phone { get; set; } = "";

        /// <summary>
        /// 用户账户
        /// </summary>
        public string UserAccount { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 认证令牌
        /// </summary>
        public string AccessToken { get; set; }

        /// <summary>
        /// 刷新令牌
        /// </summary>
        public string RefreshToken { get; set; }

        /// <summary>
        /// Null means no expiry time is known.
        /// </summary>
        public System.DateTime? AccessTokenExpiration { get; set; }

        public string PhotoId { get; set; }


        /// <summary>
        /// 登录方式
        /// </summary>
        public bool IsAutoLogin { get; set; } = false;




        public string Organization { get; set; }

        /// <summary>
        /// A public field, not a property, initialized so it is never null on a new instance. Every
        /// stored value must itself be serializable for the [Serializable] contract to hold.
        /// </summary>
        public Dictionary<string, object> Data = new Dictionary<string, object>();

        public string Signature { get; set; }

        public string Sex { get; set; }

        public string EMail { get; set; }

        public string Major { get; set; }

        public string IdentityId { get; set; }
    }
}
