/*
 * Reads the instrument registration record from the local agent database through Dapper, over a
 * SQLite connection that the caller opens and hands in.
 */
using System.Data.SQLite;
using System.Linq;
using Dapper;
using Brimerel.Agent.Service.Model.SqliteModel;

namespace Agent.LocalDalAccess
{
    public interface IInstrumentRegistrationDal
    {
        LocalInstrumentRegistration Get();
    }

    public class InstrumentRegistrationDal : IInstrumentRegistrationDal
    {
        private readonly SQLiteConnection _localAgentDb;

        public InstrumentRegistrationDal()
        {
        }

        public InstrumentRegistrationDal(SQLiteConnection localAgentDb)
        {
            _localAgentDb = localAgentDb;
        }

        public LocalInstrumentRegistration Get()
        {
            const string sql = "SELECT * FROM InstrumentRegistration3";
            // Only the first row is used, and an empty table gives null, which
            // GetIsAgentRegistered treats as a device that was never registered.
            return _localAgentDb.Query<LocalInstrumentRegistration>(sql).FirstOrDefault();
        }
    }
}
