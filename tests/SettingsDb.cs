using System;
using System.Data.SQLite;
using System.IO;
using Brimerel.Agent.Service.Model.Util;
using Dapper;
using Xunit;

// The tests share the one settings folder and the static environment.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Agent.LocalDalAccess.Tests
{
    /// <summary>
    /// A settings database made from src/agent_settings.sql for one test and deleted after it. It
    /// first constructs the UpdateEulaManager for the environment, as the installer does.
    /// </summary>
    public sealed class SettingsDb : IDisposable
    {
        public readonly UpdateEulaManager Manager;

        private readonly string _filePath;

        public SettingsDb(string environment = "TEST", string fileName = "agent_settings_test.db", bool withTables = true)
        {
            Manager = new UpdateEulaManager(environment);
            Directory.CreateDirectory(ICAgentPaths.SettingsPath());
            _filePath = Path.Combine(ICAgentPaths.SettingsPath(), fileName);
            File.WriteAllBytes(_filePath, new byte[0]);
            if (withTables)
                Execute(File.ReadAllText("agent_settings.sql"));
        }

        public int Execute(string sql, object param = null)
        {
            using (var conn = new SQLiteConnection($"Data Source={_filePath}"))
                return conn.Execute(sql, param);
        }

        public T Scalar<T>(string sql)
        {
            using (var conn = new SQLiteConnection($"Data Source={_filePath}"))
                return conn.ExecuteScalar<T>(sql);
        }

        public void Dispose()
        {
            File.Delete(_filePath);
        }
    }
}
