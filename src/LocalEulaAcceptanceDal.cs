/*
 * Keeps key/value application state in the AppState2 table over a shared SQLite connection, so
 * flags such as EulaAccepted or the sent-version marker can be written, read and removed by key.
 */
using Dapper;
using System.Data.SQLite;
using System.Linq;
using Brimerel.Agent.Service.Model.SqliteModel;

namespace Agent.LocalDalAccess
{
    public interface ILocalEulaAcceptanceDal
    {
        int Upsert(AppStateItem item);
        AppStateItem GetByKey(string key);
        int DeleteRowEntry(string key);
    }

    public class LocalEulaAcceptanceDal : ILocalEulaAcceptanceDal
    {
        private readonly SQLiteConnection _sqliteConn;

        public LocalEulaAcceptanceDal()
        {
        }

        public LocalEulaAcceptanceDal(SQLiteConnection sqliteConn)
        {
            _sqliteConn = sqliteConn;
        }
        /// <summary>
        /// Create or update the given app state
        /// </summary>
        public int Upsert(AppStateItem item)
        {
            // Deleting any row for the key before inserting keeps at most one row per key, whether
            // or not the key existed before the call.
            const string sql = @"
            DELETE FROM AppState2 WHERE Key=@Key;
            INSERT INTO AppState2 (Key,Value) VALUES (@Key,@Value)";

            return _sqliteConn.Execute(sql, item);
        }

        /// <summary>
        /// Gets the value of the given key or null if not found
        /// </summary>
        public AppStateItem GetByKey(string key)
        {
            var appStateItem = _sqliteConn.Query<AppStateItem>("SELECT Key, Value FROM AppState2 WHERE Key= @Key", new { Key = key })
                .FirstOrDefault();
            // A missing key yields a new item holding the key and a null Value, so callers can
            // read Value without first checking the item for null.
            if (appStateItem == null)
            {
                return new AppStateItem()
                {
                    Key = key,
                    Value = null
                };
            }
            return appStateItem;
        }

        /// <summary>
        /// Deletes the row representing the given key
        /// </summary>
        public int DeleteRowEntry(string key)
        {
            // Returns the number of rows removed, which is 0 when the key is absent.
            return _sqliteConn.Execute("DELETE FROM AppState2 WHERE Key=@Key",  new { Key = key });
        }

       
    }
}
