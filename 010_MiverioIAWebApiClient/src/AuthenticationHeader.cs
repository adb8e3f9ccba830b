/*
 * Wraps a token in a Bearer authorization header value and returns it as text: "Bearer", a space,
 * then the token.
 */
using System.Net.Http.Headers;

namespace Miverio.IA.WebApiClient
{
    public class AuthenticationHeader
    {
        public static string CreateAuthenticationHeader(string token)
        {
            var authHeader = new AuthenticationHeaderValue("Bearer", token).ToString();
            return authHeader;
        }
    }
}
