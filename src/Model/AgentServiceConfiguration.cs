namespace Brimerel.Agent.Service.Model.General
{
    public static class AgentServiceConfiguration
    {
        /// <summary>
        /// Environment name (LOCAL, DEV, TEST, STAGE, PROD) that chooses the settings database file
        /// </summary>
        public static string SysadexEnvironment { get; set; }
    }
}
