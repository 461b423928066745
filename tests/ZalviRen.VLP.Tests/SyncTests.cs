using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalviRen.VLP.Models;

namespace ZalviRen.VLP.Tests
{
    [CollectionDefinition(nameof(SyncTests), DisableParallelization = true)]
    public class SyncTestsCollection
    {
    }

    /// <summary>
    /// The sync rules the app's data rests on, in-process against the mobile client and the backend
    /// stand-in, with HOME set to a fresh folder (so this collection runs alone).
    /// </summary>
    [Collection(nameof(SyncTests))]
    public class SyncTests : IDisposable
    {
        private readonly string previousHome = Environment.GetEnvironmentVariable("HOME");
        private readonly string home = Path.Combine(Path.GetTempPath(), "zalviren-sync-" + Guid.NewGuid().ToString("N"));

        public SyncTests()
        {
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HOME", previousHome);
            Directory.Delete(home, true);
        }

        [Fact]
        public async Task PullWithQueryIdBringsChangesAndDeletionsSinceTheLastPull()
        {
            var (phone, phoneNames) = await Device("alice");
            var (tablet, tabletNames) = await Device("alice");
            var (_, bobNames) = await Device("bob");
            var kept = new BLEDeviceName("VLP-1", "Office");
            var removed = new BLEDeviceName("VLP-2", "Hall");
            await phoneNames.InsertAsync(kept);
            await phoneNames.InsertAsync(removed);
            await phone.SyncContext.PushAsync();
            await tabletNames.PullAsync("names", tabletNames.CreateQuery());

            kept.CustomName = "Kitchen";
            await phoneNames.UpdateAsync(kept);
            await phoneNames.DeleteAsync(removed);
            await phone.SyncContext.PushAsync();
            await tabletNames.PullAsync("names", tabletNames.CreateQuery());
            await bobNames.PullAsync(null, bobNames.CreateQuery());

            Assert.Equal(new[] { "VLP-1 Kitchen" }, (await tabletNames.ToListAsync()).Select(n => n.OriginalName + " " + n.CustomName));
            Assert.Empty(await bobNames.ToListAsync());
        }

        [Fact]
        public async Task InsertThenDeleteBeforeAPushSendsNothing()
        {
            var (phone, names) = await Device("alice");
            var updated = new BLEDeviceName("VLP-1", "Office");
            var dropped = new BLEDeviceName("VLP-2", "Hall");
            await names.InsertAsync(updated);
            updated.CustomName = "Kitchen";
            await names.UpdateAsync(updated);
            await names.InsertAsync(dropped);
            await names.DeleteAsync(dropped);
            await phone.SyncContext.PushAsync();

            string backend = File.ReadAllText(Path.Combine(home, ".zalviren", "backend-state.json"));
            Assert.Contains("Kitchen", backend);
            Assert.DoesNotContain("Office", backend);
            Assert.DoesNotContain("VLP-2", backend);
        }

        [Fact]
        public async Task BackendRefusesTokensItDidNotIssue()
        {
            var client = new MobileServiceClient("https://api.example/");
            var login = await Assert.ThrowsAsync<MobileServiceInvalidOperationException>(() =>
                client.LoginAsync(MobileServiceAuthenticationProvider.WindowsAzureActiveDirectory, new JObject { ["access_token"] = Token("alice", "not the key") }));
            Assert.Equal(HttpStatusCode.Unauthorized, login.Response.StatusCode);

            var (phone, names) = await Device("alice");
            phone.CurrentUser.MobileServiceAuthenticationToken = "expired session";
            await names.InsertAsync(new BLEDeviceName("VLP-1", "Office"));
            var push = await Assert.ThrowsAsync<MobileServicePushFailedException>(() => phone.SyncContext.PushAsync());
            Assert.Equal(MobileServicePushStatus.CancelledByAuthenticationError, push.PushResult.Status);
        }

        /// <summary>
        /// A signed-in client with its own local store, like one phone of the user.
        /// </summary>
        private async Task<(MobileServiceClient, IMobileServiceSyncTable<BLEDeviceName>)> Device(string account)
        {
            string key = (string)JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "backend-data.json")))["tokenSigningKey"];
            var client = new MobileServiceClient("https://api.example/");
            await client.LoginAsync(MobileServiceAuthenticationProvider.WindowsAzureActiveDirectory, new JObject { ["access_token"] = Token(account, key) });
            var store = new MobileServiceSQLiteStore(Path.Combine(home, Guid.NewGuid().ToString("N") + ".db"));
            store.DefineTable<BLEDeviceName>();
            await client.SyncContext.InitializeAsync(store);
            return (client, client.GetSyncTable<BLEDeviceName>());
        }

        /// <summary>
        /// An id token as the sign-in service issues it: a JWT signed HS256.
        /// </summary>
        private static string Token(string account, string key)
        {
            string header = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
            string payload = Base64Url(Encoding.UTF8.GetBytes(new JObject { ["oid"] = account, ["exp"] = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds() }.ToString()));
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
            {
                return header + "." + payload + "." + Base64Url(hmac.ComputeHash(Encoding.ASCII.GetBytes(header + "." + payload)));
            }
        }

        private static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
