/*
 * Static helpers that check whether a named Windows event log exists and write a string entry to
 * one of two logs, returning false without writing when the log is absent.
 */
namespace CPUOC_Background
{
    class DebugLog
    {
        // public: make log print to a EventLog named 'PowerBiosServerLog',
        // set its source to 'PowerBIOSServerSource'.
        public static bool
        IsOutLogSourceExist()
        {
            if (!System.Diagnostics.EventLog.Exists("OutLog")) {
                return (false);
            }
            return (true);
        }

        /// <summary>
        /// Returns true only when the event log "PowerBiosServerLog" exists on the local machine.
        /// </summary>
        public static bool
        IsPowerBiosServerLogSourceExist()
        {
            if (!System.Diagnostics.EventLog.Exists("PowerBiosServerLog")) {
                return (false);
            }
            return (true);
        }

        public static bool
        WriteDbgLog2Outlog(string log)
        {
            // If the log is missing, the method returns false and writes nothing.
            if (!System.Diagnostics.EventLog.Exists("OutLog")) {
                return (false);
            }

            System.Diagnostics.EventLog eventLog =
                new System.Diagnostics.EventLog();

            // WriteEntry records the entry under this source in this log, so both are set before
            // it.
            eventLog.Source = "PowerBIOSServer_Out";
            eventLog.Log = "OutLog";
            eventLog.WriteEntry(log);
            eventLog.Dispose();
            return (true);
        }

        public static bool
        WriteDbgLog2Inlog(string log)
        {
            if (!System.Diagnostics.EventLog.Exists("PowerBiosServerLog")) {
                return (false);
            }

            System.Diagnostics.EventLog eventLog =
                new System.Diagnostics.EventLog();


            eventLog.Source = "PowerBIOSServerSource";
            eventLog.Log = "PowerBIOSServerLog";
            eventLog.WriteEntry(log);
            eventLog.Dispose();
            return (true);
        }
    }

}
