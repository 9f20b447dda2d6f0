/*
 * Chooses the local settings database file from the configured environment name and opens a SQLite
 * connection to it. Failures come back as a returned message instead of an exception, and
 * LocalAgentDbModule turns that message into a thrown error.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Agent.LocalDalAccess.Logger;
using Brimerel.Agent.Service.Model.General;
using Brimerel.Agent.Service.Model.Util;

namespace Agent.LocalDalAccess
{
    public interface ISqLiteConnModule
    {
        (SQLiteConnection, string) CreateSQLiteConnection();
    }

    public class SqLiteConnModule : ISqLiteConnModule
    {
        /// <summary>
        /// Source Path agent_settings.db 
        /// </summary>
        public static string DbFilename => Path.Combine(ICAgentPaths.SettingsPath(), GetDbFileName() ?? "");

        /// <summary>
        /// Maps environment names to file names by exact, case-sensitive match, so "DEV", "DEV3"
        /// and "DEV4" all share agent_settings_dev.db. A name with no match returns an empty
        /// string, which leaves DbFilename as the settings folder alone. The environment must be
        /// set first, as the UpdateEulaManager constructor does.
        /// </summary>
        public static string GetDbFileName()
        {
            string dbFileName = string.Empty;
            if (AgentServiceConfiguration.SysadexEnvironment.ToString() == "LOCAL")
            {
                dbFileName = "agent_settings_local.db";
            }

            if (AgentServiceConfiguration.SysadexEnvironment.ToString() == "DEV" ||
                AgentServiceConfiguration.SysadexEnvironment.ToString() == "DEV3" ||
                AgentServiceConfiguration.SysadexEnvironment.ToString() == "DEV4")
            {
                dbFileName = "agent_settings_dev.db";
            }

            if (AgentServiceConfiguration.SysadexEnvironment.ToString() == "TEST" ||
                AgentServiceConfiguration.SysadexEnvironment.ToString() == "TEST3" ||
                AgentServiceConfiguration.SysadexEnvironment.ToString() == "TEST4")
            {
                dbFileName = "agent_settings_test.db";
            }

            if (AgentServiceConfiguration.SysadexEnvironment.ToString() == "STAGE")
            {
                dbFileName = "agent_settings_stage.db";
            }

            if (AgentServiceConfiguration.SysadexEnvironment.ToString() == "PROD")
            {
                dbFileName = "agent_settings_prod.db";
            }

            return dbFileName;
        }

        /// <summary>
        /// Creates and opens a SQLite connection Object
        /// </summary>
        public (SQLiteConnection, string) CreateSQLiteConnection()
        {
            try
            {
                // The path is read from DbFilename on each call, so it reflects whatever
                // environment is set at that moment.
                var sqLiteConn = new SQLiteConnection($@"Data Source={DbFilename}");
                sqLiteConn.Open();
                Log.AppendToLog($@" Created SQLiteConnObj {sqLiteConn.ConnectionString}");
                return (sqLiteConn, null);
            }
            catch (Exception e)
            {
                Log.AppendToLog($@"Exception : while creating CreateSQLiteConnection {e.Message}");
                // On this path the connection is null, and the message joins the fixed source text
                // with the exception message.
                return (null, $"Source : {InstallerEulaConstants.SqlConnectionException} - Exception : {e.Message}");
            }
        }
    }
}
