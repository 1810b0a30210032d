/*
 * Command-line utility that applies one hardware workaround per run, chosen by a keyword in the
 * first argument. Most workarounds enumerate every device through SetupAPI, filter by setup class
 * GUID and hardware ID, then restart the first matching device: by a disable/enable property
 * change, by removal, or by cycling it with the configuration manager. Two workarounds write power
 * settings into the registry. One spins two file-writing loops without end. Progress and unknown
 * keywords are reported through DebugLog to the Windows event log, and a fixer that hits an
 * exception returns quietly, so a failed fix leaves no trace beyond the missing log line.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Threading;
using System.Diagnostics;
using Microsoft.Win32;

namespace CC30Workaround
{
    /// <summary>
    /// Static entry class. All state is the keyword field and the class GUID fields, and every
    /// workaround runs on the main thread except the extra loop that SetCPULoading starts.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// DeviceManager workaround
        /// </summary>
        /// 
        #region Pinvokes

        // Constants.
        private const uint DIGCF_DEFAULT = 0x00000001;  // only valid with DIGCF_DEVICEINTERFACE
        private const uint DIGCF_PRESENT = 0x00000002;
        private const uint DIGCF_ALLCLASSES = 0x00000004;
        private const uint DIGCF_PROFILE = 0x00000008;
        /// <summary>
        /// The enumerations here pass DIGCF_ALLCLASSES alone, without DIGCF_PRESENT, so the lists
        /// also hold devices that are not currently present.
        /// </summary>
        private const uint DIGCF_DEVICEINTERFACE = 0x00000010;
        /// <summary>
        /// Returned by the property query when a device has no value for the requested property;
        /// GetStringPropertyForDevice turns it into null instead of throwing.
        /// </summary>
        private const uint ERROR_INVALID_DATA = 0x0000000D;
        /// <summary>
        /// Last-error value that ends each enumeration loop once the member index runs past the
        /// last device in the set.
        /// </summary>
        private const uint ERROR_NO_MORE_ITEMS = 0x00000103;
        private const uint ERROR_ELEMENT_NOT_FOUND = 0x00000490;
        /// <summary>
        /// Install function written into the class-install header so that SetupDiChangeState
        /// applies the StateChange held in SP_PROPCHANGE_PARAMS.
        /// </summary>
        private const UInt32 DIF_PROPERTYCHANGE = 0x00000012;
        private const int CR_SUCCESS = (0x00000000);
        private const Int32 DeviceFailed = 0;
        private const Int32 DeviceDisabled = 1;
        private const Int32 DeviceStopping = 2;
        private const Int32 DeviceRunning = 3;
        private const Int32 DeviceProblem = 4;
        //Flags
        private const int DN_HAS_PROBLEM = 0x00000400;
        private const int CM_PROB_DISABLED = 22;
        private const int DN_PRIVATE_PROBLEM = 0x00008000;
        private const int DN_STARTED = 8;
        /// <summary>
        /// Flag for CM_Locate_DevNode; with a null device ID, ScanForHardwareChanges gets the root
        /// device node.
        /// </summary>
        private const int CM_LOCATE_DEVNODE_NORMAL = 0x00000000;
        // Structure definitions.
        [StructLayout(LayoutKind.Sequential)]
        private struct SP_DEVINFO_DATA
        {
            /// <summary>
            /// Must be set to Marshal.SizeOf of this struct before the first SetupDiEnumDeviceInfo
            /// call, because SetupAPI checks it; each fixer sets it right after construction.
            /// </summary>
            public uint cbSize;     // size of structure
            public Guid classGuid;  // guid class belongs to
            /// <summary>
            /// Device instance handle that the CM_* calls take; the fixers pass it straight from
            /// the enumerated entry.
            /// </summary>
            public uint devInst;    // handle to device instance
            public IntPtr reserved; // reserved
        }

        /// <summary>
        /// Leading part of SP_PROPCHANGE_PARAMS. Its two UInt32 fields make Marshal.SizeOf 8, and
        /// that 8 goes in cbSize, not the size of the whole parameter block.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SP_CLASSINSTALL_HEADER
        {
            public UInt32 cbSize;
            public UInt32 InstallFunction;  // Will always be set to DIF_PROPERTYCHANGE.
        }

        /// <summary>
        /// Property-change request. The header comes first so the API finds cbSize and
        /// InstallFunction at the start. Its Marshal.SizeOf is 8 + 3 × 4 = 20 bytes, passed as
        /// ClassInstallParamsSize.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SP_PROPCHANGE_PARAMS
        {
            public SP_CLASSINSTALL_HEADER ClassInstallHeader;
            /// <summary>
            /// Set to Disable and then Enable by FixNH50Ax_HDA, reusing the same block between the
            /// two SetupDiChangeState calls.
            /// </summary>
            public UInt32 StateChange;  // value from StateChangeAction.
            public UInt32 Scope;        // value from Scopes.
            /// <summary>
            /// Zero with ConfigSpecific scope applies the change to the current hardware profile.
            /// </summary>
            public UInt32 HwProfile;    // hardware profile, generally zero.
        }


        /// <summary>
        /// Bit values for SP_PROPCHANGE_PARAMS.Scope; the HDA fix uses ConfigSpecific.
        /// </summary>
        [Flags]
        internal enum Scopes
        {
            Global = 1,
            ConfigSpecific = 2,
            ConfigGeneral = 4
        }

        /// <summary>
        /// Values for SP_PROPCHANGE_PARAMS.StateChange, cast to uint when stored.
        /// </summary>
        internal enum StateChangeAction
        {
            Enable = 1,
            Disable = 2,
            PropChange = 3,
            Start = 4,    // requires admin privileges
            Stop = 5    // requires admin privileges
        }
        /// <summary>
        /// Device registry property indices, cast to UInt32 for SetupDiGetDeviceRegistryPropertyW;
        /// the fixers read SPDRP_HARDWAREID.
        /// </summary>
        public enum SPDRP : int
        {
            SPDRP_DEVICEDESC = 0,
            SPDRP_HARDWAREID = 1,
            SPDRP_COMPATIBLEIDS = 2,
            SPDRP_UNUSED0 = 3,
            SPDRP_SERVICE = 4,
            SPDRP_UNUSED1 = 5,
            SPDRP_UNUSED2 = 6,
            SPDRP_CLASS = 7,
            SPDRP_CLASSGUID = 8,
            SPDRP_DRIVER = 9,
            SPDRP_CONFIGFLAGS = 10,
            SPDRP_MFG = 11,
            SPDRP_FRIENDLYNAME = 12,
            SPDRP_LOCATION_INFORMATION = 13,
            SPDRP_PHYSICAL_DEVICE_OBJECT_NAME = 14,
            SPDRP_CAPABILITIES = 15,
            SPDRP_UI_NUMBER = 16,
            SPDRP_UPPERFILTERS = 17,
            SPDRP_LOWERFILTERS = 18,
            SPDRP_BUSTYPEGUID = 19,
            SPDRP_LEGACYBUSTYPE = 20,
            SPDRP_BUSNUMBER = 21,
            SPDRP_ENUMERATOR_NAME = 22,
            SPDRP_SECURITY = 23,
            SPDRP_SECURITY_SDS = 24,
            SPDRP_DEVTYPE = 25,
            SPDRP_EXCLUSIVE = 26,
            SPDRP_CHARACTERISTICS = 27,
            SPDRP_ADDRESS = 28,
            SPDRP_UI_NUMBER_DESC_FORMAT = 29,
            SPDRP_DEVICE_POWER_DATA = 30,
            SPDRP_REMOVAL_POLICY = 31,
            SPDRP_REMOVAL_POLICY_HW_DEFAULT = 32,
            SPDRP_REMOVAL_POLICY_OVERRIDE = 33,
            SPDRP_INSTALL_STATE = 34,
            SPDRP_LOCATION_PATHS = 35
        }

        /// <summary>
        /// Fills deviceInfoData for the device at memberIndex. The fixers ignore the bool result
        /// and instead test the last Win32 error for ERROR_NO_MORE_ITEMS.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiEnumDeviceInfo(IntPtr deviceInfoSet, uint memberIndex, out SP_DEVINFO_DATA deviceInfoData);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiDestroyDeviceInfoList(IntPtr handle);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiSetClassInstallParams(IntPtr deviceInfoSet, [In] ref SP_DEVINFO_DATA deviceInfoData, [In] ref SP_PROPCHANGE_PARAMS classInstallParams, uint ClassInstallParamsSize);

        /// <summary>
        /// Wide-character variant. With DIGCF_ALLCLASSES the ClassGuid argument is ignored, so the
        /// callers pass Guid.Empty by reference.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern IntPtr SetupDiGetClassDevsW([In] ref Guid ClassGuid, [MarshalAs(UnmanagedType.LPWStr)] string Enumerator, IntPtr parent, UInt32 flags);

        /// <summary>
        /// Carries out the class install request already stored on the device, which is why the HDA
        /// fix calls SetupDiSetClassInstallParams first each time.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiChangeState(IntPtr deviceInfoSet, [In] ref SP_DEVINFO_DATA deviceInfoData);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiRemoveDevice(IntPtr deviceInfoSet, [In] ref SP_DEVINFO_DATA deviceInfoData);


        /// <summary>
        /// Writes up to PropertyBufferSize bytes into PropertyBuffer and reports the needed byte
        /// count in RequiredSize, which GetStringPropertyForDevice then uses as the copy length.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiGetDeviceRegistryPropertyW(IntPtr DeviceInfoSet, [In] ref SP_DEVINFO_DATA DeviceInfoData, UInt32 Property, out UInt32 PropertyRegDataType, IntPtr PropertyBuffer, UInt32 PropertyBufferSize, [In, Out] ref UInt32 RequiredSize);


        /// <summary>
        /// Returns CR_SUCCESS (0) on success and fills status flags such as DN_HAS_PROBLEM plus a
        /// problem code for the device node.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern int CM_Get_DevNode_Status(ref int pulStatus, ref int pulProblemNumber, UInt32 dnDevInst, int ulFlags);

        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public int dwData;
            public int cbData;
            public uint lpData;
        }

        [DllImport("User32.dll")]
        private static extern int SendMessage(
            int hWnd,      // handle to destination window 
            int Msg,       // message 
            int wParam,    // first message parameter 
            ref COPYDATASTRUCT lParam // second message parameter 
            );

        [DllImport("user32.dll")]
        private static extern int FindWindow(string lpClassName, string lpWindowName);

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        public static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retStr, int bufferSize, string filePath);

        [DllImport("DataAddress.dll")]
        private static extern uint DataAddress(IntPtr data1);

        /// <summary>
        /// Resolves a device instance ID to a node handle; null gives the root node.
        /// </summary>
        [DllImport("cfgmgr32.dll")]
        public static extern uint CM_Locate_DevNode(ref UInt32 DevInst, string pDeviceID, UInt32 Flags);   /// Instance or NULL

        /// <summary>
        /// ScanForHardwareChanges calls this on the root node to re-enumerate the device tree.
        /// </summary>
        [DllImport("cfgmgr32.dll", SetLastError = true)]         /// Use _Ex for specific machine
        public static extern uint CM_Reenumerate_DevNode(UInt32 DevInst, UInt32 Flags);

        /// <summary>
        /// Disable and enable of a node by instance handle; the fixers that use this pair wait
        /// between the two calls and do not examine the results.
        /// </summary>
        [DllImport("CfgMgr32.dll", SetLastError = true)]          /// CM_DISABLE_...
        public static extern int CM_Disable_DevNode(UInt32 dnDevInst, UInt32 ulFlags);

        [DllImport("CfgMgr32.dll", SetLastError = true)]
        public static extern int CM_Enable_DevNode(UInt32 dnDevInst, UInt32 ulFlags);

        [DllImport("Setupapi", CharSet = CharSet.Auto, SetLastError = true)]
        static extern IntPtr SetupDiOpenDevRegKey(
            IntPtr hDeviceInfoSet,
            ref SP_DEVINFO_DATA deviceInfoData,
            UInt32 scope,
            UInt32 hwProfile,
            UInt32 parameterRegistryValueKind,
            UInt32 samDesired
        );
        [DllImport("advapi32.dll", EntryPoint = "RegQueryValueExW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int RegQueryValueEx(
            IntPtr hKey,
            string lpValueName,
            int lpReserved,
            out uint lpType,
            byte[] lpData,
            ref uint lpcbData
        );

        [DllImport("advapi32.dll", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int RegCloseKey(
            IntPtr hKey
        );
        private enum SetupUOInfFlags : uint
        {
            NONE = 0x00000000,
            SUOI_FORCEDELETE = 0x00000001
        }

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupUninstallOEMInf(
          string InfFileName,
          SetupUOInfFlags Flags,
          IntPtr Reserved
        );
        #endregion

        #region Device Instance guids
        /// <summary>
        /// Setup class GUIDs compared with SP_DEVINFO_DATA.classGuid so that only devices in the
        /// wanted class have their hardware ID read. The fixers compare against SystemGuid, USB,
        /// MTD, SCSIAdapter and Mouse.
        /// </summary>
        static private Guid ComPort = new Guid("4d36e978-e325-11ce-bfc1-08002be10318");
        static private Guid USB = new Guid("36fc9e60-c465-11cf-8056-444553540000");
        static private Guid Sensor = new Guid("5175d334-c371-4806-b3ba-71fd53c9258d");
        static private Guid Net = new Guid("4D36E972-E325-11CE-BFC1-08002BE10318");
        static private Guid CDROM = new Guid("4D36E965-E325-11CE-BFC1-08002BE10318");
        static private Guid DiskDrive = new Guid("4D36E967-E325-11CE-BFC1-08002BE10318");
        static private Guid Display = new Guid("4D36E968-E325-11CE-BFC1-08002BE10318");
        static private Guid FDC = new Guid("4D36E969-E325-11CE-BFC1-08002BE10318");
        static private Guid FloppyDisk = new Guid("4D36E980-E325-11CE-BFC1-08002BE10318");
        static private Guid HDC = new Guid("4D36E96A-E325-11CE-BFC1-08002BE10318");
        static private Guid HIDClass = new Guid("745A17A0-74D3-11D0-B6FE-00A0C90F57DA");
        static private Guid IEEE1394 = new Guid("6BDD1FC1-810F-11D0-BEC7-08002BE2092F");
        static private Guid Image = new Guid("6BDD1FC6-810F-11D0-BEC7-08002BE2092F");
        static private Guid Keyboard = new Guid("4D36E96B-E325-11CE-BFC1-08002BE10318");
        static private Guid Modem = new Guid("4D36E96D-E325-11CE-BFC1-08002BE10318");
        static private Guid Mouse = new Guid("4D36E96F-E325-11CE-BFC1-08002BE10318");
        static private Guid Media = new Guid("4D36E96C-E325-11CE-BFC1-08002BE10318");
        /// <summary>
        /// Guid parsing ignores case, so this value equals ComPort.
        /// </summary>
        static private Guid Ports = new Guid("4D36E978-E325-11CE-BFC1-08002BE10318");
        static private Guid SCSIAdapter = new Guid("4D36E97B-E325-11CE-BFC1-08002BE10318");
        static private Guid SystemGuid = new Guid("4D36E97D-E325-11CE-BFC1-08002BE10318");
        static private Guid MTD = new Guid("4D36E970-E325-11CE-BFC1-08002BE10318");
        #endregion
        /// <summary>
        /// Holds the keyword from the first argument; it stays empty when there are no arguments,
        /// which makes ExecWorkaround log an unknown function.
        /// </summary>
        public static string workaroundFunction = "";

        /// <summary>
        /// Only args[0] is read; further arguments are ignored.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length != 0)
            {
                workaroundFunction = args[0];
            }
            ExecWorkaround(workaroundFunction);
        }

        /// <summary>
        /// Lowercases the keyword and tests substrings in a fixed order, and the first hit wins.
        /// For example "XRCFH" lowercases to "xrcfh", matches "rc" first, and runs only the
        /// card-reader branch, never "fh". An empty string matches nothing and ends in the
        /// unknown-function log.
        /// </summary>
        public static void ExecWorkaround(string function)
        {
            // Each test calls ToLower again, so the comparison does not depend on the letter case
            // of the argument.
            if (function.ToLower().Contains("utp"))
            {
                UncheckFingerPrintReaderSavePower();
            }
            else if (function.ToLower().Contains("dlp"))
            {
                DisableNetworkPowerSavingMode();
            }
            else if (function.ToLower().Contains("rc"))
            {
                // Cycles the card reader, waits 3 s, then re-enumerates the tree. The logs are
                // written after each step whether or not a matching device was found.
                FixNLxxRU_CardReader_DisableEnable();
                DebugLog("CC30workaround, CardReader_DisableEnable");
                Thread.Sleep(3000);
                ScanForHardwareChanges();
                DebugLog("CC30workaround, ScanForHardwareChanges");
            }
            else if (function.ToLower().Contains("fh"))
            {
                // Runs the HDA fix, then the USB fix, waits 1 s, and then cycles the other USB
                // controller. Each of these returns on its own, so one failing does not stop the
                // next.
                FixNH50Ax_HDA();
                FixNH50Ax_USB31();
                Thread.Sleep(1000);
                FixNH50ADS_USB31();
                DebugLog("CC30workaround, Fix HDA");
            }
            else if (function.ToLower().Contains("fpm"))
            {
                // Cycles the touch pad, waits 2 s, then asks the tree to re-enumerate.
                FixNHxxEREP_PS2Mouse_DisableEnable();
                Thread.Sleep(2000);
                ScanForHardwareChanges();
                DebugLog("CC30workaround, fix PS2 Mouse");
            }
            else if (function.ToLower().Contains("cpu_load"))
            {
                SetCPULoading();
            }
            else
            {
                // Reached when no keyword is found, including a run with no arguments.
                DebugLog("CC30workaround, Unknown function=" + function);
            }
        }
        /// <summary>
        /// Writes one information entry to the "OutLog" log under the "PowerBIOSServer_Out" source.
        /// When the source is not yet registered, WriteEntry tries to register it, which needs the
        /// rights to do so.
        /// </summary>
        public static void DebugLog(string log)
        {
            // A new EventLog instance is created on each call; nothing is cached between calls.
            EventLog el = new EventLog();
            el.Source = "PowerBIOSServer_Out";
            el.Log = "OutLog";
            el.WriteEntry(log);
        }
        /// <summary>
        /// Sets PowerSavingMode to the string "0" on every subkey of the network class key that
        /// already has that value. Subkeys without the value are left alone.
        /// </summary>
        private static void DisableNetworkPowerSavingMode()
        {
            //HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Class\{4d36e972-e325-11ce-bfc1-08002be10318}
            string basePath = "SYSTEM\\CurrentControlSet\\Control\\Class\\{4d36e972-e325-11ce-bfc1-08002be10318}";
            string adapterPath = null;
            RegistryKey HKLM = Registry.LocalMachine;
            // Opened writable, though the writes below go through Registry.SetValue with a full
            // path.
            RegistryKey classKey = HKLM.OpenSubKey(basePath, true);
            RegistryKey adapterKey = null;
            // Each subkey name is opened read-only and checked for the PowerSavingMode value.
            string[] adapterNames = classKey.GetSubKeyNames();

            foreach (string K in adapterNames)
            {
                adapterKey = classKey.OpenSubKey(K);
                // A missing value gives null, so only adapters that already expose this setting
                // are changed.
                if (adapterKey.GetValue("PowerSavingMode") != null)
                {
                    // RegistryKey.ToString returns the full key name starting with the hive, such
                    // as "HKEY_LOCAL_MACHINE\SYSTEM\...", which is the form Registry.SetValue
                    // expects.
                    adapterPath = adapterKey.ToString();
                    // Passing a string stores a REG_SZ "0". The fixed log line is written once for
                    // each matching subkey.
                    Registry.SetValue(adapterPath, "PowerSavingMode", "0");
                    DebugLog("CC30workaround, Disable Realtek PCIe GBE Family Controller, PowerSavingMode=0");
                }
            }
        }

        /// <summary>
        /// Sets IdleInWorkingState to 0 under one fixed device instance path. If that key does not
        /// exist, nothing is written and nothing is logged.
        /// </summary>
        private static void UncheckFingerPrintReaderSavePower()
        {
            string basePath = "SYSTEM\\CurrentControlSet\\Enum\\USB\\VID_04F3&PID_0C63\\5&2698d51a&0&5\\Device Parameters\\WDF";
            RegistryKey key = Registry.LocalMachine;
            // Opened writable so that SetValue can succeed; null here means the device instance
            // key is absent.
            key = key.OpenSubKey(basePath, true);
            if (key != null)
            {
                // An int argument is stored as REG_DWORD 0.
                key.SetValue("IdleInWorkingState", 0);
                DebugLog("CC30workaround, UncheckFingerPrintReaderSavePower, IdleInWorkingState=0");
                key.Close();
            }
        }
        /// <summary>
        /// Throws when the error code is nonzero. A lasterror of -1 reads Marshal.GetLastWin32Error
        /// instead, so it must follow straight after the P/Invoke it checks. For example,
        /// CheckError("x", 13) throws "Error disabling hardware device (Code 13): x" whatever the
        /// operation was.
        /// </summary>
        private static void CheckError(string message, int lasterror = -1)
        {
            //Get error number
            int num = (lasterror == -1) ? Marshal.GetLastWin32Error() : lasterror;

            //ERROR_SUCCESS = 0
            if (num != 0)
                throw new ApplicationException(string.Format("Error disabling hardware device (Code {0}): {1}", num, message));
        }

        /// <summary>
        /// Reads a device registry property as UTF-16 text. It returns null when the device lacks
        /// the property and throws through CheckError on any other nonzero error. For hardware IDs
        /// the text is a multi-string, so the embedded NUL separators stay in the result and
        /// Contains can match any one of the IDs.
        /// </summary>
        private static string GetStringPropertyForDevice(IntPtr info, SP_DEVINFO_DATA devdata, UInt32 propId)
        {
            UInt32 propy;
            IntPtr buffer = IntPtr.Zero;
            try
            {
                // Fixed 512-byte unmanaged buffer, freed in the finally block however the method
                // exits.
                UInt32 length = 512;
                buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal((int)length);
                UInt32 size = 0;
                // The bool result is not used; the outcome is judged from the last Win32 error
                // read below.
                SetupDiGetDeviceRegistryPropertyW(info, ref devdata, propId, out propy, buffer, length, ref size);
                // The copy length is the byte count the API reported. For example, a size of 40
                // gives 40 bytes and decodes to 20 UTF-16 characters, NULs included.
                byte[] wcharBuffer = new byte[size];
                Marshal.Copy(buffer, wcharBuffer, 0, (int)size);
                // The error is read after Marshal.Copy; that copy is not a SetLastError P/Invoke,
                // so the value still belongs to the property query.
                int err = Marshal.GetLastWin32Error();
                // Unsupported property: the caller gets null and skips this device.
                if (err == ERROR_INVALID_DATA) return null; //Device does not support this property.
                CheckError("SetupDiGetDeviceProperty", err);
                // Encoding.Unicode decodes little-endian UTF-16, matching the W variant of the
                // query.
                return Encoding.Unicode.GetString(wcharBuffer);
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(buffer);
            }
        }
        /// <summary>
        /// Locates the root device node and asks for re-enumeration of the tree beneath it. Returns
        /// 0 on success, -1 when the root cannot be located, and -2 when re-enumeration fails. The
        /// callers ignore the result.
        /// </summary>
        public static int ScanForHardwareChanges()
        {
            // Output for CM_Locate_DevNode; it only holds a valid handle when cr is CR_SUCCESS.
            uint devRoot = 0;
            //locate device node
            uint cr = CM_Locate_DevNode(ref devRoot, null, CM_LOCATE_DEVNODE_NORMAL);
            if (cr != CR_SUCCESS) return -1;
            //re-enumerate
            cr = CM_Reenumerate_DevNode(devRoot, 0x00000004);
            // The second configuration manager result is checked separately so the caller can tell
            // which step failed.
            if (cr != CR_SUCCESS) return -2;
            //return success
            return 0;
        }

        /// <summary>
        /// Finds the first device of the system class whose hardware IDs contain one of two PCI
        /// IDs. If its node status shows DN_HAS_PROBLEM, it disables the device with a property
        /// change, waits 2 s, and enables it again. It returns after the first match whether or not
        /// a change was needed, and any exception ends the method silently.
        /// </summary>
        private static void FixNH50Ax_HDA()
        {
            //Stores hardware present on device
            Guid g = Guid.Empty;
            IntPtr info = IntPtr.Zero;
            try
            {
                //Enumerate all hardware devices
                info = SetupDiGetClassDevsW(ref g, null, IntPtr.Zero, DIGCF_ALLCLASSES);
                // With -1, CheckError reads the last error left by SetupDiGetClassDevsW, so
                // nothing may run between these two lines.
                CheckError("SetupDiGetClassDevs", -1);
                string devName;
                SP_DEVINFO_DATA devdata = new SP_DEVINFO_DATA();
                // Set before enumeration so the first SetupDiEnumDeviceInfo call accepts the
                // struct.
                devdata.cbSize = (UInt32)Marshal.SizeOf(devdata);
                //enumerate device list
                for (UInt32 i = 0; ; i++)
                {
                    // The index rises by one each pass, including after continue, until the
                    // enumeration reports ERROR_NO_MORE_ITEMS.
                    SetupDiEnumDeviceInfo(info, i, out devdata); //Enumerate the current device
                    // The loop relies only on this error code to stop, since the call's bool
                    // result is not checked.
                    if (Marshal.GetLastWin32Error() == ERROR_NO_MORE_ITEMS)
                    {
                        break; //Ended entire device list
                    }
                    else
                    {
                        devName = "";
                        // Cheap class filter, so the hardware ID property is read only for devices
                        // in this class.
                        if (devdata.classGuid == SystemGuid)
                        {
                            // Throws for read errors other than ERROR_INVALID_DATA; the outer
                            // catch then ends the whole method.
                            devName = GetStringPropertyForDevice(info, devdata, (UInt32)SPDRP.SPDRP_HARDWAREID);
                            // Null means the device has no hardware ID, so the search moves on to
                            // the next index.
                            if (devName != null)
                            {
                                //VEN_10DE&DEV_10F9 :Mit Standard Audio
                                if (devName.Contains("PCI\\VEN_10DE&DEV_1AEB") || devName.Contains("PCI\\VEN_10DE&DEV_10F9"))
                                {
                                    int status = new int();
                                    int problemnum = new int();
                                    // Only the status flags are used; the problem number is not
                                    // examined.
                                    int returnnum = CM_Get_DevNode_Status(ref status, ref problemnum, devdata.devInst, 0);
                                    // A matching device whose status cannot be read is skipped,
                                    // and the search goes on for another match.
                                    if (returnnum != 0)
                                    {
                                        continue;
                                    }
                                    // Only a device flagged as having a problem is restarted; a
                                    // healthy match ends the method untouched.
                                    if ((status & DN_HAS_PROBLEM) != 0)
                                    {
                                        DebugLog("Fix " + devName);

                                        // Header for a property-change install request; cbSize is
                                        // the header's own 8-byte size.
                                        SP_CLASSINSTALL_HEADER header = new SP_CLASSINSTALL_HEADER();
                                        header.cbSize = (UInt32)Marshal.SizeOf(header);
                                        header.InstallFunction = DIF_PROPERTYCHANGE;

                                        // One block serves both steps, only StateChange is changed
                                        // between them.
                                        SP_PROPCHANGE_PARAMS parameters = new SP_PROPCHANGE_PARAMS();
                                        parameters.ClassInstallHeader = header;
                                        parameters.StateChange = (uint)StateChangeAction.Disable;
                                        // The disable applies only to the current hardware
                                        // profile, since HwProfile is 0.
                                        parameters.Scope = (uint)Scopes.ConfigSpecific;
                                        parameters.HwProfile = 0;

                                        // Stores the request on this device within the info set;
                                        // SetupDiChangeState below applies it.
                                        SetupDiSetClassInstallParams(info, ref devdata, ref parameters, (uint)Marshal.SizeOf(parameters));
                                        CheckError("SetupDiSetClassInstallParams", -1);

                                        // Performs the disable. A failure in either call throws
                                        // through CheckError, and the catch returns, which leaves
                                        // the device disabled.
                                        SetupDiChangeState(info, ref devdata);
                                        CheckError("SetupDiChangeState", -1);
                                        // Pause between disable and enable.
                                        Thread.Sleep(2000);

                                        // Same header and scope; only the action switches to
                                        // Enable before the request is stored again.
                                        parameters.StateChange = (uint)StateChangeAction.Enable;

                                        SetupDiSetClassInstallParams(info, ref devdata, ref parameters, (uint)Marshal.SizeOf(parameters));
                                        CheckError("SetupDiSetClassInstallParams", -1);

                                        SetupDiChangeState(info, ref devdata);
                                        CheckError("SetupDiChangeState", -1);
                                    }
                                    // Ends the search after the first matching hardware ID,
                                    // whatever its status was.
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any exception, including those from CheckError and DebugLog, is swallowed and
                // the method just returns.
                return;
            }
            finally
            {
                // The device info list is destroyed on every exit path: normal return, break, or
                // swallowed exception.
                if (info != IntPtr.Zero)
                    SetupDiDestroyDeviceInfoList(info);
            }
        }
        /// <summary>
        /// Searches the USB class for the first device with one of two PCI hardware IDs. When its
        /// status shows DN_HAS_PROBLEM, it removes the device through SetupAPI, waits 2 s, and
        /// calls SetupDiChangeState on the same entry, checked through CheckError. It returns after
        /// the first match, and exceptions end it silently.
        /// </summary>
        private static void FixNH50Ax_USB31()
        {
            Guid g = Guid.Empty;
            IntPtr info = IntPtr.Zero;
            try
            {
                info = SetupDiGetClassDevsW(ref g, null, IntPtr.Zero, DIGCF_ALLCLASSES);
                CheckError("SetupDiGetClassDevs", -1);
                string devName;
                SP_DEVINFO_DATA devdata = new SP_DEVINFO_DATA();
                devdata.cbSize = (UInt32)Marshal.SizeOf(devdata);
                for (UInt32 i = 0; ; i++)
                {
                    SetupDiEnumDeviceInfo(info, i, out devdata);
                    if (Marshal.GetLastWin32Error() == ERROR_NO_MORE_ITEMS)
                    {
                        break;
                    }
                    else
                    {
                        devName = "";
                        // Only USB-class entries are read for hardware IDs.
                        if (devdata.classGuid == USB)
                        {
                            devName = GetStringPropertyForDevice(info, devdata, (UInt32)SPDRP.SPDRP_HARDWAREID);
                            if (devName != null)
                            {
                                //VEN_10DE&DEV_1AEC : USB HOST CONTROLLER
                                //VEN_10DE&DEV_1ADA : USB HOST CONTROLLER
                                if (devName.Contains("PCI\\VEN_10DE&DEV_1AEC") || devName.Contains("PCI\\VEN_10DE&DEV_1ADA"))
                                {
                                    int status = new int();
                                    int problemnum = new int();
                                    int returnnum = CM_Get_DevNode_Status(ref status, ref problemnum, devdata.devInst, 0);
                                    if (returnnum != 0)
                                    {
                                        continue;
                                    }
                                    // The removal only happens for a device whose status carries
                                    // DN_HAS_PROBLEM.
                                    if ((status & DN_HAS_PROBLEM) != 0)
                                    {
                                        DebugLog("Fix " + devName);
                                        // The result of the removal is not checked; only the
                                        // following state change goes through CheckError.
                                        SetupDiRemoveDevice(info, ref devdata);
                                        Thread.Sleep(2000);
                                        // Uses the same info set entry that was just removed,
                                        // after the 2 s wait.
                                        SetupDiChangeState(info, ref devdata);
                                        CheckError("SetupDiChangeState", -1);
                                    }
                                    // Returns on the first match even when no problem flag was
                                    // set.
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                return;
            }
            finally
            {
                if (info != IntPtr.Zero)
                    SetupDiDestroyDeviceInfoList(info);
            }
        }
        /// <summary>
        /// Cycles the first USB-class device with one given PCI hardware ID through
        /// CM_Disable_DevNode and CM_Enable_DevNode with a 500 ms gap. There is no problem-flag
        /// test: any match whose status can be read is cycled.
        /// </summary>
        private static void FixNH50ADS_USB31()
        {
            Guid g = Guid.Empty;
            IntPtr info = IntPtr.Zero;
            try
            {
                //Enumerate all hardware devices
                info = SetupDiGetClassDevsW(ref g, null, IntPtr.Zero, DIGCF_ALLCLASSES);
                CheckError("SetupDiGetClassDevs", -1);
                string devName;
                SP_DEVINFO_DATA devdata = new SP_DEVINFO_DATA();
                devdata.cbSize = (UInt32)Marshal.SizeOf(devdata);
                for (UInt32 i = 0; ; i++)
                {
                    SetupDiEnumDeviceInfo(info, i, out devdata);
                    if (Marshal.GetLastWin32Error() == ERROR_NO_MORE_ITEMS)
                    {
                        break;
                    }
                    else
                    {
                        devName = "";
                        // Only USB-class entries are read for hardware IDs.
                        if (devdata.classGuid == USB)
                        {
                            devName = GetStringPropertyForDevice(info, devdata, (UInt32)SPDRP.SPDRP_HARDWAREID);
                            if (devName != null)
                            {
                                //VEN_10DE&DEV_1ADB : USB
                                if (devName.Contains("PCI\\VEN_10DE&DEV_1ADB"))
                                {
                                    int status = new int();
                                    int problemnum = new int();
                                    int returnnum = CM_Get_DevNode_Status(ref status, ref problemnum, devdata.devInst, 0);
                                    if (returnnum != 0)
                                    {
                                        continue;
                                    }
                                    // The disable and enable return codes are stored in returnnum
                                    // but nothing reads them afterwards, so a failed disable still
                                    // goes on to the enable.
                                    returnnum = CM_Disable_DevNode(devdata.devInst, 0);
                                    // Shorter pause than the card-reader cycle, which waits 1000
                                    // ms.
                                    Thread.Sleep(500);
                                    returnnum = CM_Enable_DevNode(devdata.devInst, 0);
                                    // Stops after the first matching device.
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                return;
            }
            finally
            {
                if (info != IntPtr.Zero)
                    SetupDiDestroyDeviceInfoList(info);
            }
        }
        /// <summary>
        /// Looks in two setup classes for the first device whose hardware IDs contain one of two
        /// PCI IDs, then cycles it with a 1 s disable/enable. A device whose status cannot be read
        /// is skipped, and any exception ends the method without a log.
        /// </summary>
        public static void FixNLxxRU_CardReader_DisableEnable()
        {
            Guid g = Guid.Empty;
            IntPtr info = IntPtr.Zero;
            try
            {
                //Enumerate all hardware devices
                info = SetupDiGetClassDevsW(ref g, null, IntPtr.Zero, DIGCF_ALLCLASSES);
                CheckError("SetupDiGetClassDevs", -1);
                string devName;
                SP_DEVINFO_DATA devdata = new SP_DEVINFO_DATA();
                devdata.cbSize = (UInt32)Marshal.SizeOf(devdata);
                for (UInt32 i = 0; ; i++)
                {
                    SetupDiEnumDeviceInfo(info, i, out devdata);
                    if (Marshal.GetLastWin32Error() == ERROR_NO_MORE_ITEMS)
                    {
                        break;
                    }
                    else
                    {
                        devName = "";
                        // Either class GUID qualifies, so the same ID search covers devices filed
                        // under both classes.
                        if (devdata.classGuid == MTD || devdata.classGuid == SCSIAdapter)
                        {
                            devName = GetStringPropertyForDevice(info, devdata, (UInt32)SPDRP.SPDRP_HARDWAREID);
                            if (devName != null)
                            {
                                //VEN_1217&DEV_8621 :Ricoh Cardreader
                                //VEN_10EC&DEV_522A :Realtek Cardreader
                                if (devName.Contains("PCI\\VEN_1217&DEV_8621") || devName.Contains("PCI\\VEN_10EC&DEV_522A"))
                                {
                                    int status = new int();
                                    int problemnum = new int();
                                    int returnnum = CM_Get_DevNode_Status(ref status, ref problemnum, devdata.devInst, 0);
                                    if (returnnum != 0)
                                    {
                                        continue;
                                    }
                                    // As in FixNH50ADS_USB31, the device is cycled without
                                    // checking for a problem flag, and the CM results are not
                                    // checked.
                                    returnnum = CM_Disable_DevNode(devdata.devInst, 0);
                                    Thread.Sleep(1000);
                                    returnnum = CM_Enable_DevNode(devdata.devInst, 0);
                                    // Only the first matching card reader is cycled.
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                return;
            }
            finally
            {
                if (info != IntPtr.Zero)
                    SetupDiDestroyDeviceInfoList(info);
            }
        }
        /// <summary>
        /// Cycles the first Mouse-class device whose hardware IDs contain one of three ACPI IDs,
        /// with a 1 s gap between disable and enable. Exceptions end the method silently, and the
        /// info list is destroyed in finally.
        /// </summary>
        public static void FixNHxxEREP_PS2Mouse_DisableEnable()
        {
            //Stores hardware present on device
            Guid g = Guid.Empty;
            IntPtr info = IntPtr.Zero;
            try
            {
                //Enumerate all hardware devices
                info = SetupDiGetClassDevsW(ref g, null, IntPtr.Zero, DIGCF_ALLCLASSES);
                CheckError("SetupDiGetClassDevs", -1);
                string devName;
                SP_DEVINFO_DATA devdata = new SP_DEVINFO_DATA();
                devdata.cbSize = (UInt32)Marshal.SizeOf(devdata);
                // The index is not advanced in the for header; it is only advanced at the end of
                // the else branch below.
                for (UInt32 i = 0; ;)
                {                    
                    SetupDiEnumDeviceInfo(info, i, out devdata);
                    if (Marshal.GetLastWin32Error() == ERROR_NO_MORE_ITEMS)
                    {
                        break;
                    }
                    else
                    {
                        devName = "";
                        if (devdata.classGuid == Mouse)
                        {
                            devName = GetStringPropertyForDevice(info, devdata, (UInt32)SPDRP.SPDRP_HARDWAREID);
                            if (devName != null)
                            {
                                //ACPI\VEN_SYNA&DEV_1201 : Touch Pad on NH5xREPR
                                //ACPI\VEN_ETD&DEV_0465 : Touch Pad on NHxxERE/P
                                //ACPI\VEN_FTE&DEV_1000 : Touch Pad on Ah75w(NF5xFPRJP
                                if (devName.Contains("ACPI\\VEN_SYNA&DEV_1201") || devName.Contains("ACPI\\VEN_ETD&DEV_0465") || devName.Contains("ACPI\\VEN_FTE&DEV_1000"))
                                {
                                    int status = new int();
                                    int problemnum = new int();
                                    // The status result is overwritten by the next line, so unlike
                                    // the other CM-based fixers, a failed status query does not
                                    // stop the cycle.
                                    int returnnum = CM_Get_DevNode_Status(ref status, ref problemnum, devdata.devInst, 0);                                    
                                    // The disable and enable results are not checked.
                                    returnnum = CM_Disable_DevNode(devdata.devInst, 0);
                                    Thread.Sleep(1000);
                                    returnnum = CM_Enable_DevNode(devdata.devInst, 0);
                                    return;
                                }
                            }
                        }
                        // Advances to the next device after an entry of another class or one whose
                        // IDs do not match.
                        i++;
                    }
                }
            }
            catch
            {
                return;
            }
            finally
            {
                if (info != IntPtr.Zero)
                    SetupDiDestroyDeviceInfoList(info);
            }
        }
        /// <summary>
        /// Makes sure words.txt exists, starts MyBackgroundTask1 on a second thread, and then loops
        /// forever. Every 10 ms or so it prints a timestamp and overwrites the file with it. Both
        /// loops have no exit, and the started thread is a foreground thread, so the process keeps
        /// running until it is ended from outside.
        /// </summary>
        public static void SetCPULoading()
        {
            string file1 = @"C:\Program Files (x86)\ControlCenter\words.txt";
            try
            {
                // Only an IOException is caught and logged. The loop below still runs and rewrites
                // the file on every pass.
                if (!File.Exists(file1))
                {
                    File.Create(file1).Close();
                }
            }
            catch (IOException iox)
            {
                DebugLog(iox.Message);
            }

            // A plain Thread is foreground by default, so it alone would keep the process alive.
            Thread thr = new Thread(new ThreadStart(MyBackgroundTask1));
            thr.Start();

            // No break or condition, so the method never returns to ExecWorkaround.
            while (true)
            {
                Thread.Sleep(10);
                // "HH:mm:ss tt" gives a 24-hour time with an AM/PM marker, such as "14:05:09 PM".
                Console.WriteLine("ccwk, SetCPULoading, " + string.Format("{0:HH:mm:ss tt}", DateTime.Now));
                System.IO.File.WriteAllText(file1, "ccwk, SetCPULoading, " + string.Format("{0:HH:mm:ss tt}", DateTime.Now));

            }
        }


        /// <summary>
        /// Same pattern as the main loop, on the started thread: it makes sure words1.txt exists
        /// and then, about every 5 ms, prints a timestamp and overwrites the file with it.
        /// </summary>
        private static void MyBackgroundTask1()
        {
            string file1 = @"C:\Program Files (x86)\ControlCenter\words1.txt";
            try
            {
                if (!File.Exists(file1))
                {
                    File.Create(file1).Close();
                }
            }
            catch (IOException iox)
            {
                DebugLog(iox.Message);
            }
            // No exit condition, so this thread runs until the process ends.
            while (true)
            {
                Thread.Sleep(5);
                Console.WriteLine("ccwk, MyBackgroundTask1, " + string.Format("{0:HH:mm:ss tt}", DateTime.Now));
                System.IO.File.WriteAllText(file1, "ccwk, MyBackgroundTask1, " + string.Format("{0:HH:mm:ss tt}", DateTime.Now));
            }
        }

        private static void MyBackgroundTask2()
        {
            string file1 = @"C:\Program Files (x86)\ControlCenter\words2.txt";
            try
            {
                if (!File.Exists(file1))
                {
                    File.Create(file1).Close();
                }
            }
            catch (IOException iox)
            {
                DebugLog(iox.Message);
            }
            while (true)
            {
                Thread.Sleep(5);
                Console.WriteLine("ccwk, MyBackgroundTask2, " + string.Format("{0:HH:mm:ss tt}", DateTime.Now));
                System.IO.File.WriteAllText(file1, "ccwk, MyBackgroundTask2, " + string.Format("{0:HH:mm:ss tt}", DateTime.Now));
            }
        }

        private static void MyBackgroundTask3()
        {
            string file1 = @"C:\Program Files (x86)\ControlCenter\words3.txt";
            try
            {
                if (!File.Exists(file1))
                {
                    File.Create(file1).Close();
                }
            }
            catch (IOException iox)
            {
                DebugLog(iox.Message);
            }
            while (true)
            {
                Thread.Sleep(5);
                Console.WriteLine("ccwk, MyBackgroundTask3, " + string.Format("{0:HH:mm:ss tt}", DateTime.Now));
                System.IO.File.WriteAllText(file1, "ccwk, MyBackgroundTask3, " + string.Format("{0:HH:mm:ss tt}", DateTime.Now));
            }
        }

        private static void MyBackgroundTask4()
        {
            string file1 = @"C:\Program Files (x86)\ControlCenter\words4.txt";
            try
            {
                if (!File.Exists(file1))
                {
                    File.Create(file1).Close();
                }
            }
            catch (IOException iox)
            {
                DebugLog(iox.Message);
            }
            while (true)
            {
                Thread.Sleep(5);
                Console.WriteLine("ccwk, MyBackgroundTask4, " + string.Format("{0:HH:mm:ss tt}", DateTime.Now));
                System.IO.File.WriteAllText(file1, "ccwk, MyBackgroundTask4, " + string.Format("{0:HH:mm:ss tt}", DateTime.Now));
            }
        }

        private static void MyBackgroundTask5()
        {
            string file1 = @"C:\Program Files (x86)\ControlCenter\words5.txt";
            try
            {
                if (!File.Exists(file1))
                {
                    File.Create(file1).Close();
                }
            }
            catch (IOException iox)
            {
                DebugLog(iox.Message);
            }
            while (true)
            {
                Thread.Sleep(5);
                Console.WriteLine("ccwk, MyBackgroundTask5, " + string.Format("{0:HH:mm:ss tt}", DateTime.Now));
                System.IO.File.WriteAllText(file1, "ccwk, MyBackgroundTask5, " + string.Format("{0:HH:mm:ss tt}", DateTime.Now));
            }
        }
    }
}
