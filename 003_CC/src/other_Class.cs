/*
 * The firmware values the control center reads and writes through the Insyde DCHU application
 * settings: the UI language set in the firmware (page 1, offset 0: 0 the system's, then 1-2 English,
 * 3 Spanish … as RWReg.Check_language reads it) and the per-key static status (page 2, offset 8, in
 * KBModule's record); and the control center's log, written to the event log OutLog.
 */
using System.Runtime.InteropServices;

namespace CC.other_Class
{
    public class InsydeAcpiProt
    {
        [DllImport("InsydeDCHU.dll", EntryPoint = "ReadAppSettings")]
        public static extern int ReadAppSettings(int page, int offset, int length, ref byte buffer);

        [DllImport("InsydeDCHU.dll", EntryPoint = "WriteAppSettings")]
        public static extern int WriteAppSettings(int page, int offset, int length, ref byte buffer);

        public static int ReadAcpiUILanguage()
        {
            byte language = 0;
            ReadAppSettings(1, 0, 1, ref language);
            return language;
        }

        public static void WriteAcpiStaticStatus(int status)
        {
            byte value = (byte)status;
            WriteAppSettings(2, 8, 1, ref value);
        }
    }

    public class GarneliaLog
    {
        public static void Write(string log)
        {
            CPUOC_Background.DebugLog.WriteDbgLog2Outlog(log);
        }
    }
}
