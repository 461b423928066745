// Stands in for the offline sync context of the Azure mobile client: it binds the local SQLite store
// and pushes the queue of pending operations to the backend, oldest first.
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;

namespace Microsoft.WindowsAzure.MobileServices.Sync
{
    public enum MobileServicePushStatus
    {
        /// <summary>
        /// Every operation was tried; some of them failed and stay queued.
        /// </summary>
        Complete,
        /// <summary>
        /// The backend answered 401; the push stopped and the rest stays queued.
        /// </summary>
        CancelledByAuthenticationError
    }

    public class MobileServicePushCompletionResult
    {
        public MobileServicePushStatus Status { get; internal set; }
    }

    public class MobileServicePushFailedException : Exception
    {
        public MobileServicePushFailedException(MobileServicePushCompletionResult pushResult, Exception innerException)
            : base("Push operation has failed. See the PushResult for details.", innerException)
        {
            PushResult = pushResult;
        }

        public MobileServicePushCompletionResult PushResult { get; }
    }

    public class MobileServiceSyncContext
    {
        private readonly MobileServiceClient client;
        // One push at a time, so no operation is sent twice.
        private readonly SemaphoreSlim pushLock = new SemaphoreSlim(1, 1);

        internal MobileServiceSyncContext(MobileServiceClient client)
        {
            this.client = client;
        }

        internal MobileServiceSQLiteStore Store { get; private set; }

        /// <summary>
        /// Opens the store and creates its tables; done before the returned task, so callers may use
        /// the tables at once.
        /// </summary>
        public Task InitializeAsync(MobileServiceSQLiteStore store)
        {
            store.Initialize();
            Store = store;
            return Task.FromResult(0);
        }

        /// <summary>
        /// Sends each pending operation (insert as POST, update as PATCH, delete as DELETE) and drops it
        /// from the queue once the backend took it. A 401 stops the push at once.
        /// </summary>
        public async Task PushAsync()
        {
            await pushLock.WaitAsync().ConfigureAwait(false);
            try
            {
                Exception failure = null;
                foreach (MobileServiceSQLiteStore.Operation operation in Store.GetOperations())
                {
                    string path = "tables/" + operation.TableName;
                    try
                    {
                        if (operation.Kind == MobileServiceSQLiteStore.Insert)
                        {
                            await client.SendAsync(HttpMethod.Post, path, Store.GetRow(operation.TableName, operation.ItemId)).ConfigureAwait(false);
                        }
                        else if (operation.Kind == MobileServiceSQLiteStore.Update)
                        {
                            await client.SendAsync(new HttpMethod("PATCH"), path + "/" + Uri.EscapeDataString(operation.ItemId), Store.GetRow(operation.TableName, operation.ItemId)).ConfigureAwait(false);
                        }
                        else
                        {
                            await client.SendAsync(HttpMethod.Delete, path + "/" + Uri.EscapeDataString(operation.ItemId), null).ConfigureAwait(false);
                        }
                        Store.RemoveOperation(operation.Sequence);
                    }
                    catch (MobileServiceInvalidOperationException e) when (e.Response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        throw new MobileServicePushFailedException(new MobileServicePushCompletionResult { Status = MobileServicePushStatus.CancelledByAuthenticationError }, e);
                    }
                    catch (MobileServiceInvalidOperationException e)
                    {
                        failure = e;
                    }
                }
                if (failure != null)
                {
                    throw new MobileServicePushFailedException(new MobileServicePushCompletionResult { Status = MobileServicePushStatus.Complete }, failure);
                }
            }
            finally
            {
                pushLock.Release();
            }
        }
    }
}
