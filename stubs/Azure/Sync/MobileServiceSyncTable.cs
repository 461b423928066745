// Stands in for the offline sync table and its queries of the Azure mobile client: changes go to the
// local SQLite store and the queue of pending operations; pulls bring the backend's rows in; queries
// are evaluated in memory over the rows read from the store.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices.Sync
{
    public interface IMobileServiceTableQuery<T>
    {
        IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);

        IMobileServiceTableQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector);

        IMobileServiceTableQuery<TResult> Select<TResult>(Expression<Func<T, TResult>> selector);

        IMobileServiceTableQuery<T> Take(int count);

        Task<List<T>> ToListAsync();
    }

    public interface IMobileServiceSyncTable<T>
    {
        Task InsertAsync(T instance);

        Task UpdateAsync(T instance);

        Task DeleteAsync(T instance);

        Task PullAsync(string queryId, IMobileServiceTableQuery<T> query);

        Task PurgeAsync(string queryId, IMobileServiceTableQuery<T> query, bool force, CancellationToken cancellationToken);

        IMobileServiceTableQuery<T> CreateQuery();

        IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);

        IMobileServiceTableQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector);

        Task<List<T>> ToListAsync();
    }

    /// <summary>
    /// Queries here run as compiled delegates over rows already read into memory. In the Azure
    /// client, a sync table query is translated and run against the SQLite store, and an expression
    /// it cannot translate throws there but works here.
    /// </summary>
    internal class MobileServiceTableQuery<T> : IMobileServiceTableQuery<T>
    {
        private readonly Func<IEnumerable<T>> rows;

        public MobileServiceTableQuery(Func<IEnumerable<T>> rows)
        {
            this.rows = rows;
        }

        public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate)
        {
            Func<T, bool> test = predicate.Compile();
            return new MobileServiceTableQuery<T>(() => rows().Where(test));
        }

        public IMobileServiceTableQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector)
        {
            Func<T, TKey> key = keySelector.Compile();
            return new MobileServiceTableQuery<T>(() => rows().OrderBy(key));
        }

        public IMobileServiceTableQuery<TResult> Select<TResult>(Expression<Func<T, TResult>> selector)
        {
            Func<T, TResult> select = selector.Compile();
            return new MobileServiceTableQuery<TResult>(() => rows().Select(select));
        }

        public IMobileServiceTableQuery<T> Take(int count)
        {
            return new MobileServiceTableQuery<T>(() => rows().Take(count));
        }

        public Task<List<T>> ToListAsync()
        {
            return Task.FromResult(rows().ToList());
        }
    }

    internal class MobileServiceSyncTable<T> : IMobileServiceSyncTable<T>
    {
        private readonly MobileServiceClient client;
        private readonly string name = typeof(T).Name;

        public MobileServiceSyncTable(MobileServiceClient client)
        {
            this.client = client;
        }

        private MobileServiceSQLiteStore Store => client.SyncContext.Store;

        /// <summary>
        /// An item without an id gets a new one, set on the item itself.
        /// </summary>
        public Task InsertAsync(T instance)
        {
            JObject item = JObject.FromObject(instance, MobileServiceSQLiteStore.Serializer);
            string id = (string)item["id"];
            if (id == null)
            {
                id = Guid.NewGuid().ToString();
                typeof(T).GetProperty("Id").SetValue(instance, id);
                item["id"] = id;
            }
            return Change(item, MobileServiceSQLiteStore.Insert);
        }

        public Task UpdateAsync(T instance)
        {
            return Change(JObject.FromObject(instance, MobileServiceSQLiteStore.Serializer), MobileServiceSQLiteStore.Update);
        }

        public Task DeleteAsync(T instance)
        {
            return Change(JObject.FromObject(instance, MobileServiceSQLiteStore.Serializer), MobileServiceSQLiteStore.Delete);
        }

        private Task Change(JObject item, string kind)
        {
            string id = (string)item["id"];
            lock (Store)
            {
                if (kind == MobileServiceSQLiteStore.Delete)
                {
                    Store.DeleteRow(name, id);
                }
                else
                {
                    Store.Upsert(name, item);
                }
                Store.AddOperation(name, id, kind);
            }
            return Task.FromResult(0);
        }

        /// <summary>
        /// Asks the backend for the table's rows, deleted ones included; with a query id only those
        /// changed since that query's last pull, whose latest updatedAt is kept for the next one. A null
        /// query id pulls everything. Rows with a change still queued here keep the local version.
        /// </summary>
        public async Task PullAsync(string queryId, IMobileServiceTableQuery<T> query)
        {
            // The query argument is ignored and the whole table is requested. The Azure client
            // sends the query's filter to the backend, and it first pushes the table's pending
            // operations before pulling. This stub pushes nothing and instead keeps the local
            // version of each queued row.
            string since = queryId == null ? null : Store.GetPullMark(name, queryId);
            string path = "tables/" + name + "?__includeDeleted=true";
            if (since != null)
            {
                path += "&$filter=" + Uri.EscapeDataString("(updatedAt ge datetimeoffset'" + since + "')");
            }
            JToken rows = await client.SendAsync(HttpMethod.Get, path, null).ConfigureAwait(false);

            lock (Store)
            {
                HashSet<string> queued = new HashSet<string>(Store.GetOperations().Where(o => o.TableName == name).Select(o => o.ItemId));
                foreach (JObject row in rows)
                {
                    string updatedAt = (string)row["updatedAt"];
                    if (since == null || MobileServiceClient.ParseTime(updatedAt) > MobileServiceClient.ParseTime(since))
                    {
                        since = updatedAt;
                    }
                    string id = (string)row["id"];
                    if (queued.Contains(id))
                    {
                        continue;
                    }
                    if ((bool)row["deleted"])
                    {
                        Store.DeleteRow(name, id);
                    }
                    else
                    {
                        Store.Upsert(name, row);
                    }
                }
                if (queryId != null && since != null)
                {
                    Store.SetPullMark(name, queryId, since);
                }
            }
        }

        /// <summary>
        /// Clears the local table, its queued operations and pull marks (the app always forces).
        /// </summary>
        public Task PurgeAsync(string queryId, IMobileServiceTableQuery<T> query, bool force, CancellationToken cancellationToken)
        {
            // Query, force and token are ignored, and the whole table is cleared. In the Azure
            // client, a purge without force throws while operations are pending, and a query
            // limits the purge to its matching rows.
            Store.Purge(name);
            return Task.FromResult(0);
        }

        public IMobileServiceTableQuery<T> CreateQuery()
        {
            return new MobileServiceTableQuery<T>(() => Store.GetRows(name).Select(r => r.ToObject<T>(MobileServiceSQLiteStore.Serializer)).ToList());
        }

        public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate)
        {
            return CreateQuery().Where(predicate);
        }

        public IMobileServiceTableQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector)
        {
            return CreateQuery().OrderBy(keySelector);
        }

        public Task<List<T>> ToListAsync()
        {
            return CreateQuery().ToListAsync();
        }
    }
}
