// Part of the sign-in (B2C) and backend stand-ins, compiled into both (stubs/Identity links it): where
// the backend data file is, its accounts by name, and the HS256 signature of the tokens the sign-in
// service issues and the backend verifies.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace ZalviRen.Backend
{
    internal static class BackendData
    {
        /// <summary>
        /// ZALVIREN_BACKEND_DATA, or backend-data.json beside the program when that is unset or empty.
        /// </summary>
        public static string DataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("ZALVIREN_BACKEND_DATA");
                return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "backend-data.json") : path;
            }
        }

        /// <summary>
        /// The account of the data file with that name, or null.
        /// </summary>
        public static JObject FindAccount(JObject data, string name)
        {
            return data["accounts"]?.Children<JObject>().FirstOrDefault(a => (string)a["name"] == name);
        }

        /// <summary>
        /// HMAC-SHA256 of a token's "header.payload" (ASCII) with the data file's tokenSigningKey (UTF-8).
        /// </summary>
        public static byte[] Sign(string headerAndPayload, string key)
        {
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
            {
                return hmac.ComputeHash(Encoding.ASCII.GetBytes(headerAndPayload));
            }
        }

        public static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
