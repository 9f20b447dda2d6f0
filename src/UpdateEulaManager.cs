/*
 * Works out from the local settings database whether the license prompt should be shown, and
 * records a user's decline. The constructor must run first, because it sets the environment that
 * picks the database file and creates the log folder. Each public method opens its own connection
 * through LocalAgentDbModule and closes it on both success and failure. Errors are reported as a
 * returned message rather than thrown.
 */
using System;
using System.IO;
using Agent.LocalDalAccess.Logger;
using Brimerel.Agent.Service.Model.General;
using Brimerel.Agent.Service.Model.Util;


namespace Agent.LocalDalAccess
{
    public interface IUpdateEulaManager
    {
        (bool, string) GetIsAgentRegistered();
        (bool, string) UpdateEulaDeclined();
    }

    public class UpdateEulaManager : IUpdateEulaManager
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sysadexEnvironment"></param>
        public UpdateEulaManager(string sysadexEnvironment)
        {
            // The folder is created before the first log line is written, because AppendToLog
            // writes into it.
            Log.CreateLogFolder($@"{ICAgentPaths.CloudAgentLogPath()}\EulaDalLogs");
            InstallerEulaConstants.SysadexEnvironment = sysadexEnvironment;
            AgentServiceConfiguration.SysadexEnvironment = sysadexEnvironment;
            Log.AppendToLog($@" Environment : {InstallerEulaConstants.SysadexEnvironment}");
        }

        /// <summary>
        /// Get eula Status from Local agent DB through Eula Dal
        /// </summary>
        public (bool, string) GetIsAgentRegistered()
        {
            // The result starts as true and is cleared in each case the log marks as not showing
            // the prompt. It therefore stays true only for a registered device whose EulaAccepted
            // value is not "True".
            bool isAgentRegistered = true;
            string resultError = null;
            ILocalAgentDbModule localAgentDb = null;
            try
            {
                // A missing database file means a fresh install, and in that case no connection is
                // opened at all.
                if (!File.Exists(SqLiteConnModule.DbFilename))
                {
                    Log.AppendToLog(
                        $@"GetIsAgentRegistered : Db File name doesnot Exist {SqLiteConnModule.DbFilename} : Fresh installation, non-registered device - Do not pop up eula");
                    isAgentRegistered = false;
                }
                else
                {
                    localAgentDb = new LocalAgentDbModule();
                    // If the open failed, this throws, and the catch returns true together with
                    // the error.
                    localAgentDb.InitializeInstance();

                    // GetByKey never returns null, so Value is null when the key was never
                    // written.
                    var eulaAccepted = localAgentDb.EulaAcceptanceDal.GetByKey(InstallerEulaConstants.EulaAccepted).Value;
                    Log.AppendToLog($@"Current Eula Value from Db isEulaAccepted : {eulaAccepted} ");

                    // instrument registration only go through when instrument was manual registered, so device id won't be null 
                    if (localAgentDb.InstrumentRegistrationDal.Get()?.DeviceId == null)
                    {
                        // A missing registration row and a row without a DeviceId are treated the
                        // same way.
                        Log.AppendToLog(
                            $@"isAgentRegistered : false :  Old installation, Non-registered device - Do not pop up eula");
                        isAgentRegistered = false;
                    } else if (eulaAccepted != null && eulaAccepted == "True")
                    {
                        // This branch is reached only for a registered device, and acceptance
                        // counts only when the stored text is exactly "True"; values such as
                        // "true" or "1" leave the result true.
                        Log.AppendToLog(
                            $@"isEulaAccepted : true : Old installation, Eula already accepted - Do not pop up eula");
                        isAgentRegistered = false;
                    }

                    localAgentDb.CloseSqlConnection();
                }

                Log.AppendToLog(string.Format("Logging isAgentRegistered : {0} ", isAgentRegistered));
            }
            catch (Exception ex)
            {
                Log.AppendToLog($@"Exception on isAgentRegistered : {ex.Message} ");
                // The flag keeps whatever value it had, which is true when the open or a read
                // fails, and the error message is returned beside it.
                resultError = ex.Message;
                localAgentDb?.CloseSqlConnection();
            }
            return (isAgentRegistered, resultError);
        }

        /// <summary>
        /// For versions below 1.5 sets AutoUpgradeIsEnabled to false and deletes the AgentServiceUpgradePerformed entry
        /// </summary>
        /// <returns></returns>
        public (bool, string) UpdateEulaDeclined()
        {
            LocalAgentDbModule localAgentDb = null;
            try
            {
                // Update DB eula values
                localAgentDb = new LocalAgentDbModule();
                localAgentDb.InitializeInstance();

                // The version text stored under SentIsInstalledEvent decides the path. A missing
                // key gives a null string, which the Version constructor rejects, so the method
                // returns false.
                var currentVersion = localAgentDb.EulaAcceptanceDal
                    .GetByKey(InstallerEulaConstants.SentIsInstalledEvent).Value;
                var version = new Version(currentVersion);
                Log.AppendToLog($@"UpdateEulaDeclined  currentVersion:{currentVersion}");

                // For old customers don't show Eula pop up -> Upgrade to latest -> decline eula -> we need auto upgrade = false
                if (version < new Version("1.5"))
                {
                    // Version compares each part as a number: "1.4.2" enters this branch, while
                    // "1.10" (minor part 10 > 5) and "1.5.0" do not. A missing settings row makes
                    // Load return null, so the next line throws and the method returns false.
                    var instSettings = localAgentDb.EulaSettingsDal.Load();
                    instSettings.AutoUpgradeIsEnabled = false;
                    localAgentDb.EulaSettingsDal.Save(instSettings);

                    // The AgentServiceUpgradePerformed row is deleted after the settings save, and
                    // an absent row simply deletes nothing.
                    localAgentDb.EulaAcceptanceDal.DeleteRowEntry(InstallerEulaConstants.AgentServiceUpgradePerformed);

                    Log.AppendToLog(string.Format("UpdateEulaDeclined : Updated  AutoUpgradeIsEnabled to :{0}",
                        instSettings.AutoUpgradeIsEnabled));
                }

                localAgentDb.CloseSqlConnection();
                // Versions of 1.5 or later reach this line without any change and still count as
                // success.
                return (true, null);
            }
            catch (Exception ex)
            {
                Log.AppendToLog($@"Exception on UpdateEulaDeclined : {ex.Message} ");
                localAgentDb?.CloseSqlConnection();
                return (false, $@"Exception Updating Eula Declined by User to DB {ex.Message}");
            }
        }
    }
}
