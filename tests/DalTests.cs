/*
 * Checks the settings-database layer against a real SQLite file. It covers the environment-to-file
 * mapping, opening a connection, the three DALs exposed by LocalAgentDbModule, the module's closed
 * and failed-open states, and the daily log file. Most tests wrap their work in a SettingsDb,
 * which builds a TEST database from the schema script and deletes it afterwards. Because the
 * environment is a static that several tests change, the tests must run one at a time.
 */
using System;
using System.IO;
using System.Linq;
using Agent.LocalDalAccess.Logger;
using Brimerel.Agent.Service.Model.General;
using Brimerel.Agent.Service.Model.SqliteModel;
using Brimerel.Agent.Service.Model.Util;
using Dapper;
using Xunit;

namespace Agent.LocalDalAccess.Tests
{
    public class DalTests
    {
        [Theory]
        [InlineData("LOCAL", "agent_settings_local.db")]
        [InlineData("DEV", "agent_settings_dev.db")]
        [InlineData("DEV3", "agent_settings_dev.db")]
        [InlineData("DEV4", "agent_settings_dev.db")]
        [InlineData("TEST", "agent_settings_test.db")]
        [InlineData("TEST3", "agent_settings_test.db")]
        [InlineData("TEST4", "agent_settings_test.db")]
        [InlineData("STAGE", "agent_settings_stage.db")]
        [InlineData("PROD", "agent_settings_prod.db")]
        [InlineData("QA", "")]
        public void GetDbFileName_ChoosesTheEnvironmentsFile(string environment, string fileName)
        {
            // The environment is a static read by GetDbFileName. Numbered names such as DEV3 map
            // to their base file, and an unknown name like QA gives an empty string.
            AgentServiceConfiguration.SysadexEnvironment = environment;
            Assert.Equal(fileName, SqLiteConnModule.GetDbFileName());
        }

        [Fact]
        public void CreateSQLiteConnection_OpensTheEnvironmentsDatabase_OrReturnsTheError()
        {
            using (var db = new SettingsDb())
            {
                // A marker row proves the connection reached this file rather than another
                // environment's database.
                db.Execute("INSERT INTO AppState2 (Key, Value) VALUES ('k', 'test db')");
                // CreateSQLiteConnection returns a (connection, error) pair, and a successful open
                // leaves the error null.
                var (conn, error) = new SqLiteConnModule().CreateSQLiteConnection();
                Assert.Null(error);
                Assert.Equal("test db", conn.ExecuteScalar<string>("SELECT Value FROM AppState2"));
                // Closed by hand because this connection is not inside a using block.
                conn.Close();

                // QA has no file name, so the open fails. The failure is reported as a null
                // connection plus an error prefixed with the SqlConnectionException source text,
                // not as an exception.
                AgentServiceConfiguration.SysadexEnvironment = "QA";
                (conn, error) = new SqLiteConnModule().CreateSQLiteConnection();
                Assert.Null(conn);
                Assert.StartsWith($"Source : {InstallerEulaConstants.SqlConnectionException} - Exception : ", error);
            }
        }

        [Fact]
        public void EulaAcceptanceDal_UpsertKeepsOneRowPerKey_GetByKey_DeleteRowEntry()
        {
            using (var db = new SettingsDb())
            {
                var module = new LocalAgentDbModule();
                // InitializeInstance must run before the DAL properties are used.
                module.InitializeInstance();
                var dal = module.EulaAcceptanceDal;

                // Upserting the same key twice must replace the value: the table ends with one row
                // holding "True".
                dal.Upsert(new AppStateItem { Key = "EulaAccepted", Value = "False" });
                dal.Upsert(new AppStateItem { Key = "EulaAccepted", Value = "True" });
                Assert.Equal(1L, db.Scalar<long>("SELECT COUNT(*) FROM AppState2"));
                Assert.Equal("True", dal.GetByKey("EulaAccepted").Value);

                // A missing key yields an item carrying the requested key and a null Value rather
                // than null, so callers can read Value directly.
                var missing = dal.GetByKey("Missing");
                Assert.Equal("Missing", missing.Key);
                Assert.Null(missing.Value);

                // DeleteRowEntry returns the number of rows removed: 1 for the present key, then 0
                // on the repeat.
                Assert.Equal(1, dal.DeleteRowEntry("EulaAccepted"));
                Assert.Equal(0, dal.DeleteRowEntry("EulaAccepted"));
                module.CloseSqlConnection();
            }
        }

        [Fact]
        public void EulaSettingsDal_SavesAndLoadsTheAppRow_OnlyWhenItExists()
        {
            using (var db = new SettingsDb())
            {
                var module = new LocalAgentDbModule();
                module.InitializeInstance();
                var dal = module.EulaSettingsDal;

                // Save only updates an existing 'app' row. With none it returns 0, and Load then
                // gives null.
                Assert.Equal(0, dal.Save(new ICAgentInstSettings { AutoUpgradeIsEnabled = true }));
                Assert.Null(dal.Load());

                // The row is seeded at schema version 10, and a successful Save writes the
                // settings and raises the version to 11.
                db.Execute("INSERT INTO InstSettings (Category, SchemaVersion, Settings) VALUES ('app', 10, '{}')");
                Assert.Equal(1, dal.Save(new ICAgentInstSettings { AutoUpgradeIsEnabled = true }));
                Assert.True(dal.Load().AutoUpgradeIsEnabled);
                Assert.Equal(11L, db.Scalar<long>("SELECT SchemaVersion FROM InstSettings WHERE Category = 'app'"));
                module.CloseSqlConnection();
            }
        }

        [Fact]
        public void InstrumentRegistrationDal_Get_GivesNullOrTheRow()
        {
            using (var db = new SettingsDb())
            {
                var module = new LocalAgentDbModule();
                module.InitializeInstance();

                // Get returns null on an empty table, then the stored row once one exists.
                Assert.Null(module.InstrumentRegistrationDal.Get());
                db.Execute("INSERT INTO InstrumentRegistration3 (DeviceId) VALUES ('device-1')");
                Assert.Equal("device-1", module.InstrumentRegistrationDal.Get().DeviceId);
                module.CloseSqlConnection();
            }
        }

        [Fact]
        public void LocalAgentDbModule_CloseDropsTheDals_AndAFailedOpenThrowsAndLeavesThemNull()
        {
            using (new SettingsDb())
            {
                var module = new LocalAgentDbModule();
                module.InitializeInstance();
                Assert.NotNull(module.EulaAcceptanceDal);
                // Closing sets all three DAL properties back to null.
                module.CloseSqlConnection();
                Assert.Null(module.EulaAcceptanceDal);
                Assert.Null(module.EulaSettingsDal);
                Assert.Null(module.InstrumentRegistrationDal);

                AgentServiceConfiguration.SysadexEnvironment = "QA";
                var failed = new LocalAgentDbModule();
                // Unlike CreateSQLiteConnection, a failed open here throws
                // InvalidOperationException and assigns no DALs.
                Assert.Throws<InvalidOperationException>(() => failed.InitializeInstance());
                Assert.Null(failed.EulaAcceptanceDal);
                Assert.Null(failed.EulaSettingsDal);
                Assert.Null(failed.InstrumentRegistrationDal);
            }
        }

        [Fact]
        public void AppendToLog_AddsTheLineToTodaysFile()
        {
            // The folder and file name are rebuilt with backslash separators and today's short
            // date with '/' replaced by '_', and they must match where Log writes.
            var folder = $@"{ICAgentPaths.CloudAgentLogPath()}\EulaDalLogs";
            Log.CreateLogFolder(folder);
            // A fresh GUID makes the line unique, so the file's last line can only match if this
            // call wrote it. Each entry ends with '-' followed by the text.
            var line = Guid.NewGuid().ToString();

            Log.AppendToLog(line);

            var file = $@"{folder}\EulaDllLog_{DateTime.Now.Date.ToShortDateString().Replace('/', '_')}.txt";
            Assert.EndsWith("-" + line, File.ReadAllLines(file).Last());
        }
    }
}
