// Stand-in replacement for the JalneTro web service, which can't be had here: how it checks the bearer token a client
// sends (a JWT signed RS256), against the signing keys its sign-in authority publishes (discovery document, then
// jwks_uri). Checked by hand: Mono can't verify with Microsoft.IdentityModel.Tokens' RSA adapter.
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace JalneTroService
{
    public class BearerTokenValidator
    {
        private readonly string authority;

        public BearerTokenValidator(string authority)
        {
            this.authority = authority.TrimEnd('/');
        }

        /// <summary>
        /// True for "Bearer token" where the token is signed with a key of the authority, issued by it and not expired.
        /// </summary>
        public bool IsValid(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                return false;
            try
            {
                var parts = authorization.Substring(7).Trim().Split('.');
                var header = JObject.Parse(Encoding.UTF8.GetString(FromBase64Url(parts[0])));
                var payload = JObject.Parse(Encoding.UTF8.GetString(FromBase64Url(parts[1])));
                var key = SigningKeys().FirstOrDefault(k => (string)k["kid"] == (string)header["kid"]);
                if ((string)header["alg"] != "RS256" || key == null || (string)payload["iss"] != authority ||
                    DateTimeOffset.FromUnixTimeSeconds((long)payload["exp"]) <= DateTimeOffset.UtcNow)
                    return false;
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.ImportParameters(new RSAParameters { Modulus = FromBase64Url((string)key["n"]), Exponent = FromBase64Url((string)key["e"]) });
                    return rsa.VerifyData(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]), CryptoConfig.MapNameToOID("SHA256"), FromBase64Url(parts[2]));
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Read anew each time, so that keys the authority rolls over are taken.</summary>
        private JArray SigningKeys()
        {
            using (var client = new WebClient())
            {
                var discovery = JObject.Parse(client.DownloadString(authority + "/.well-known/openid-configuration"));
                return (JArray)JObject.Parse(client.DownloadString((string)discovery["jwks_uri"]))["keys"];
            }
        }

        private static byte[] FromBase64Url(string text)
        {
            var base64 = text.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
        }
    }
}
