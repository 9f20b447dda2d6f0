namespace Brimerel.Agent.Service.Model.SqliteModel
{
    /// <summary>
    /// Key/value row of AppState2
    /// </summary>
    public class AppStateItem
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
