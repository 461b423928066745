// Stands in for the Azure mobile client (Microsoft.Azure.Mobile.Client): MobileServiceClient with its
// handler pipeline, the signed-in MobileServiceUser, LoginAsync and the exception the app catches.
// The pipeline ends in the in-process backend stand-in (ZalviRen.Backend.BackendServer), not the network.
using System;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZalviRen.Backend;

namespace Microsoft.WindowsAzure.MobileServices
{
    public enum MobileServiceAuthenticationProvider
    {
        WindowsAzureActiveDirectory
    }

    public class MobileServiceUser
    {
        /// <summary>
        /// The user id is not kept: requests carry only the session token, and nothing reads the id back.
        /// </summary>
        public MobileServiceUser(string userId)
        {
        }

        /// <summary>
        /// Sent as X-ZUMO-AUTH with every request the client makes.
        /// </summary>
        public string MobileServiceAuthenticationToken { get; set; }
    }

    public class MobileServiceInvalidOperationException : InvalidOperationException
    {
        public MobileServiceInvalidOperationException(string message, HttpResponseMessage response)
            : base(message)
        {
            Response = response;
        }

        public HttpResponseMessage Response { get; }
    }

    public class MobileServiceClient
    {
        private readonly HttpClient httpClient;

        /// <summary>
        /// Each DelegatingHandler gets the next one as its inner handler; the last one hands on to the
        /// backend stand-in, which takes the place of the network (a plain handler given here is left out).
        /// </summary>
        public MobileServiceClient(string mobileAppUri, params HttpMessageHandler[] handlers)
        {
            MobileAppUri = new Uri(mobileAppUri);
            HttpMessageHandler pipeline = new BackendServer();
            for (int i = handlers.Length - 1; i >= 0; i--)
            {
                if (handlers[i] is DelegatingHandler handler)
                {
                    handler.InnerHandler = pipeline;
                    pipeline = handler;
                }
            }
            httpClient = new HttpClient(pipeline);
            SyncContext = new MobileServiceSyncContext(this);
        }

        public Uri MobileAppUri { get; }

        public MobileServiceUser CurrentUser { get; set; }

        public MobileServiceSyncContext SyncContext { get; }

        /// <summary>
        /// Exchanges the identity provider's token for a session of the mobile service, which becomes
        /// CurrentUser.
        /// </summary>
        public async Task<MobileServiceUser> LoginAsync(MobileServiceAuthenticationProvider provider, JObject token)
        {
            // WindowsAzureActiveDirectory, the only provider the app uses, is served at /.auth/login/aad.
            JToken result = await SendAsync(HttpMethod.Post, ".auth/login/aad", token).ConfigureAwait(false);
            CurrentUser = new MobileServiceUser((string)result["user"]["userId"])
            {
                MobileServiceAuthenticationToken = (string)result["authenticationToken"]
            };
            return CurrentUser;
        }

        public IMobileServiceSyncTable<T> GetSyncTable<T>()
        {
            return new MobileServiceSyncTable<T>(this);
        }

        /// <summary>
        /// Sends one request through the pipeline; a status other than success throws
        /// MobileServiceInvalidOperationException carrying the response.
        /// </summary>
        internal async Task<JToken> SendAsync(HttpMethod method, string path, JToken body)
        {
            HttpRequestMessage request = new HttpRequestMessage(method, new Uri(MobileAppUri, path));
            request.Headers.Add("ZUMO-API-VERSION", "2.0.0");
            string token = CurrentUser?.MobileServiceAuthenticationToken;
            if (token != null)
            {
                request.Headers.Add("X-ZUMO-AUTH", token);
            }
            if (body != null)
            {
                request.Content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
            }

            HttpResponseMessage response = await httpClient.SendAsync(request).ConfigureAwait(false);
            string text = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                string message = string.IsNullOrEmpty(text) ? response.ReasonPhrase : (string)ParseJson(text)["error"];
                throw new MobileServiceInvalidOperationException(message ?? response.StatusCode.ToString(), response);
            }
            return string.IsNullOrEmpty(text) ? null : ParseJson(text);
        }

        /// <summary>
        /// Date-like strings stay strings, so timestamps and user text come back exactly as sent.
        /// </summary>
        internal static JToken ParseJson(string text)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
            {
                return JToken.ReadFrom(reader);
            }
        }

        /// <summary>
        /// A timestamp as kept in rows and pull marks (updatedAt), read the same on any culture.
        /// </summary>
        internal static DateTimeOffset ParseTime(string value)
        {
            return DateTimeOffset.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
