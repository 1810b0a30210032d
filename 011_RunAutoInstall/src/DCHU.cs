/*
 * Wraps a native DLL that reads and writes data by command number. It can read an integer or a
 * byte buffer, send an integer parsed from a string, and write application settings by page and
 * offset. The public methods pass straight through to the imported functions, adding only string
 * parsing, byte packing and exception handling.
 */
using System;
using System.Runtime.InteropServices;

namespace RunAutoInstall
{
    class DCHU
    {
        [DllImport("InsydeDCHU.dll")]
        static extern int GetDCHU_Data_Integer(int command, ref int data);
        [DllImport("InsydeDCHU.dll")]
        static extern int SetDCHU_Data(int command, byte[] buffer, int length);
        [DllImport("InsydeDCHU.dll")]
        static extern int GetDCHU_Data_Buffer(int command, ref byte buffer);
        [DllImport("InsydeDCHU.dll")]
        public static extern int WriteAppSettings(int page, int offset, int length, ref byte buffer);
        public static int GetDCHU_Data(int command, ref int data)
        {
            return GetDCHU_Data_Integer(command, ref data);
        }
        public static int SetDCHU_Data(string strData)
        {
            // A null string gives 0 and non-numeric text throws FormatException. The same value is
            // used both as the command and as the data.
            int command = Convert.ToInt32(strData);
            Byte[] buffer = new Byte[256];
            // The int fills the first four bytes in the machine's byte order, and only those four
            // are sent through the length argument.
            BitConverter.GetBytes(command).CopyTo(buffer, 0);
            return SetDCHU_Data(command, buffer, sizeof(int));
        }
        public static int GetDCHU_Data(int command, ref byte buffer)
        {
            return GetDCHU_Data_Buffer(command, ref buffer);
        }
        public static int GetWMI(int command)
        {
            // Starts at 0 and is returned whatever the native call writes. The native status code
            // is discarded.
            int WMI_Data = 0;
            GetDCHU_Data_Integer(command, ref WMI_Data);
            return WMI_Data;
        }

        public static int WriteAppSettings(int page, int offset, int length, Byte[] buffer)
        {
            try
            {
                // Passes a reference to the first element so the native side receives the array's
                // start. An empty or null array throws here, and that is caught and returned as 0,
                // as are failures in the native call.
                return WriteAppSettings(page, offset, length, ref buffer[0]);
            }
            catch
            {
                return 0;
            }

        }

    }
}
