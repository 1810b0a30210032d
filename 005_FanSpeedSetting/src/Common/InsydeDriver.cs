using System;
using System.Runtime.InteropServices;
using System.Text;

namespace FanSpeedSetting.Common
{
    // The firmware through InsydeDCHU.dll: WMI commands (a value, or a package of 256 bytes) and the
    // app settings pages, as the other parts' DCHU classes use them.
    public class InsydeDriver
    {
        [DllImport("InsydeDCHU.dll")] static extern int GetDCHU_Data_Integer(int command, ref int data);
        [DllImport("InsydeDCHU.dll")] static extern int SetDCHU_Data(int command, byte[] buffer, int length);
        [DllImport("InsydeDCHU.dll")] static extern int GetDCHU_Data_Buffer(int command, ref byte buffer);
        [DllImport("InsydeDCHU.dll")] static extern int ReadAppSettings(int page, int offset, int length, ref byte buffer);
        [DllImport("InsydeDCHU.dll")] static extern int WriteAppSettings(int page, int offset, int length, ref byte buffer);

        const int PAGE_SIZE = 256;

        // WMI 16 bit 7: the fan setting app; WMI 96 bit 12: DTT; app settings page 7 (BIOS features)
        // byte 16: bit 0 fan offset, 1 MaxQ, 2 fanless (silent), 3 anti-dust, 4 turbo fan
        public void Init_WMI()
        {
            Global.support_bit.UWP_FanSetting = (GetWMI(16) & 0x80) == 0x80;
            Global.support_bit.DTT = (GetWMI(96) >> 12 & 1) == 1;
            byte feature = GetAPPData(7, 16, 1)[0];
            Global.support_bit.FanOffset = (feature & 1) == 1;
            Global.support_bit.MaxQ = (feature >> 1 & 1) == 1;
            Global.support_bit.FanLess = (feature >> 2 & 1) == 1;
            Global.support_bit.AntiDust_Fan = (feature >> 3 & 1) == 1;
            Global.support_bit.TurboFan = (feature >> 4 & 1) == 1;
        }

        public int GetWMI(int command)
        {
            int data = 0;
            GetDCHU_Data_Integer(command, ref data);
            return data;
        }

        public byte[] GetWMIPackage(int command)
        {
            byte[] buffer = new byte[PAGE_SIZE];
            GetDCHU_Data_Buffer(command, ref buffer[0]);
            return buffer;
        }

        public int SetWMIPackage(int command, byte[] buffer)
        {
            return SetDCHU_Data(command, buffer, buffer.Length);
        }

        public byte[] GetAPPData(int page, int offset, int length)
        {
            byte[] buffer = new byte[length];
            ReadAppSettings(page, offset, length, ref buffer[0]);
            return buffer;
        }

        public int SetAPPData(int page, int offset, int length, byte[] buffer)
        {
            return WriteAppSettings(page, offset, length, ref buffer[0]);
        }

        // the EC version: text at 0x40 of the WMI 13 package (fan information)
        public string GetECVersion()
        {
            return Encoding.ASCII.GetString(GetWMIPackage(13), 0x40, 16).TrimEnd('\0');
        }
    }
}
