/*
 * Writes timestamped text lines to a per-day file in the EulaDalLogs folder under the agent log
 * path. CreateLogFolder must make that folder first, which the UpdateEulaManager constructor does.
 */
using System;
using System.IO;
using Brimerel.Agent.Service.Model.Util;

namespace Agent.LocalDalAccess.Logger
{
    public static class Log
    {
        public static void CreateLogFolder(string Path)
        {
            if (!Directory.Exists(Path))
            {
                Directory.CreateDirectory(Path);
            }
        }

        // Creates New Log File for each day if no file exists.
        public static void AppendToLog(string Text)
        {
            var strLogDir = ICAgentPaths.CloudAgentLogPath();
            // The date part of the file name follows the current culture's short date format, with
            // slashes replaced by underscores so that it can be used in a file name.
            var logFileName = @"\EulaDalLogs\EulaDllLog_";

            // Create Log File Name
            var logFilePath =
                $"{strLogDir}{logFileName}{DateTime.Now.Date.ToShortDateString().Replace('/', '_')}.txt";

            Text = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt") + "-" + Text;

            if (!File.Exists(logFilePath))
            {
                using (var sw = File.CreateText(logFilePath))
                {
                    sw.WriteLine(Text);
                }
            }
            else
            {
                using (var sw = File.AppendText(logFilePath))
                {
                    sw.WriteLine(Text);
                }
            }
        }
    }
}
