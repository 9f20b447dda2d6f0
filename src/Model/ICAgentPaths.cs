using System;
using System.IO;

namespace Brimerel.Agent.Service.Model.Util
{
    /// <summary>
    /// Folders of the agent under the machine's common application data folder (ProgramData on
    /// Windows, /usr/share on Linux).
    /// </summary>
    public static class ICAgentPaths
    {
        private static readonly string AgentPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Brimerel", "Agent");

        /// <summary>
        /// Folder of the agent settings databases
        /// </summary>
        public static string SettingsPath()
        {
            return Path.Combine(AgentPath, "Settings");
        }

        /// <summary>
        /// Folder of the agent logs
        /// </summary>
        public static string CloudAgentLogPath()
        {
            return Path.Combine(AgentPath, "Logs");
        }
    }
}
