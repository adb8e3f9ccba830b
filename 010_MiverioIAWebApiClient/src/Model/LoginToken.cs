/*
 * Wraps an OIDC login outcome together with the client that produced it, copying the tokens and
 * taking the user id and account from the user's claims.
 */
using IdentityModel.OidcClient;
using System;
using System.Linq;

namespace Miverio.IA.WebApiClient.Model
{
    public class LoginToken
    {

        public string UserId { get; set; }
        public string UserAccount { get; set; }

        public string Password { get; set; }
        public string AccessToken { get; set; }

        public string IdentityToken { get; set; }

        public OidcClient Client { get; private set; }
        public LoginToken(LoginResult login, OidcClient client)
        {
            AccessToken = login?.AccessToken;
            IdentityToken = login?.IdentityToken;
            Client = client;
            // Takes the first claim of each type; a null login, a null user or a missing claim
            // leaves the value null instead of throwing.
            UserAccount = login?.User?.Claims?.FirstOrDefault(f => f.Type == "account")?.Value;
            UserId = login?.User?.Claims?.FirstOrDefault(f => f.Type == "id")?.Value;
        }
    }
}
