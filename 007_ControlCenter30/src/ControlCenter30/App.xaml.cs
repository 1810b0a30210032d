/*
 * Starts the control center: it exits if another copy is running, collects feature flags from
 * firmware through DCHU calls and the app-settings pages, and turns them into the static
 * SupportArray and AppCount. It then either shows Page1 or only a message box. The startup order
 * matters, because GetWMIFlag command 16 reads isFA30Installed, kb_type and
 * Global.SupportBIT.CPUOC, which earlier steps set. Init_WMI chooses a feature-table parser by the
 * version stored in page 7. The static helpers at the end read and write single bytes of
 * app-settings page 1 for power modes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;


namespace ControlCenter30
{
    public partial class App : Application
    {
        /// <summary>
        /// Holds one 0/1 entry per feature slot, filled in a fixed order by GetWMIFlag command 16;
        /// each feature is identified by its index position, not by its value.
        /// </summary>
        public static System.Collections.ArrayList SupportArray = new System.Collections.ArrayList();

        /// <summary>
        /// Counts enabled features across command-16 passes; a count of zero at the end of startup
        /// shows only the message box instead of Page1.
        /// </summary>
        static int AppCount = 0;
        /// <summary>
        /// Low nibble of byte 0x0F of package 13; the values 0 and 4 keep the Item 4 slot at 0 in
        /// SupportArray.
        /// </summary>
        static int kb_type = 0;
        static bool isFA30Installed = false;
        /// <summary>
        /// Keeps the full 256-byte package 13 after GetWmi13andReturnKBType has run.
        /// </summary>
        private byte[] _wmi13 = null;
        public static int custom_id = 0;
        public static int garnelia_id = 0;
        const int PAGE_SIZE = 256;

        [DllImport("GetProductdll.dll", EntryPoint = "GetProductID_PCI")]
        public static extern int GetProductID_PCI();


        /// <summary>
        /// Every step before Init_WMI must stay ahead of it, because command 16 reads
        /// isFA30Installed and kb_type, which are set here; reordering changes which features are
        /// counted.
        /// </summary>
        private void App_Startup(object sender, StartupEventArgs e)
        {
            CheckAppExistOrNot();

            CheckFA30Installed(); //付費版FA是否安裝，

            // Command 70 changes no state in GetWMIFlag; only the DCHU read and its log line take
            // effect.
            GetWMIFlag(70, DCHU.GetWMI(70));

            kb_type = GetWmi13andReturnKBType();

            custom_id = GetWmi17andReturnCustomID();

            garnelia_id = GetGARNELIA_ID();

            Init_WMI();

            SetAppVersion();

            // AppCount is final only after Init_WMI has applied command 16.
            if (AppCount == 0)
            {
                MessageBox.Show("OSD Only");
            }
            else
            {
                Page1 win = new Page1();
                win.Show();
                win.Topmost = false;

                // Records a launch flag of 1 at page 1 offset 7 once the window is up.
                SetCC30_APP_Launch(1);
            }
        }

        /// <summary>
        /// Sets isFA30Installed when any folder path under WindowsApps contains the given package
        /// name; nothing here clears the flag again.
        /// </summary>
        private bool CheckFA30Installed()
        {
            string[] dirs = Directory.GetDirectories(@"C:\Program Files\WindowsApps");
            foreach (string dir in dirs)
            {
                if (dir.Contains("BELDATRO.FlexiAccess"))
                    isFA30Installed = true;
            }
            return isFA30Installed;
        }

        void CheckAppExistOrNot()
        {
            // More than one process with this name means a copy is already running, so an upper
            // bound above 0 ends this process at once.
            String procName = Process.GetCurrentProcess().ProcessName;
            // get the list of all processes by that name
            Process[] processes = Process.GetProcessesByName(procName);
            // if processes > 1 , then app is already running - exit
            if (processes.GetUpperBound(0) > 0) Environment.Exit(Environment.ExitCode);
        }

        private void SetAppVersion()
        {
            int Ver_Major = 1;
            int Ver_Minor = 7;
            int Ver_interim = 0;
            int Ver_Revision = 0;

            // Set AMI_Secure_Page 0 Offset 4 = Ver_Major
            byte[] temp = BitConverter.GetBytes(Ver_Major);
            DCHU.WriteAppSettings(0, 4, 1, ref temp[0]);

            // Set AMI_Secure_Page 0 Offset 5 = Ver_Minor
            temp = BitConverter.GetBytes(Ver_Minor);
            DCHU.WriteAppSettings(0, 5, 1, ref temp[0]);

            // Set AMI_Secure_Page 0 Offset 6 = Ver_interim
            temp = BitConverter.GetBytes(Ver_interim);
            DCHU.WriteAppSettings(0, 6, 1, ref temp[0]);

            // Set AMI_Secure_Page 0 Offset 7 = Ver_Revision
            temp = BitConverter.GetBytes(Ver_Revision);
            DCHU.WriteAppSettings(0, 7, 1, ref temp[0]);
        }

        /// <summary>
        /// Sends only the low byte of value and returns 1 whatever the write returns.
        /// </summary>
        public int SetCC30_APP_Launch(int value)
        {
            int page = 1;
            int offset = 7;
            Byte[] temp = BitConverter.GetBytes(value);
            int len = 1;
            DCHU.WriteAppSettings(page, offset, len, temp);

            return 1;
        }

        private int GetWmi13andReturnKBType()
        {
            _wmi13 = new Byte[PAGE_SIZE];

            // Get 256 bytes package 
            DCHU.GetDCHU_Data(13, ref _wmi13[0]);

            // Example: if byte 0x0F of the package is 0x3A, the mask keeps 0xA, so kb_type becomes
            // 10.
            return _wmi13[0x0F] & 0xF;
        }

        private int GetWmi17andReturnCustomID()
        {
            // Get 256 bytes package 
            Byte[] _package = DCHU.GetWMIPackage(17);
        
            // Returns byte 2 of package 17; if the native call throws, GetWMIPackage returns a
            // zeroed buffer and this returns 0.
            return _package[2];
        }


        private static int GetWmi122Bit23()
        {
            int last_CCBIOS_id = 0;

            DCHU.GetDCHU_Data(122, ref last_CCBIOS_id);
            // Mask 0x00800000 is bit 23, the same bit that GetWMIFlag command 122 tests.
            if ((last_CCBIOS_id & 0x00800000) == 0x00800000)
                return 1;
            else
                return 0;

        }

        /// <summary>
        /// Applies one command's flag word to shared state: commands 122 and 96 set
        /// Global.SupportBIT bits, command 16 rebuilds SupportArray and adds to AppCount, and any
        /// other command does nothing.
        /// </summary>
        public static void GetWMIFlag(int command, int WMI_Data)
        {
            switch (command)
            {
                case 70:
                    break;
                case 16:
                    // Rebuilds the ten-entry list from scratch; example: WMI_Data 0x21 sets bits 0
                    // and 5, giving [1,0,0,0,0,1,0,0,0,0] and adding 2 to AppCount.
                    SupportArray.Clear();

                    //Item 1
	                if((WMI_Data & 0x1) == 0x1) {
                        SupportArray.Add(1);
                        AppCount++;
                    }
                    else  SupportArray.Add(0);

                    //Item 2
                    if((WMI_Data & 0x2) == 0x2) {
                        SupportArray.Add(1);
                        AppCount++;
                    }
                    else  SupportArray.Add(0);

                    //Item 3 Hotkey Settings
                    if ((WMI_Data & 0x4) == 0x4 && isFA30Installed) {
                        // This slot also needs isFA30Installed, so CheckFA30Installed must run
                        // before command 16.
                        SupportArray.Add(1);
                        AppCount++;
                    }
                    else  SupportArray.Add(0);

                    //Item 4
                    if((WMI_Data & 0x8) == 0x8 || (WMI_Data & 0x10) == 0x10) { // Support RGB or WhitBalance
                        // Item 4 always fills two slots so that later indexes stay fixed; the
                        // first is always 0, and the second is 1 only when bit 3 or bit 4 is set
                        // and kb_type is neither 0 nor 4.
                        if(kb_type==0 || kb_type==4) {
                            SupportArray.Add(0);
                            SupportArray.Add(0);
                        }
                        else {
                            SupportArray.Add(0);
                            SupportArray.Add(1);
                            AppCount++;
                        }

                    }
                    else {
                        SupportArray.Add (0);
                        SupportArray.Add (0);
                    }

                    //Item 5
                    if((WMI_Data & 0x20) == 0x20) {
                        SupportArray.Add(1);
                        AppCount++;
                    }
                    else  SupportArray.Add(0);

                    //Advanced BIOS Settings
                    if (((WMI_Data & 0x40) == 0x40) && Global.SupportBIT.CPUOC)
                    {
                        // Depends on CPUOC, so command 122 must be applied before command 16, as
                        // both BIOSSpecialFeature paths do.
                        SupportArray.Add(1);
                        AppCount++;
                    }
                    else  SupportArray.Add(0);

                    //Item 6 System Check Settings
                    if((WMI_Data & 0x80) == 0x80) {
                        SupportArray.Add(1);
                        AppCount++;
                    }
                    else  SupportArray.Add(0);

                    //Item 7 Battery Calibration Utility
                    if ((WMI_Data & 0x100) == 0x100) {
                        SupportArray.Add(1);
                        AppCount++;
                    }
                    else  SupportArray.Add(0);

                    //Item 8 TurboBoost
                    if ((WMI_Data & 0x200) == 0x200) {
                        SupportArray.Add(1);
                        AppCount++;
                    }
                    else  SupportArray.Add(0);

                    break;
                case 122:
                    // A word such as 0x00800000 has bit 23 set and turns CPUOC on; nothing here
                    // turns it off again.
                    if ((WMI_Data >> 23 & 0x1) == 1)
                        Global.SupportBIT.CPUOC = true;
                    break;
                case 96:
                    // Bits 12 and 13 set DTT and AMD_ManualMode; for example, 0x3000 sets both.
                    if ((WMI_Data >> 12 & 0x1) == 1)
                        Global.SupportBIT.DTT = true;
                    if ((WMI_Data >> 13 & 0x1) == 1)
                        Global.SupportBIT.AMD_ManualMode = true;

                    break;
                default:
                    break;
                }
        }

        /// <summary>
        /// Reads one byte from page 1 offset 1; the buffer starts at zero, and the byte is returned
        /// whatever the native result code is.
        /// </summary>
        public static int GetPowerMode()
        {
            int len = 1;
            byte[] temp = new byte[len];
            int page = 1;
            int offset_mode = 1;
            int result = DCHU.ReadAppSettings(page, offset_mode, len, ref temp[0]);
            return temp[0];
        }

        /// <summary>
        /// Stores the low byte of mode at page 1 offset 30, the byte that GetPreviousPowerMode
        /// reads back.
        /// </summary>
        public static void SetPreviousPowerMode(int mode)
        {
            Byte[] temp = BitConverter.GetBytes(mode);
            DCHU.WriteAppSettings(1, 30, 1, ref temp[0]);
        }

        public static int GetPreviousPowerMode()
        {
            int len = 1;
            byte[] temp = new byte[len];
            int offset_mode = 30;
            int page = 1;
            int result = DCHU.ReadAppSettings(page, offset_mode, len, ref temp[0]);
            return temp[0];
        }

        public static int GetGARNELIA_ID()
        {
            int len = 2;
            byte[] temp = new byte[len];
            int offset = 0;
            int page = 0;
            int result = DCHU.ReadAppSettings(page, offset, len, ref temp[0]);
            // The two bytes are read big-endian: {0x01, 0x02} gives 0x0102, which is 258.
            return (temp[0] << 8) + temp[1];
        }

        public static void Init_WMI()
        {
            // The first two bytes of page 7 form a big-endian version; 0x0100 selects the v1.0
            // parser, while 0x0000 or any unknown value falls back to v0.0.
            byte[] BIOSFeature = DCHU.ReadAppSettings(7, 0, PAGE_SIZE);
            int BIOSSpecialFeature_version = (BIOSFeature[0] << 8) + BIOSFeature[1];

            switch (BIOSSpecialFeature_version)
            {
                case 0x0000:
                    BIOSSpecialFeature_v0_0(BIOSFeature);
                    break;
                case 0x0100:
                    BIOSSpecialFeature_v1_0(BIOSFeature);
                    break;
                default:
                    BIOSSpecialFeature_v0_0(BIOSFeature);
                    break;
            }
        }
               
        /// <summary>
        /// Ignores the buffer and queries commands 122, 16 and 96 directly, in that order, so CPUOC
        /// is known before SupportArray is built.
        /// </summary>
        static void BIOSSpecialFeature_v0_0(byte[] BIOSFeature)
        {
            GetWMIFlag(122, DCHU.GetWMI(122));
            GetWMIFlag(16, DCHU.GetWMI(16));
            GetWMIFlag(96, DCHU.GetWMI(96));
        }

        static void BIOSSpecialFeature_v1_0(byte[] BIOSFeature)
        {
            // Bytes 2 to 5 form a little-endian word: 00 00 80 00 gives 0x00800000, which sets
            // CPUOC through command 122.
            int WMI122Data = (BIOSFeature[5] << 24) + (BIOSFeature[4] << 16) + (BIOSFeature[3] << 8) + BIOSFeature[2];
            int WMI96Data  = (BIOSFeature[9] << 24) + (BIOSFeature[8] << 16) + (BIOSFeature[7] << 8) + BIOSFeature[6];
            // These words are two bytes each, little-endian, from bytes 10-11 and 13-14; byte 12
            // is not read.
            int WMI21Data = (BIOSFeature[11] << 8) + BIOSFeature[10];
            int WMI34Data = (BIOSFeature[14] << 8) + BIOSFeature[13];

            // Keeps the v0.0 order, with 122 before 16, so the Advanced BIOS slot sees CPUOC.
            GetWMIFlag(122, WMI122Data); //SupportBIT.CPUOC
            GetWMIFlag(16 , WMI34Data );
            GetWMIFlag(96 , WMI21Data ); //SupportBIT.DTT

            //TurboFan
            if (((BIOSFeature[16] >> 4) & 0x1) == 1) Global.SupportBIT.TurboFan = true;

            //PowerModeBit         
            if (((BIOSFeature[17] & 0x0F) != 0))
            {
                // Any of the low four bits of byte 17 marks power-mode support, and each bit then
                // enables one mode; for example, 0x05 enables Quite and Performance.
                Global.SupportBIT.PowerModeBit = true;
                
                if (((BIOSFeature[17] >> 0) & 0x1) == 1) Global.SupportBIT.PowerModeBit_Quite        = true;
                if (((BIOSFeature[17] >> 1) & 0x1) == 1) Global.SupportBIT.PowerModeBit_PowerSaving  = true;
                if (((BIOSFeature[17] >> 2) & 0x1) == 1) Global.SupportBIT.PowerModeBit_Performance  = true;
                if (((BIOSFeature[17] >> 3) & 0x1) == 1) Global.SupportBIT.PowerModeBit_Entertainment= true;
            }
            // The high nibble is copied whatever the low nibble holds; byte 0x25 gives a UI ID of
            // 2.
            Global.SupportBIT.PowerModeUI_ID = (BIOSFeature[17] >> 4) & 0x0F;
        }
    }
}
