using System;
using System.Data.SQLite;
using Agent.LocalDalAccess.Logger;
using Brimerel.Agent.Service.Model.SqliteModel;

namespace Agent.LocalDalAccess
{
    /// <summary>
    /// Owns one SQLite connection and the three DALs built on it. Call InitializeInstance before
    /// using the DALs, which throws when the database can't be opened, and CloseSqlConnection when
    /// done.
    /// </summary>
    public interface ILocalAgentDbModule
    {
        void InitializeInstance();
        void CloseSqlConnection();
        ILocalEulaAcceptanceDal EulaAcceptanceDal { get; }
        ILocalEulaSettingsDal EulaSettingsDal { get; }
        IInstrumentRegistrationDal InstrumentRegistrationDal { get; }
    }

    public class LocalAgentDbModule : ILocalAgentDbModule
    {
        private SQLiteConnection SQLiteConnection { get; set; }

        /// <summary>
        /// Non-null after InitializeInstance means the open failed and the DAL properties were not
        /// set.
        /// </summary>
        private string SqlConnectionError;

        private bool _isDisposed;

        private readonly ISqLiteConnModule sqLiteConnModule = new SqLiteConnModule();

        public ILocalEulaAcceptanceDal EulaAcceptanceDal { get; set; }

        public ILocalEulaSettingsDal EulaSettingsDal { get; set; }

        public IInstrumentRegistrationDal InstrumentRegistrationDal { get; set; }

        /// <summary>
        /// Calls the respective DB Classes with SQLite Conn" Object
        /// </summary>
        public void InitializeInstance()
        {
            (SQLiteConnection, SqlConnectionError) = sqLiteConnModule.CreateSQLiteConnection();
           
            // Set before the error check, so a failed open still resets the flag.
            _isDisposed = false;

            // On failure the open error is thrown, so callers get it and not null DALs.
            if (SqlConnectionError != null)
                throw new InvalidOperationException(SqlConnectionError);

            // All three DALs share this one open connection, so closing it invalidates all of
            // them.
            EulaAcceptanceDal = new LocalEulaAcceptanceDal(SQLiteConnection);
            Log.AppendToLog(" Created EulaAcceptanceDal instance");
            EulaSettingsDal = new LocalEulaSettingsDal(SQLiteConnection);
            Log.AppendToLog("  Created EulaSettingsDal instance");
            InstrumentRegistrationDal = new InstrumentRegistrationDal(SQLiteConnection);
            Log.AppendToLog("  Created InstrumentRegistrationDal instance");
        }

        /// <summary>
        /// Closes the SQL Lite connection
        /// </summary>
        public void CloseSqlConnection()
        {
            try
            {
                // A module that never opened a connection skips this block, and a second call is
                // harmless because the finally nulls the connection.
                if (SQLiteConnection != null)
                {
                    EulaAcceptanceDal = null;
                    EulaSettingsDal = null;
                    InstrumentRegistrationDal = null;
                    // The DALs are dropped first so nothing keeps using the connection after
                    // Close.
                    SQLiteConnection.Close();
                    Log.AppendToLog("Closed Sql Connection Object");
                }
            }
            catch (Exception e)
            {
                Log.AppendToLog("Exception on closing Sql Connection : " + e.Message);
            }
            finally
            {
                // Cleared even when Close throws, so a later InitializeInstance opens a new
                // connection.
                SQLiteConnection = null;
            }
        }
    }
}
