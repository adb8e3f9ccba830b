/*
 * Holds a user's OIDC tokens and access-token expiry, filled from a login result or a refresh
 * result, or left empty by the parameterless constructor, and can set the expiry from a Unix time
 * in seconds.
 */
using IdentityModel.OidcClient;
using Miverio.IA.Infrastructure.Core;
using System;
using System.Linq;
using System.Net.Http;

namespace Miverio.IA.WebApiClient.Model
{
    /// <summary>
    /// Id4令牌
    /// </summary>
    [Serializable]
    public class UserToken
    {
        private static object ViewContent { get; set; }
        /// <summary>
        /// Id4地址
        /// </summary>
        public static readonly string id4Adress = $"{WebApiClient.MainWebSiteAdress}/Id4";

        public string UserId { get; set; }
        public string UserAccount { get; set; }

        public string Password { get; set; }

        public string IdentityToken { get; set; }
        /// <summary>
        /// The empty-string default only survives the parameterless constructor; the login
        /// constructor overwrites it, with null when login is null.
        /// </summary>
        public string AccessToken { get; set; } = "";
        public string RefreshToken { get; set; }
        public DateTime? AccessTokenExpiration { get; set; }

        public UserToken(LoginResult login)
        {
            AccessToken = login?.AccessToken;
            IdentityToken = login?.IdentityToken;
            AccessTokenExpiration = login?.AccessTokenExpiration;
            RefreshToken = login?.RefreshToken;
            UserAccount = login?.User?.Claims?.FirstOrDefault(f => f.Type == "account")?.Value;
            UserId = login?.User?.Claims?.FirstOrDefault(f => f.Type == "id")?.Value;
        }

        public UserToken()
        {
        }

        public UserToken(IdentityModel.OidcClient.Results.RefreshTokenResult result)
        {
            // Unlike the login constructor this reads result directly, so a null result throws
            // NullReferenceException; the user id and account are not filled here.
            AccessToken = result.AccessToken;
            RefreshToken = result.RefreshToken;
            IdentityToken = result.IdentityToken;
            AccessTokenExpiration = result.AccessTokenExpiration;
        }

        public void SetExpTime(int timeStamp)
        {
            if (timeStamp <= 0)
            {
                AccessTokenExpiration = null;
                return;
            }
            // Epoch is in UTC and the sum is converted to local time, for example 3600
            // gives 01:00 UTC shown in local time.
            DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Seconds times 10,000,000 gives 100-ns ticks, and the long literal makes the product
            // 64-bit, so 86400 becomes 864,000,000,000 ticks, which is 1970-01-02 00:00 UTC, with
            // no int overflow.
            long t = timeStamp * 10000000L;
            TimeSpan toNow = new TimeSpan(t);
            AccessTokenExpiration = startTime.Add(toNow).ToLocalTime();
        }

        public static event Action<object> ViewContentChangedEvent;
    }
}
