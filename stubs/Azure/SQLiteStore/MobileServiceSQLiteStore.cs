// Stands in for MobileServiceSQLiteStore of the Azure mobile client's SQLite store: one SQLite file
// (Microsoft.Data.Sqlite) holding a table per synced model, the queue of pending operations
// (__operations) and the point each pull query reached (__pulls).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Microsoft.WindowsAzure.MobileServices.SQLiteStore
{
    public class MobileServiceSQLiteStore
    {
        internal const string Insert = "insert";
        internal const string Update = "update";
        internal const string Delete = "delete";

        /// <summary>
        /// The model's Id is the system column "id"; other properties keep Newtonsoft's names.
        /// </summary>
        internal static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new ItemContractResolver(),
            DateParseHandling = DateParseHandling.None
        });

        private readonly SqliteConnection connection;
        private readonly Dictionary<string, string[]> tables = new Dictionary<string, string[]>();

        public MobileServiceSQLiteStore(string fileName)
        {
            connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fileName }.ToString());
        }

        /// <summary>
        /// A table named after the model, with a column per serialized public property.
        /// </summary>
        public void DefineTable<T>()
        {
            JsonObjectContract contract = (JsonObjectContract)Serializer.ContractResolver.ResolveContract(typeof(T));
            tables[typeof(T).Name] = contract.Properties.Where(p => !p.Ignored && p.Readable && p.Writable).Select(p => p.PropertyName).ToArray();
        }

        internal void Initialize()
        {
            lock (this)
            {
                connection.Open();
                Execute("CREATE TABLE IF NOT EXISTS \"__operations\" (\"sequence\" INTEGER PRIMARY KEY AUTOINCREMENT, \"tableName\" TEXT, \"itemId\" TEXT, \"kind\" TEXT)");
                Execute("CREATE TABLE IF NOT EXISTS \"__pulls\" (\"tableName\" TEXT, \"queryId\" TEXT, \"updatedAt\" TEXT, PRIMARY KEY (\"tableName\", \"queryId\"))");
                foreach (KeyValuePair<string, string[]> table in tables)
                {
                    string columns = string.Join(", ", table.Value.Select(c => c == "id" ? "\"id\" TEXT PRIMARY KEY" : "\"" + c + "\""));
                    Execute("CREATE TABLE IF NOT EXISTS \"" + table.Key + "\" (" + columns + ")");
                }
            }
        }

        internal void Upsert(string table, JObject item)
        {
            lock (this)
            {
                string[] columns = tables[table];
                Execute("INSERT OR REPLACE INTO \"" + table + "\" (" + string.Join(", ", columns.Select(c => "\"" + c + "\"")) + ") VALUES (" + string.Join(", ", columns.Select((c, i) => "$p" + i)) + ")",
                    columns.Select(c => (item[c] as JValue)?.Value).ToArray());
            }
        }

        internal void DeleteRow(string table, string id)
        {
            lock (this)
            {
                Execute("DELETE FROM \"" + table + "\" WHERE \"id\" = $p0", id);
            }
        }

        internal JObject GetRow(string table, string id)
        {
            return Read("SELECT * FROM \"" + table + "\" WHERE \"id\" = $p0", id).FirstOrDefault();
        }

        internal List<JObject> GetRows(string table)
        {
            return Read("SELECT * FROM \"" + table + "\"");
        }

        /// <summary>
        /// Queues a change for the next push, merged with the one already queued for the same row:
        /// an insert stays an insert when updated and is dropped when deleted before a push; a queued
        /// update becomes a delete.
        /// </summary>
        internal void AddOperation(string table, string id, string kind)
        {
            lock (this)
            {
                Operation queued = GetOperations().FirstOrDefault(o => o.TableName == table && o.ItemId == id);
                if (queued == null)
                {
                    Execute("INSERT INTO \"__operations\" (\"tableName\", \"itemId\", \"kind\") VALUES ($p0, $p1, $p2)", table, id, kind);
                }
                else if (kind == Delete && queued.Kind == Insert)
                {
                    RemoveOperation(queued.Sequence);
                }
                else if (kind == Delete)
                {
                    Execute("UPDATE \"__operations\" SET \"kind\" = $p0 WHERE \"sequence\" = $p1", Delete, queued.Sequence);
                }
            }
        }

        internal List<Operation> GetOperations()
        {
            return Read("SELECT * FROM \"__operations\" ORDER BY \"sequence\"").Select(o => new Operation
            {
                Sequence = (long)o["sequence"],
                TableName = (string)o["tableName"],
                ItemId = (string)o["itemId"],
                Kind = (string)o["kind"]
            }).ToList();
        }

        internal void RemoveOperation(long sequence)
        {
            lock (this)
            {
                Execute("DELETE FROM \"__operations\" WHERE \"sequence\" = $p0", sequence);
            }
        }

        internal string GetPullMark(string table, string queryId)
        {
            return (string)Read("SELECT \"updatedAt\" FROM \"__pulls\" WHERE \"tableName\" = $p0 AND \"queryId\" = $p1", table, queryId).FirstOrDefault()?["updatedAt"];
        }

        internal void SetPullMark(string table, string queryId, string updatedAt)
        {
            lock (this)
            {
                Execute("INSERT OR REPLACE INTO \"__pulls\" (\"tableName\", \"queryId\", \"updatedAt\") VALUES ($p0, $p1, $p2)", table, queryId, updatedAt);
            }
        }

        /// <summary>
        /// Empties the table, drops its queued operations and forgets its pull marks, so the next
        /// pull is a full one.
        /// </summary>
        internal void Purge(string table)
        {
            lock (this)
            {
                Execute("DELETE FROM \"" + table + "\"");
                Execute("DELETE FROM \"__operations\" WHERE \"tableName\" = $p0", table);
                Execute("DELETE FROM \"__pulls\" WHERE \"tableName\" = $p0", table);
            }
        }

        private void Execute(string sql, params object[] values)
        {
            using (SqliteCommand command = CreateCommand(sql, values))
            {
                command.ExecuteNonQuery();
            }
        }

        private List<JObject> Read(string sql, params object[] values)
        {
            lock (this)
            {
                List<JObject> rows = new List<JObject>();
                using (SqliteCommand command = CreateCommand(sql, values))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        JObject row = new JObject();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            row[reader.GetName(i)] = reader.IsDBNull(i) ? JValue.CreateNull() : new JValue(reader.GetValue(i));
                        }
                        rows.Add(row);
                    }
                }
                return rows;
            }
        }

        private SqliteCommand CreateCommand(string sql, object[] values)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("$p" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }

        internal class Operation
        {
            public long Sequence;
            public string TableName;
            public string ItemId;
            public string Kind;
        }

        private class ItemContractResolver : DefaultContractResolver
        {
            protected override string ResolvePropertyName(string propertyName)
            {
                return propertyName == "Id" ? "id" : propertyName;
            }
        }
    }
}
