namespace FanSpeedSetting.Common
{
    /* The fans through the firmware (Global.insyde):
       WMI 13 package (fan information): [0x10] fan count, [0x11] bit 0 custom fan tables supported,
         from 0x20 the EC's default table of each fan (CPU, GPU1, GPU2), 8 bytes: T1..T4 (°C), D1..D4 (%).
       WMI 14: the custom fan tables for the EC, 8 bytes a fan as above.
       WMI 15 package (fan status): 8 bytes a fan: [0] temperature, [2..3] tachometer count, [4] duty (0-255).
       WMI 121: a fan setting for the EC: [0] 1 mode, 2 offset, 3 anti-dust run; [1] its value.
       App settings page 4: [5] fan mode, [6] fan offset, [9] anti-dust on resume, [10] its days,
         [11] its hour, [12] anti-dust running, from 16 the custom fan tables (8 bytes a fan). */
    public class FAN
    {
        public Global.FanArgs Fan_CPU;
        public Global.FanArgs Fan_GPU1;
        public Global.FanArgs Fan_GPU2;

        public int FanCount;
        public bool SupportCustomFan;
        public int FanMode;
        public int FanOffset;
        public int CurrentSituationalMode;

        public int FanAPPVersion_Major;
        public int FanAPPVersion_Minor;
        public int FanAPPVersion_Build;
        public int FanAPPVersion_Revision;

        public int AntiDust_RunStatus;
        public int AntiDust_S_Resume;
        public int AntiDust_S_Day;
        public int AntiDust_S_Hour;

        public void Read_FanInfo()
        {
            byte[] info = Global.insyde.GetWMIPackage(13);
            FanCount = info[0x10];
            SupportCustomFan = (info[0x11] & 1) == 1;

            byte[] page = Global.insyde.GetAPPData(4, 0, 40);
            FanMode = page[5];
            FanOffset = page[6];
            AntiDust_S_Resume = page[9];
            AntiDust_S_Day = page[10];
            AntiDust_S_Hour = page[11];
            AntiDust_RunStatus = page[12];
            ReadTable(page, 16, ref Fan_CPU);
            ReadTable(page, 24, ref Fan_GPU1);
            ReadTable(page, 32, ref Fan_GPU2);
            WMI13_LoadDefault();
        }

        static void ReadTable(byte[] buf, int at, ref Global.FanArgs fan)
        {
            fan.T1 = buf[at];
            fan.T2 = buf[at + 1];
            fan.T3 = buf[at + 2];
            fan.T4 = buf[at + 3];
            fan.D1 = buf[at + 4];
            fan.D2 = buf[at + 5];
            fan.D3 = buf[at + 6];
            fan.D4 = buf[at + 7];
        }

        static void WriteTable(byte[] buf, int at, Global.FanArgs fan)
        {
            buf[at] = fan.T1;
            buf[at + 1] = fan.T2;
            buf[at + 2] = fan.T3;
            buf[at + 3] = fan.T4;
            buf[at + 4] = fan.D1;
            buf[at + 5] = fan.D2;
            buf[at + 6] = fan.D3;
            buf[at + 7] = fan.D4;
        }

        static void ReadDefault(byte[] buf, int at, ref Global.FanArgs fan)
        {
            fan.T2_Default = buf[at + 1];
            fan.T3_Default = buf[at + 2];
            fan.D2_Default = buf[at + 5];
            fan.D3_Default = buf[at + 6];
        }

        // the EC's default tables: the points a reset puts back
        public void WMI13_LoadDefault()
        {
            byte[] info = Global.insyde.GetWMIPackage(13);
            ReadDefault(info, 0x20, ref Fan_CPU);
            ReadDefault(info, 0x28, ref Fan_GPU1);
            ReadDefault(info, 0x30, ref Fan_GPU2);
        }

        // the EC's default tables as the fan tables
        public void Read_WMI13()
        {
            byte[] info = Global.insyde.GetWMIPackage(13);
            ReadTable(info, 0x20, ref Fan_CPU);
            ReadTable(info, 0x28, ref Fan_GPU1);
            ReadTable(info, 0x30, ref Fan_GPU2);
        }

        // the fan tables to the EC, kept in the app settings for the next start
        public void Write_WMI14()
        {
            byte[] tables = new byte[24];
            WriteTable(tables, 0, Fan_CPU);
            WriteTable(tables, 8, Fan_GPU1);
            WriteTable(tables, 16, Fan_GPU2);
            Global.insyde.SetWMIPackage(14, tables);
            Global.insyde.SetAPPData(4, 16, tables.Length, tables);
        }

        public void Read_FanSpeed()
        {
            byte[] status = Global.insyde.GetWMIPackage(15);
            ReadSpeed(status, 0, ref Fan_CPU);
            ReadSpeed(status, 8, ref Fan_GPU1);
            ReadSpeed(status, 16, ref Fan_GPU2);
        }

        static void ReadSpeed(byte[] buf, int at, ref Global.FanArgs fan)
        {
            fan.remote = buf[at];
            fan.rpm = buf[at + 2] | buf[at + 3] << 8;
            fan.duty = buf[at + 4];
        }

        void SetEC(int function, int value, int offset)
        {
            Global.insyde.SetWMIPackage(121, new byte[] { (byte)function, (byte)value });
            Global.insyde.SetAPPData(4, offset, 1, new byte[] { (byte)value });
        }

        public void SetFanMode(int mode)
        {
            FanMode = mode;
            SetEC(1, mode, 5);
        }

        public void SetFanOffset(int offset)
        {
            FanOffset = offset;
            SetEC(2, offset, 6);
        }

        public void Read_AntiDust_Status()
        {
            AntiDust_RunStatus = Global.insyde.GetAPPData(4, 12, 1)[0];
        }

        public void RunAntiDustMode()
        {
            AntiDust_RunStatus = 1;
            SetEC(3, 1, 12);
        }

        public void AntiDust_Done()
        {
            AntiDust_RunStatus = 0;
            SetEC(3, 0, 12);
        }

        public void SetAntiDust_Scheduler(int resume, int day, int hour)
        {
            AntiDust_S_Resume = resume;
            AntiDust_S_Day = day;
            AntiDust_S_Hour = hour;
            Global.insyde.SetAPPData(4, 9, 3, new byte[] { (byte)resume, (byte)day, (byte)hour });
        }
    }
}
