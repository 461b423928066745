// Stand-in for the B2C sign-in service behind MSAL: it knows the accounts of the backend data file
// (ZALVIREN_BACKEND_DATA, else backend-data.json beside the program) and issues their tokens: a JWT
// signed HS256 with the file's tokenSigningKey, which the backend stand-in verifies.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.Identity.Client
{
    static class B2CService
    {
        static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(1);

        static JObject ReadData()
        {
            string path = Environment.GetEnvironmentVariable("ZALVIREN_BACKEND_DATA");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(AppContext.BaseDirectory, "backend-data.json");
            }
            return JObject.Parse(File.ReadAllText(path));
        }

        /// <summary>
        /// Tokens for the named account under the given policy, or null when the data file has no
        /// such account.
        /// </summary>
        public static AuthenticationResult IssueTokens(string accountName, string policy)
        {
            JObject data = ReadData();
            JObject account = data["accounts"]?.Children<JObject>().FirstOrDefault(a => (string)a["name"] == accountName);
            if (account == null)
            {
                return null;
            }

            DateTimeOffset expiresOn = DateTimeOffset.UtcNow.Add(TokenLifetime);
            JObject claims = new JObject
            {
                ["oid"] = accountName,
                ["name"] = account["displayName"],
                ["given_name"] = account["givenName"],
                ["family_name"] = account["surname"],
                ["emails"] = new JArray(account["email"]),
                ["tfp"] = policy,
                ["exp"] = expiresOn.ToUnixTimeSeconds()
            };
            string token = Sign(claims, (string)data["tokenSigningKey"]);

            return new AuthenticationResult
            {
                AccessToken = token,
                IdToken = token,
                UniqueId = accountName,
                ExpiresOn = expiresOn,
                Account = new Account { Username = accountName }
            };
        }

        static string Sign(JObject claims, string key)
        {
            string header = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
            string payload = Base64Url(Encoding.UTF8.GetBytes(claims.ToString(Formatting.None)));
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
            {
                byte[] signature = hmac.ComputeHash(Encoding.ASCII.GetBytes(header + "." + payload));
                return header + "." + payload + "." + Base64Url(signature);
            }
        }

        static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
