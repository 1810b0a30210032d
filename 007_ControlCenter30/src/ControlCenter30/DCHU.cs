/*
 * Wraps the native DLL's entry points for reading and writing firmware data by command number and
 * for the paged app-settings store. Managed overloads add byte-array handling, turn exceptions
 * into a 0 result or a zeroed buffer, and log some calls. The AMD and XTU helpers each map one
 * value to a fixed page and offset: page 1 offset 17 holds the AMD mode byte, offsets 18-21 hold a
 * frequency, offsets 22-25 hold a voltage, and page 6 offset 253 holds the XTU read flag.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Text;
using CPUOC_Background;

namespace ControlCenter30
{
    class DCHU
    {
        [DllImport("InsydeDCHU.dll", EntryPoint = "GetDCHU_Data_Integer")]
        private static extern int GetDCHU_Data_Integer(int command, ref int data);

        [DllImport("InsydeDCHU.dll", EntryPoint = "SetDCHU_Data")]
        private static extern int SetDCHU_Data(int command, byte[] buffer, int length);

        [DllImport("InsydeDCHU.dll", EntryPoint = "GetDCHU_Data_Buffer")]
        private static extern int GetDCHU_Data_Buffer(int command, ref byte buffer);

        [DllImport("InsydeDCHU.dll", EntryPoint = "ReadAppSettings")]
        public static extern int ReadAppSettings(int page, int offset, int length, ref byte buffer);

        [DllImport("InsydeDCHU.dll", EntryPoint = "WriteAppSettings")]
        public static extern int WriteAppSettings(int page, int offset, int length, ref byte buffer);

        [DllImport("InsydeDCHU.dll", EntryPoint = "SetDCHU_DataEx")]
        public static extern int SetDCHU_DataEx(int command, Byte[] buffer, int length, ref byte OutputBuffer);

        const int PAGE_SIZE = 256;

        public static int SetWMIPackageEx(int command, Byte[] buffer, ref Byte[] o_buffer)
        {
            int ret = 0;
            try
            {
                // PAGE_SIZE is always passed as the length, so the buffer should hold 256 bytes;
                // output is written from o_buffer's first element, and any exception gives 0.
                ret = SetDCHU_DataEx(command, buffer, PAGE_SIZE, ref o_buffer[0]);
            }
            catch
            {
                return 0;
            }
            return ret;
        }

        public static int GetDCHU_Data(int command, ref int data)
        {
            return GetDCHU_Data_Integer(command, ref data);
        }

        public static int GetWMI(int command)
        {
            int data = 0;
            // The native result code is discarded; data keeps its starting value of 0 if the call
            // writes nothing.
            GetDCHU_Data_Integer(command, ref data);
            DebugLog.WriteDbgLog2Outlog("CC3.0, GetWMI " + command.ToString() + ", data=" + data.ToString());
            return data;
        }

        public static int SetWMI(int command, int SubCommand, uint data)
        {
            byte[] Temp = new byte[PAGE_SIZE];
            try
            {
                // GetBytes replaces the 256-byte array with a 4-byte one, and SubCommand then
                // overwrites byte 3, so only the low three bytes of data are sent: data 0x1234
                // with SubCommand 5 sends 34 12 00 05; a SubCommand outside 0 to 255 makes
                // Convert.ToByte throw, and the catch returns 0.
                Temp = BitConverter.GetBytes(data);
                Temp[3] = Convert.ToByte(SubCommand);
                // A native result of 0 returns 0 before the log line is written.
                if (SetDCHU_Data(command, Temp, Temp.Length) == 0)
                    return 0;
                DebugLog.WriteDbgLog2Outlog("Set WMI=" + command.ToString() + "  SubCMD=" + SubCommand.ToString() + "  Data=" + data.ToString());
            }
            catch
            {
                return 0;
            }
            return 1;
        }

        public static int SetDCHU_Data(string strData)
        {
            // The parsed number is both the command and its four-byte payload; null text gives
            // command 0, and non-numeric text throws FormatException to the caller because there
            // is no catch here.
            int command = Convert.ToInt32(strData);
            byte[] temp = new byte[PAGE_SIZE];
            BitConverter.GetBytes(command).CopyTo(temp, 0);
            return SetDCHU_Data(command, temp, sizeof(int));
        }
        public static int GetDCHU_Data(int command, ref byte buffer)
        {
            return GetDCHU_Data_Buffer(command, ref buffer);
        }

        /// <summary>
        /// Turns any exception, such as an empty buffer failing at buffer[0], into 0.
        /// </summary>
        public static int WriteAppSettings(int page, int offset, int length, Byte[] buffer)
        {
            int ret;
            try
            {
                ret = WriteAppSettings(page, offset, length, ref buffer[0]);
            }
            catch
            {
                return 0;
            }
            return ret;
        }

        /// <summary>
        /// Errors are swallowed, so callers get a zeroed buffer on failure; a length of 0 throws at
        /// buffer[0] and yields an empty array.
        /// </summary>
        public static Byte[] ReadAppSettings(int page, int offset, int length)
        {
            Byte[] buffer = new Byte[length];
            try
            {
                ReadAppSettings(page, offset, length, ref buffer[0]);
            }
            catch
            {
            }
            return buffer;
        }

        public static Byte[] GetWMIPackage(int command)
        {
            Byte[] buffer = new Byte[PAGE_SIZE];
            try
            {
                // The result code is only logged, so callers cannot tell a failed read from a
                // package of zeros.
                int ret = GetDCHU_Data_Buffer(command, ref buffer[0]);
                DebugLog.WriteDbgLog2Outlog("GetWMI Package CMD=" + command.ToString() + "  result=" + ret.ToString());  
            }
            catch
            {
            }
            return buffer;
        }

        public static bool IsXTUInfoRead()
        {
            Byte[] data = new Byte[4];
            // Only one byte is read into a 4-byte array whose other bytes stay zero, so ToInt32
            // equals that byte, and true means it is exactly 1.
            ReadAppSettings(6, 253, 1, ref data[0]);
            if (BitConverter.ToInt32(data, 0) == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static void SetXTUInfoRead(int read)
        {
            Byte[] read_byte = BitConverter.GetBytes(read);
            // Only the low byte of read is written.
            WriteAppSettings(6, 253, 1, read_byte);
        }

        public static void SetAMD_Auto_Manual_Mode(int mode)
        {
            Byte[] mode_byte = BitConverter.GetBytes(mode);
            WriteAppSettings(1, 17, 1, mode_byte);
        }

        public static int ReadAMD_Auto_Manual_Mode()
        {
            Byte[] data = new Byte[4];
            ReadAppSettings(1, 17, 1, ref data[0]);
            return BitConverter.ToInt32(data, 0);
        }

        public static void WriteAMDFrequency(uint freq)
        {
            Byte[] freq_byte = BitConverter.GetBytes(freq);
            // Frequency and voltage each take four bytes; ReadAMDFrequency returns the same bits
            // as an int, and the float is decoded by BitConverter.ToSingle.
            WriteAppSettings(1, 18, 4, ref freq_byte[0]);
        }

        public static void WriteAMDVoltage(float voltage)
        {
            Byte[] voltage_byte = BitConverter.GetBytes(voltage);
            WriteAppSettings(1, 22, 4, ref voltage_byte[0]);
        }

        public static int ReadAMDFrequency()
        {
            Byte[] data = new Byte[4];
            ReadAppSettings(1, 18, 4, ref data[0]);
            return BitConverter.ToInt32(data, 0);
        }

        public static float ReadAMDVoltage()
        {
            Byte[] data = new Byte[4];
            ReadAppSettings(1, 22, 4, ref data[0]);
            return BitConverter.ToSingle(data, 0);

        }
    }
}
