/*
 * Stores the installation settings object as JSON in the InstSettings row whose Category is "app".
 * Load reads that row and deserializes it; Save serializes the object and rewrites the same row,
 * stamping the schema version.
 */
using System.Data.SQLite;
using System.Linq;
using Agent.LocalDalAccess.Logger;
using Dapper;
using Brimerel.Agent.Service.Model.General;
using Brimerel.Agent.Service.Model.Util;

namespace Agent.LocalDalAccess
{
    public interface ILocalEulaSettingsDal
    {
        ICAgentInstSettings Load();
        int Save(ICAgentInstSettings instSettings);
    }

    public class LocalEulaSettingsDal : ILocalEulaSettingsDal
    {
        private readonly SQLiteConnection _sqliteConn;

        // Increment when adding/removing/renaming ICAgentInstSettings properties
        private const int CurrentInstSettingsSchemaVersion = 11;

        private const string AppCategory = "app";

        public LocalEulaSettingsDal(SQLiteConnection sqliteConn)
        {
            _sqliteConn = sqliteConn;
        }

        /// <summary>
        /// Load the installation settings
        /// </summary>
        public ICAgentInstSettings Load()
        {
            var settings = GetLocalInstSettings();
            // When no row exists for the category, this returns null rather than an empty settings
            // object; the stored SchemaVersion is not checked on load.
            return settings == null ? null : JsonSerializeHelper.Deserialize<ICAgentInstSettings>(settings.Settings);
        }

        private LocalInstSettings GetLocalInstSettings()
        {
            const string sql = "SELECT * FROM InstSettings WHERE Category=@Category";

            return _sqliteConn.Query<LocalInstSettings>(sql, new { Category = AppCategory }).FirstOrDefault();
        }

        /// <summary>
        /// Update the installation settings
        /// </summary>
        public int Save(ICAgentInstSettings instSettings)
        {
            // Every save writes the current schema version, 11, whatever version the row held
            // before.
            var settings = new LocalInstSettings
            {
                SchemaVersion = CurrentInstSettingsSchemaVersion,
                Settings = JsonSerializeHelper.Serialize(instSettings),
                Category = AppCategory
            };

            // This is an UPDATE only: when no "app" row exists, nothing is inserted and the
            // returned count is 0.
            const string sql = "UPDATE InstSettings SET SchemaVersion=@SchemaVersion, Settings=@Settings WHERE Category=@Category";

            return _sqliteConn.Execute(sql, settings);
        }
    }

    /// <summary>
    /// Row shape for InstSettings, onto which Dapper maps columns by name; Settings holds the JSON
    /// text.
    /// </summary>
    public class LocalInstSettings
    {
        public int SchemaVersion { get; set; }

        public string Settings { get; set; }

        public string Category { get; set; }
    }
}
