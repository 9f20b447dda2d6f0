namespace Brimerel.Agent.Service.Model.SqliteModel
{
    /// <summary>
    /// Row of InstrumentRegistration3
    /// </summary>
    public class LocalInstrumentRegistration
    {
        public string DeviceId { get; set; }
    }
}
