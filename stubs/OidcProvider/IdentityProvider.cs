// Stand-in for the OpenID Connect sign-in service that the JalneTro client and web service trust: the discovery
// document, its signing key set and the token endpoint's client-credentials grant for one configured client, on an
// HttpListener. Tokens are JWTs signed with the provider's own RSA key (RS256); a wrong client id or secret gets
// invalid_client.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Stubs;

namespace OidcProvider
{
    /// <summary>
    /// The provider at an authority such as http://127.0.0.1:5001: GET /.well-known/openid-configuration,
    /// GET /.well-known/jwks, POST /connect/token (grant_type=client_credentials, client_id and client_secret in the form).
    /// </summary>
    public class IdentityProvider : IDisposable
    {
        public const int TokenLifetimeSeconds = 3600;

        private readonly HttpServer server;
        private readonly RSACryptoServiceProvider key = new RSACryptoServiceProvider(2048);
        private readonly string authority;
        private readonly string clientId;

        public IdentityProvider(string authority, string clientId, string clientSecret)
        {
            this.authority = authority.TrimEnd('/');
            this.clientId = clientId;
            ClientSecret = clientSecret;
            server = new HttpServer(this.authority + "/", OnRequest);
        }

        /// <summary>The client's secret; an administrator may change it.</summary>
        public string ClientSecret { get; set; }

        public void Dispose() => server.Dispose();

        private void OnRequest(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath.Substring(new Uri(authority + "/").AbsolutePath.Length - 1).TrimEnd('/');
            object reply;
            var status = 200;
            if (request.HttpMethod == "GET" && path == "/.well-known/openid-configuration")
            {
                reply = new Dictionary<string, object>
                {
                    { "issuer", authority },
                    { "jwks_uri", authority + "/.well-known/jwks" },
                    { "token_endpoint", authority + "/connect/token" },
                    { "grant_types_supported", new[] { "client_credentials" } },
                    { "token_endpoint_auth_methods_supported", new[] { "client_secret_post" } },
                    { "id_token_signing_alg_values_supported", new[] { "RS256" } }
                };
            }
            else if (request.HttpMethod == "GET" && path == "/.well-known/jwks")
            {
                var parameters = key.ExportParameters(false);
                reply = new { keys = new[] { new { kty = "RSA", use = "sig", alg = "RS256", kid = "1", n = Base64Url(parameters.Modulus), e = Base64Url(parameters.Exponent) } } };
            }
            else if (request.HttpMethod == "POST" && path == "/connect/token")
            {
                string form;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    form = reader.ReadToEnd();
                }

                // Parsed by hand: Mono's System.Web would put its own configuration in place of the process's.
                reply = Token(form.Split('&').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                    .ToDictionary(p => Uri.UnescapeDataString(p[0].Replace('+', ' ')), p => Uri.UnescapeDataString(p[1].Replace('+', ' '))), out status);
            }
            else
            {
                reply = new { error = "not_found" };
                status = 404;
            }

            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.Close(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply)), false);
        }

        /// <summary>
        /// A token for the configured client when the form carries its id and secret; invalid_client otherwise.
        /// </summary>
        private object Token(Dictionary<string, string> form, out int status)
        {
            form.TryGetValue("client_id", out var id);
            form.TryGetValue("client_secret", out var secret);
            if (!form.TryGetValue("grant_type", out var grantType) || grantType != "client_credentials")
            {
                status = 400;
                return new { error = "unsupported_grant_type" };
            }

            if (id != clientId || secret != ClientSecret)
            {
                status = 400;
                return new { error = "invalid_client" };
            }

            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var header = Base64Url(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { alg = "RS256", typ = "JWT", kid = "1" })));
            var payload = Base64Url(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new
            {
                iss = authority, sub = clientId, client_id = clientId, iat = now, nbf = now, exp = now + TokenLifetimeSeconds
            })));
            var signature = Base64Url(key.SignData(Encoding.ASCII.GetBytes(header + "." + payload), CryptoConfig.MapNameToOID("SHA256")));
            status = 200;
            return new { access_token = header + "." + payload + "." + signature, token_type = "Bearer", expires_in = TokenLifetimeSeconds };
        }

        private static string Base64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
