/*
 * Writes strings to the Windows event log. WriteDbgLog2Outlog always writes to the OutLog log
 * under one source, while WriteDbgLog2Inlog writes to PowerBiosServerLog only when that log exists
 * and otherwise drops the message.
 */
using System.Diagnostics;

namespace InstallRyzenMasterSDK
{
  internal class DebugLog
    {
        public static bool IsOutLogSourceExist() {
            return EventLog.Exists("OutLog");
        }

        public static bool IsPowerBiosServerLogSourceExist() {
            return EventLog.Exists("PowerBiosServerLog");
        }

        /// <summary>
        /// Unlike WriteDbgLog2Inlog, this does not check first that the log exists; any exception
        /// from EventLog reaches the caller.
        /// </summary>
        public static void WriteDbgLog2Outlog(string log)
        {

            using (EventLog DebugLog = new EventLog())
            {
                DebugLog.Source = "PowerBIOSServer_Out";
                DebugLog.Log = "OutLog";
                DebugLog.WriteEntry(log);
            }
        }

        public static void WriteDbgLog2Inlog(string log)
        {
            if (!EventLog.Exists("PowerBiosServerLog"))
            {
               
            }
            else
            {

                using (EventLog DebugLog = new EventLog())
                {
                    DebugLog.Source = "PowerBiosServerSource";
                    DebugLog.Log = "PowerBiosServerLog";
                    DebugLog.WriteEntry(log);
                }
            }
        }
    }
}
