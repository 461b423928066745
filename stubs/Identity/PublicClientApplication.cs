// Stand-in for MSAL's IPublicClientApplication and its token requests. Accounts signed in here
// are cached in $HOME/.zalviren/msal-cache.json, so a silent request works after a restart; the
// cached account then gets fresh tokens, as a refresh token would give.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Microsoft.Identity.Client
{
    /// <summary>
    /// Imitates MSAL's public client with scopes ignored and the account cache kept as a list of
    /// usernames. A silent request issues fresh tokens from the data file on every call, where MSAL
    /// would first return an unexpired cached token.
    /// </summary>
    public interface IAccount
    {
        string Username { get; }
    }

    public interface IPublicClientApplication
    {
        Task<IEnumerable<IAccount>> GetAccountsAsync();
        Task RemoveAsync(IAccount account);
        AcquireTokenSilentParameterBuilder AcquireTokenSilent(IEnumerable<string> scopes, IAccount account);
        AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes);
    }

    class Account : IAccount
    {
        public string Username { get; set; }
    }

    class PublicClientApplication : IPublicClientApplication
    {
        static readonly object cacheLock = new object();
        static string CachePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".zalviren", "msal-cache.json");

        readonly string authority;

        public PublicClientApplication(string authority)
        {
            this.authority = authority;
        }

        public Task<IEnumerable<IAccount>> GetAccountsAsync()
        {
            return Task.FromResult<IEnumerable<IAccount>>(ReadCache().Select(name => new Account { Username = name }).ToList());
        }

        public Task RemoveAsync(IAccount account)
        {
            List<string> names = ReadCache();
            names.Remove(account.Username);
            WriteCache(names);
            return Task.CompletedTask;
        }

        public AcquireTokenSilentParameterBuilder AcquireTokenSilent(IEnumerable<string> scopes, IAccount account)
        {
            return new AcquireTokenSilentParameterBuilder(async () =>
            {
                if (account == null)
                {
                    throw new MsalUiRequiredException("user_null", "No account was passed to AcquireTokenSilent.");
                }
                AuthenticationResult result = B2CService.IssueTokens(account.Username);
                if (result == null)
                {
                    throw new MsalUiRequiredException("invalid_grant", "The account " + account.Username + " no longer exists.");
                }
                return result;
            });
        }

        public AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes)
        {
            return new AcquireTokenInteractiveParameterBuilder(authority, async policyAuthority =>
            {
                // Sign-in runs on an in-app page rather than a web page, and the username is added
                // to the cache only if it is not listed yet.
                AuthenticationResult result = await SignInPage.ShowAsync(PolicyOf(policyAuthority));
                List<string> names = ReadCache();
                if (!names.Contains(result.Account.Username))
                {
                    names.Add(result.Account.Username);
                    WriteCache(names);
                }
                return result;
            });
        }

        /// <summary>
        /// The B2C policy is the authority's last path segment.
        /// </summary>
        static string PolicyOf(string authorityUri)
        {
            return authorityUri?.TrimEnd('/').Split('/').Last();
        }

        static List<string> ReadCache()
        {
            lock (cacheLock)
            {
                return File.Exists(CachePath) ? JsonConvert.DeserializeObject<List<string>>(File.ReadAllText(CachePath)) : new List<string>();
            }
        }

        static void WriteCache(List<string> names)
        {
            lock (cacheLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(CachePath));
                File.WriteAllText(CachePath, JsonConvert.SerializeObject(names));
            }
        }
    }
}
