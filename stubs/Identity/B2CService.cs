// Stand-in for the B2C sign-in service behind MSAL: it knows the accounts of the backend data file
// (ZALVIREN_BACKEND_DATA, else backend-data.json beside the program) and issues their tokens: a JWT
// signed HS256 with the file's tokenSigningKey, which the backend stand-in verifies.
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZalviRen.Backend;

namespace Microsoft.Identity.Client
{
    static class B2CService
    {
        static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(1);

        /// <summary>
        /// Tokens for the named account, or null when the data file has no such account. The token
        /// carries only what the backend reads: the account (oid) and when it expires (exp).
        /// </summary>
        public static AuthenticationResult IssueTokens(string accountName)
        {
            JObject data = JObject.Parse(File.ReadAllText(BackendData.DataPath));
            JObject account = BackendData.FindAccount(data, accountName);
            if (account == null)
            {
                return null;
            }

            DateTimeOffset expiresOn = DateTimeOffset.UtcNow.Add(TokenLifetime);
            JObject claims = new JObject
            {
                ["oid"] = accountName,
                ["exp"] = expiresOn.ToUnixTimeSeconds()
            };
            string token = Sign(claims, (string)data["tokenSigningKey"]);

            return new AuthenticationResult
            {
                AccessToken = token,
                UniqueId = accountName,
                ExpiresOn = expiresOn,
                Account = new Account { Username = accountName }
            };
        }

        static string Sign(JObject claims, string key)
        {
            string header = BackendData.Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
            string payload = BackendData.Base64Url(Encoding.UTF8.GetBytes(claims.ToString(Formatting.None)));
            return header + "." + payload + "." + BackendData.Base64Url(BackendData.Sign(header + "." + payload, key));
        }
    }
}
