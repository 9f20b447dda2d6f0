namespace Brimerel.Agent.Service.Model.General
{
    /// <summary>
    /// Installation settings, stored as JSON in the InstSettings row with Category "app"
    /// </summary>
    public class ICAgentInstSettings
    {
        public bool AutoUpgradeIsEnabled { get; set; }
    }
}
