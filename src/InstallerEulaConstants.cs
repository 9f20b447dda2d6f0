using System;
using Brimerel.Agent.Service.Model.Util;

namespace Agent.LocalDalAccess
{
    /// <summary>
    /// Eula and other constants for DAL 
    /// </summary>
    public static class InstallerEulaConstants
    {
        /// <summary>
        /// Event name marking whether Versioninfo object for the current Version has already been sent
        /// </summary>
        public const string SentIsInstalledEvent = "SentIsInstalledEvent";

        /// <summary>
        /// Set by the UpdateEulaManager constructor, which also hands it on to
        /// AgentServiceConfiguration.SysadexEnvironment, the value that chooses the database file.
        /// </summary>
        public static string SysadexEnvironment;

        /// <summary>
        /// Event name marking whether Eula has been accepted by the user
        /// </summary>
        public const string EulaAccepted = "EulaAccepted";

        /// <summary>
        /// Event Name marking whether agent service has been upgraded and user has accepted the eula 
        /// </summary>
        public const string AgentServiceUpgradePerformed = "AgentServiceUpgradePerformed";

        /// <summary>
        /// Evaluated once, when the class is first touched, so it holds the settings path as it was
        /// at that moment.
        /// </summary>
        public static string NoDbFileExist = string.Concat("No Db File exist at ", ICAgentPaths.SettingsPath(), " path location");

        public static string SqlConnectionOpened = "Opened SQL Connection and Created SQL Connection Object";

        #region Old Installation tables constants

        /// <summary>
        /// Used as the source prefix of the error string returned by CreateSQLiteConnection, so the
        /// text matches SqlConnectionOpened.
        /// </summary>
        public static string SqlConnectionException = "Opened SQL Connection and Created SQL Connection Object";

        #endregion

        #region Db File exist constants

        /// <summary>
        /// Fresh or normal installation is decided only by whether the settings database file
        /// exists.
        /// </summary>
        public static string DbFileDoesnotExist = "DB file doesnot exist - Fresh Installation";

        public static string DbFileExist = "DB file exist - Normal Installation";

        #endregion
    }
}
