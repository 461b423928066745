/*
 * Adds the signed-in user's bearer token to outgoing Azure requests and tunes the DNS refresh
 * timeout through the platform IServicePointManager. A name-resolution failure lowers the timeout
 * to ON_ERROR_DNS_TIMEOUT, and any other outcome puts it back to DEFAULT_DNS_TIMEOUT.
 * AzureOperationRunner wraps an async operation. If the operation fails with an authentication
 * error, the runner re-authenticates through DataManager.DefaultManager and clears the local
 * database when the user id changed. It then runs the operation once more with isNewAuthToken set
 * to true. If re-authentication fails, it logs out and shows the login landing page.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using ZalviRen.VLP.Models;
using Xamarin.Forms;

namespace ZalviRen.VLP.Azure {
    internal class AzureHttpHandler : DelegatingHandler {
        private const int DEFAULT_DNS_TIMEOUT = 120000;
        private const int ON_ERROR_DNS_TIMEOUT = 1;


        private DataManager dataManager;
        private IServicePointManager servicePointManager;

        public AzureHttpHandler(DataManager dataManager) {
            this.dataManager = dataManager;
            servicePointManager = DependencyService.Get<IServicePointManager>();
        }

        /// <summary>
        /// Public overload that forwards to the override with CancellationToken.None, so direct
        /// callers also get the token header and DNS handling.
        /// </summary>
        public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request) {
            return SendAsync(request, CancellationToken.None);
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) {
            User user = dataManager.User;
            if (user != null) {
                // The header is added only while a user is signed in; with a null user the request
                // goes out without Authorization.
                request.Headers.Add("Authorization", "bearer " + user.Token);
            }

            try {
                var response = await base.SendAsync(request, cancellationToken);
                // A success resets any lowered timeout left by an earlier lookup failure.
                restoreDnsTimeout();
                return response;
            } catch (System.Net.WebException e) {
                // Only NameResolutionFailure lowers the timeout; every other WebException restores
                // the default, and in both cases the exception is rethrown to the caller.
                if (e.Status == WebExceptionStatus.NameResolutionFailure) {
                    DisableDnsCache();
                } else {
                    restoreDnsTimeout();
                }
                throw e;
            }
        }

        /// <summary>
        /// Reads and writes the platform value directly, with no check against either constant.
        /// </summary>
        public int DnsRefreshTimeout {
            get {
                return servicePointManager.DnsRefreshTimeout;
            }

            set {
                servicePointManager.DnsRefreshTimeout = value;
            }
        }

        public void DisableDnsCache() {
            servicePointManager.DnsRefreshTimeout = ON_ERROR_DNS_TIMEOUT;
        }

        private void restoreDnsTimeout() {
            // Writes only when the value differs, so repeated successes under the default do not
            // set it again.
            if (servicePointManager.DnsRefreshTimeout != DEFAULT_DNS_TIMEOUT) {
                servicePointManager.DnsRefreshTimeout = DEFAULT_DNS_TIMEOUT;
            }
        }
    }

    /// <summary>
    /// Runs an operation, and on an authorization failure re-authenticates and retries it once.
    /// </summary>
    public class AzureOperationRunner {
        /// <summary>
        /// isNewAuthToken is false on the first call and true on the retry after a successful
        /// re-authentication.
        /// </summary>
        public delegate Task AzureOperation(bool isNewAuthToken);

        public AzureOperation operation;

        public AzureOperationRunner(AzureOperation operation) {
            this.operation = operation;
        }

        /// <summary>
        /// The operation runs at most twice. Exceptions from the retry, and any exception type not
        /// caught below, reach the caller unchanged.
        /// </summary>
        public async Task ExecuteAsync() {
            bool reAuth = false;
            try {
                await operation(false);
            } catch (Microsoft.WindowsAzure.MobileServices.MobileServiceInvalidOperationException e) {
                HttpResponseMessage response = e.Response;
                if (response != null && response.StatusCode == HttpStatusCode.Unauthorized) {
                    reAuth = true;
                } else {
                    throw e;
                }
            } catch (Microsoft.WindowsAzure.MobileServices.Sync.MobileServicePushFailedException e) {
                // A null PushResult compares unequal here, so the exception is rethrown rather
                // than treated as an auth failure.
                if (e.PushResult?.Status == Microsoft.WindowsAzure.MobileServices.Sync.MobileServicePushStatus.CancelledByAuthenticationError) {
                    reAuth = true;
                } else {
                    throw e;
                }
            }

            if (reAuth) {
                // user ran out of time, retry with same credentials
                DataManager dataManager = DataManager.DefaultManager;

                // The id is captured before re-authenticating so a switch of account can be
                // detected afterwards.
                string beforeReAuthUserId = dataManager.User?.Id;
                var authResult = await dataManager.AuthenticateLoginAsync(false);
                if (authResult.Success) {
                    string afterReAuthUserId = dataManager.User?.Id;
                    // The database is cleared only when a user existed before and the id changed,
                    // for example from "u1" to "u2". A null id before re-authentication clears
                    // nothing.
                    if (beforeReAuthUserId != null && beforeReAuthUserId != afterReAuthUserId) {
                        // different user than the one who performed the action, clear the database
                        dataManager.ClearUserDatabase();
                    }
                    await operation(true); // true - auth token contents changed (this user may have more rights than the previous one)
                } else {
                    // When re-authentication fails the operation is not retried and ExecuteAsync
                    // completes without an exception. The login page is rebuilt only if it is not
                    // already the main page.
                    await dataManager.LogOut();
                    if (!(Xamarin.Forms.Application.Current.MainPage is Views.LoginLanding)) {
                        Application.Current.MainPage = NavigationFactory.CreateLoginLanding();
                    }
                }
            }
        }
    }
}
