/*
 * Exercises UpdateEulaManager as the installer uses it: deciding whether the EULA prompt should
 * pop up, and what declining does to the stored settings. Each case builds its own settings
 * database through SettingsDb, so results depend only on the rows inserted here. Failures are
 * expected back as (flag, message) pairs rather than exceptions.
 */
using System.IO;
using Brimerel.Agent.Service.Model.General;
using Xunit;

namespace Agent.LocalDalAccess.Tests
{
    public class UpdateEulaManagerTests
    {
        [Fact]
        public void GetIsAgentRegistered_WithoutDatabase_IsFalse_AndCreatesNoFile()
        {
            // With no PROD file present, the manager reports no pop-up and no error, and reading
            // must not create the database file.
            var manager = new UpdateEulaManager("PROD");

            Assert.Equal((false, null), manager.GetIsAgentRegistered());
            Assert.False(File.Exists(SqLiteConnModule.DbFilename));
        }

        [Theory]
        [InlineData(null, null, false)]
        [InlineData("device-1", "True", false)]
        [InlineData("device-1", null, true)]
        public void GetIsAgentRegistered_PopsUpOnlyForARegisteredDeviceThatHasNotAccepted(string deviceId, string eulaAccepted, bool popUp)
        {
            // The static held another environment: the manager's own must choose the file.
            AgentServiceConfiguration.SysadexEnvironment = "DEV";
            using (var db = new SettingsDb("TEST"))
            {
                // Cases: with no device the result is false; a device with EulaAccepted "True"
                // gives false; a device without that key gives true. So only a registered device
                // that has not accepted pops up.
                if (deviceId != null)
                    db.Execute("INSERT INTO InstrumentRegistration3 (DeviceId) VALUES (@deviceId)", new { deviceId });
                if (eulaAccepted != null)
                    db.Execute("INSERT INTO AppState2 (Key, Value) VALUES ('EulaAccepted', @eulaAccepted)", new { eulaAccepted });

                Assert.Equal((popUp, null), db.Manager.GetIsAgentRegistered());
            }
        }

        [Fact]
        public void GetIsAgentRegistered_WithoutTables_IsTrueWithTheError()
        {
            using (var db = new SettingsDb(withTables: false))
            {
                // With the tables missing, the manager still answers true, so the prompt shows,
                // and returns an error that names AppState2.
                var (popUp, error) = db.Manager.GetIsAgentRegistered();

                Assert.True(popUp);
                Assert.Contains("AppState2", error);
            }
        }

        [Theory]
        [InlineData("1.4.2", true)]
        [InlineData("1.5", false)]
        public void UpdateEulaDeclined_BelowVersion15_TurnsAutoUpgradeOff(string sentVersion, bool changed)
        {
            using (var db = new SettingsDb())
            {
                // SentIsInstalledEvent holds the installed version. At 1.4.2, below 1.5, declining
                // sets AutoUpgradeIsEnabled to false and deletes AgentServiceUpgradePerformed. At
                // 1.5 both stay unchanged.
                db.Execute("INSERT INTO AppState2 (Key, Value) VALUES ('SentIsInstalledEvent', @sentVersion), ('AgentServiceUpgradePerformed', 'True')", new { sentVersion });
                db.Execute("INSERT INTO InstSettings (Category, SchemaVersion, Settings) VALUES ('app', 11, '{\"AutoUpgradeIsEnabled\":true}')");

                Assert.Equal((true, null), db.Manager.UpdateEulaDeclined());
                Assert.Equal(changed ? "{\"AutoUpgradeIsEnabled\":false}" : "{\"AutoUpgradeIsEnabled\":true}",
                    db.Scalar<string>("SELECT Settings FROM InstSettings WHERE Category = 'app'"));
                Assert.Equal(changed ? 0L : 1L, db.Scalar<long>("SELECT COUNT(*) FROM AppState2 WHERE Key = 'AgentServiceUpgradePerformed'"));
            }
        }

        [Fact]
        public void UpdateEulaDeclined_WithoutSentVersion_FailsWithTheMessage()
        {
            using (var db = new SettingsDb())
            {
                // Without a SentIsInstalledEvent row the decline fails, returning false with its
                // message rather than throwing.
                var (done, error) = db.Manager.UpdateEulaDeclined();

                Assert.False(done);
                Assert.StartsWith("Exception Updating Eula Declined by User to DB", error);
            }
        }

        [Fact]
        public void UpdateEulaDeclined_WhenTheDatabaseCannotOpen_FailsWithTheOpenError()
        {
            // No file name is known for "QA", so the settings folder itself is opened.
            var (done, error) = new UpdateEulaManager("QA").UpdateEulaDeclined();

            // The open failure surfaces in the message through the SqlConnectionException text.
            Assert.False(done);
            Assert.Contains(InstallerEulaConstants.SqlConnectionException, error);
        }
    }
}
