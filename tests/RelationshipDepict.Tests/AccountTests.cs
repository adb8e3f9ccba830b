/*
 * Runs the account calls of WebApiClient against the server in the shared Cloud fixture. Each test
 * first registers an account under Cloud.NewMobile(), then signs in. It checks the tokens it gets
 * by asking the Profile helper for the user's profile with them. A working token returns the
 * profile with its nickName, while a token whose session has ended makes the request throw.
 */
using System;
using System.Collections.Generic;
using Miverio.IA.Client.Common;
using Miverio.IA.Infrastructure.Core.Exceptions;
using Miverio.IA.WebApiClient;
using Miverio.IA.WebApiClient.Model;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// Sign-in, token refresh and logout against the cloud stand-in (the stored session: SignInTests).
    /// </summary>
    [Collection("SystemContext.User")]
    public class AccountTests : IClassFixture<Cloud>
    {
        /// <summary>
        /// xUnit makes one Cloud for the whole class and passes it to each test, so an account
        /// added by one test stays on that server for later tests.
        /// </summary>
        private readonly Cloud cloud;

        public AccountTests(Cloud cloud)
        {
            this.cloud = cloud;
        }

        /// <summary>
        /// Puts the access token in an Authorization header built by AuthenticationHeader, then
        /// requests the user-info address. The reply is typed as object and returned as dynamic, so
        /// fields such as nickName are only bound at run time.
        /// </summary>
        private static dynamic Profile(string accessToken)
        {
            var headers = new Dictionary<string, string> { { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(accessToken) } };
            return WebApiClient.Request<object>(WebApiUrl.GetUserInfoForPC, null, headers);
        }

        [Fact]
        public void PasswordLoginGivesAKnownUserATokenAndRefusesAnUnknownOne()
        {
            string mobile = Cloud.NewMobile();
            string id = cloud.Server.AddAccount(mobile, "pw-1", "Ann");

            UserToken token = null;
            // token is read straight after this call, so the test relies on PasswordLogin running
            // its callback before it returns; the callback ignores the error argument.
            WebApiClient.PasswordLogin(mobile, "pw-1", (t, e) => token = t);

            Assert.Equal(id, token.UserId);
            Assert.True(token.AccessTokenExpiration > DateTime.Now);
            Assert.Equal("Ann", (string)Profile(token.AccessToken).nickName);
            // Assert.Throws matches the exact type, so only a MiverioException passes, not a
            // subclass. The same account with a wrong password must be refused with the server's
            // message.
            var refused = Assert.Throws<MiverioException>(() => WebApiClient.PasswordLogin(mobile, "wrong", (t, e) => token = t));
            Assert.Equal("账号或密码错误", refused.Message);
        }

        [Fact]
        public void RefreshedTokenWorksAndLogOutEndsTheSession()
        {
            string mobile = Cloud.NewMobile();
            cloud.Server.AddAccount(mobile, "pw-2", "Bob");
            UserToken first = Cloud.SignIn(mobile, "pw-2");

            UserToken refreshed = null;
            Exception error = null;
            // Both callback arguments are captured, and error is checked first, so a failed
            // refresh shows up as a non-null error rather than as a null reference on refreshed.
            WebApiClient.RefreshToken(first.RefreshToken, (t, e) => (refreshed, error) = (t, e));
            Assert.Null(error);
            Assert.NotEqual(first.AccessToken, refreshed.AccessToken);
            Assert.Equal("Bob", (string)Profile(refreshed.AccessToken).nickName);

            // This writes the shared SystemContext.User, which is why the class sits in the
            // SystemContext.User collection and never runs alongside other tests that write it.
            SystemContext.User.AccessToken = refreshed.AccessToken;
            WebApiClient.LogOut(refreshed);
            // Once logged out, the token must be refused; Assert.Throws<Exception> accepts only
            // the exact Exception type.
            Assert.Throws<Exception>(() => Profile(refreshed.AccessToken));
        }
    }
}
