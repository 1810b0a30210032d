/*
 * Hosts the main fan-settings window. The constructor shows a loading window on its own STA thread
 * and prepares an event log reader. Window_Loaded builds the shared Global helpers, and
 * window_ContentRendered sizes the window, checks driver and feature support, syncs the stored app
 * version and builds the monitor page. After startup, entries written to the OutLog event log are
 * split on '^' and routed to the monitor page on the UI thread, while copied-data window messages
 * are handled on worker threads. Window size and full-screen state are scaled from a 2560x1440
 * reference and kept in Global.RW_REG by the size, state and drag handlers.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Windows;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Threading;
using System.Security;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Runtime.CompilerServices;
using System.Windows.Documents;
using System.Windows.Resources;
using System.Threading;
using FanSpeedSetting.UControl;
using FanSpeedSetting.Common;
using CPUOC_Background;
using Microsoft.Win32.SafeHandles;

namespace FanSpeedSetting
{
    public partial class MainWindow : Window
    {
        const uint CTLCODE = 0xDAF52480;
        const uint IOCTL_ACPIBIOS_READ_METHOD = (0x900 << 2) | (0x32 << 16);//CTL_CODE(FILE_DEVICE_ACPI, 0x900, METHOD_BUFFERED,  FILE_ANY_ACCESS)
        const uint IOCTL_ACPIBIOS_WAIT_EVENT = (0x901 << 2) | (0x32 << 16);//CTL_CODE(FILE_DEVICE_ACPI, 0x901, METHOD_BUFFERED,  FILE_ANY_ACCESS)
        const uint IOCTL_ACPIBIOS_GET_NOTIFY_VALUE = (0x902 << 2) | (0x32 << 16);//CTL_CODE(FILE_DEVICE_ACPI, 0x902, METHOD_BUFFERED,  FILE_ANY_ACCESS)
        /// <summary>
        /// Standard timeout and return values used with WaitForSingleObject.
        /// </summary>
        const uint INFINITE = 0xFFFFFFFF;
        const uint WAIT_ABANDONED = 0x00000080;
        const uint WAIT_OBJECT_0 = 0x00000000;
        const uint WAIT_TIMEOUT = 0x00000102;

        private static Guid DEVINTERFACE_ACPI_BRIDGE = new Guid(0x86994c74, 0xad43, 0x4812, 0xb7, 0xe7, 0x0c, 0x42, 0x0b, 0x5c, 0x5f, 0xd7);
        private static Guid ACPIBIOS_READ = new Guid(0x93F224E4, 0xFBDC, 0x4BBF, 0xAD, 0xD6, 0xDB, 0x71, 0xBD, 0xC0, 0xAF, 0xAD);
        private static Guid ACPIBIOS_WRITE = new Guid(0x0B6D7934, 0x1EB5, 0x453E, 0x58, 0x25, 0xD9, 0x45, 0x07, 0x2A, 0x45, 0xAA);
        private static Guid ACPIBIOS_EVENT = new Guid(0x6076EF27, 0x160E, 0x4686, 0x35, 0xE5, 0x92, 0x4A, 0x50, 0xB4, 0xDE, 0xAA);

        private DEVICE_DATA deviceData;

//_HSA_WAIT_EVENT
        private ACPI_HSA_WAIT_EVENT HsaWaitEvent;

        /// <summary>
        /// Set by WndProc from each message's wParam and read later by ExecMessageCommand to pick a
        /// handler; 1 to 5 are the values it checks.
        /// </summary>
        private int cc_WParam;
        /// <summary>
        /// Holds dwData of the last copied-data message; Get_Hotkey_Info shifts it into the upper
        /// bits of its event index.
        /// </summary>
        private int Garnelia_WMI_Command;
        /// <summary>
        /// Reader for the OutLog event log. The constructor configures it only if that log exists,
        /// and its EntryWritten events drive outlog_EntryWritten.
        /// </summary>
        private EventLog outlog;
//_EVAL_OUTPUT_BUFFER
        private struct ACPI_EVAL_OUTPUT_BUFFER_V1
        {
            int Signature;
            int Length;
            int Count;
            ACPI_METHOD_ARGUMENT_V1[] Argument;
        }

        private struct ACPI_HSA_INPUT
        {
            public Guid MethodGuid;
            public UInt64 MethodRevision;
            public UInt64 MethodNameAsUlong;
            public UInt64 FunctionIndex;
            public UInt64 FunctionParameter;
        }

        [StructLayout(LayoutKind.Explicit)]
        public struct ACPI_METHOD_ARGUMENT_V1
        {
            [FieldOffset(0)]
            public UInt16 Type;
            [FieldOffset(4)]
            public UInt16 DataLength;

            [FieldOffset(8)]
            public Int64 length;
            [FieldOffset(16)]
            public byte[] data;
        }
        private struct ACPI_HSA_WAIT_EVENT
        {
            public IntPtr HsaEvent;
        }


        /// <summary>
        /// Copies cbCopy bytes from the raw address lpvSource into the managed array; WndProc uses
        /// it to pull the payload out of a COPYDATASTRUCT.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool RtlMoveMemory([MarshalAs(UnmanagedType.LPArray)]byte[] byteArray, UInt32 lpvSource, Int32 cbCopy);
        //1、发送数据结构声明
        public struct COPYDATASTRUCT
        {
            public int dwData;				//用于传送自定义数据的值
            public int cbData;				//lpData指向的数据长度
            public uint lpData;  //指向数据的指针，要发送的数据
        }
        public struct COPYDATASTRUCT1
        {
            public int dwData;				//用于传送自定义数据的值
            public int cData;				//lpData指向的数据长度
            [MarshalAs(UnmanagedType.LPStr)]public string lpData;  //指向数据的指针，要发送的数据
        }


        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Auto)]
        struct DEVICE_DATA
        {
            public bool HandlesOpen;
            public Int32 DeviceHandle;
            public char DevicePath;
            public IntPtr HsaEvent;
            public bool Waiting;
            public Int32 NotifyValue;
        }

        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessageData(int hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern int ShowWindow(int hwnd, int command);

        [DllImport("user32.dll")]
        public static extern int FindWindow(String lpClassName, String lpWindowName);
        //FindWindow(窗口类名, 窗口标题);

        [DllImport("user32.dll")]
        public static extern IntPtr SetForegroundWindow(IntPtr hWnd);

        [DllImport("InsydeDCHU.dll")]
        public static extern int GetDCHU_Data_Integer(int command, ref int data);
        [DllImport("InsydeDCHU.dll")]
        public static extern int SetDCHU_Data(int command, byte[] buffer);
        [DllImport("InsydeDCHU.dll")]
        public static extern int GetDCHU_Data_Buffer(int command, ref byte buffer);

        [DllImport("InsydeDCHU.dll")]
        public static extern int ReadAppSettings(int page, int offset, int length, ref byte buffer);
        [DllImport("InsydeDCHU.dll")]
        public static extern int WriteAppSettings(int page, int offset, int length, ref byte buffer);

        [DllImport("kernel32.dll", EntryPoint = "CreateFile", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern IntPtr CreateFile(String filename,
                                                FileAccess access,
                                                FileShare sharing,
                                                IntPtr SecurityAttributes,
                                                FileMode mode,
                                                FileOptions options,
                                                IntPtr template);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool DeviceIoControl(IntPtr device,
                                                uint ctlcode,
                                                ref ACPI_HSA_INPUT HsaInput,
                                                Int32 inbuffersize,
                                                ref ACPI_EVAL_OUTPUT_BUFFER_V1 outbuffer,
                                                uint outbufferSize,
                                                ref uint bytesreturned,
                                                IntPtr overlapped);

        [DllImport("kernel32.dll", EntryPoint = "DeviceIoControl", SetLastError = true)]
        static extern int DeviceIoControl1(IntPtr hDevice, uint dwIoControlCode,
         ref ACPI_HSA_WAIT_EVENT _HSA_WAIT_EVENT,
         Int32 nInBufferSize,
            byte[] lpOutbuffer,
            uint nOutBufferSize,
            ref uint lpByteReturned,
            IntPtr lpOverlapped);
        [DllImport("kernel32.dll", EntryPoint = "DeviceIoControl", SetLastError = true)]
        static extern int DeviceIoControl2(IntPtr hDevice, uint dwIoControlCode,
            int lpInBuffer,
            Int32 nInBufferSize,
         ref Int64 lpOutbuffer,
            uint nOutBufferSize,
            ref uint lpByteReturned,
            IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern uint WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds);

        [DllImport("kernel32.dll")]
        public static extern bool ResetEvent(IntPtr hEvent);
        [DllImport("kernel32.dll")]
        static extern void CloseHandle(IntPtr hdl);
        [DllImport("kernel32.dll")]
        static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

        public readonly BackgroundWorker backgroundWorker1 = new BackgroundWorker();

        private DispatcherTimer SystemMonitor_timer = new DispatcherTimer();

        /// <summary>
        /// Checked in window_ContentRendered; when false, the error dialog is shown instead of
        /// building the main UI.
        /// </summary>
        private bool Insyde_DCHU_Ready = true;
        /// <summary>
        /// Signalled by the splash thread once the loading window is shown; the constructor blocks
        /// on it so the splash is on screen before the rest of startup runs.
        /// </summary>
        private readonly ManualResetEvent loadingShown = new ManualResetEvent(false);
        /// <summary>
        /// Runs on a dedicated STA thread. It queues creation of the loading window on this
        /// thread's own dispatcher, then Dispatcher.Run pumps messages until that dispatcher shuts
        /// down, so the loading window lives apart from the main UI thread. The loadingWindow field
        /// is replaced here, so later closes target the window this thread owns.
        /// </summary>
        private void ThreadStartingPoint()
        {
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                loadingWindow = new loading();
                loadingWindow.Show();
                loadingShown.Set();
            }));
            Dispatcher.Run();
        }

        // 线程安全的关闭帮助方法
        private void CloseWindowSafe(Window w)
        {
            // A window can only be closed from the thread that owns its dispatcher. The loading
            // window belongs to the splash thread, so calls from the main thread marshal Close
            // through Invoke, which blocks until Close has run.
            if (w.Dispatcher.CheckAccess())
                w.Close();
            else
                w.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(w.Close));
        }

        /// <summary>
        /// The initializer makes one instance on the UI thread when MainWindow is built;
        /// ThreadStartingPoint then overwrites the field with the instance it shows.
        /// </summary>
        private loading loadingWindow = new loading();
        public MainWindow()
        {
            InitializeComponent();

            // WPF windows need an STA thread; marking it background means it does not keep the
            // process alive once the main window has exited.
            Thread newWindowThread = new Thread(new ThreadStart(ThreadStartingPoint));
            newWindowThread.SetApartmentState(ApartmentState.STA);
            newWindowThread.IsBackground = true;
            newWindowThread.Start();
            // Blocks the UI thread until the splash thread calls Set after Show.
            loadingShown.WaitOne();

            outlog = new EventLog();
            try
            {
                // Reading needs the OutLog log to exist already. When it does not, or the check
                // throws, load_fail is set and window_ContentRendered shows the error dialog
                // instead of the main UI.
                if (EventLog.Exists("OutLog"))
                {
                    outlog.Source = "PowerBIOSServer_Out";
                    outlog.Log = "OutLog";
                }
                else
                    load_fail = true;

            }
            catch (Exception e)    // catch all types of System.Exception objects
            {
                Debug.WriteLine(e.Message);
                load_fail = true;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Exits at once if another process with this name is running, before any shared
                // state is built.
                CheckAppExistOrNot();

                // Kept hidden until window_ContentRendered has sized it.
                this.Visibility = Visibility.Hidden;

                // Fills the shared Global objects that window_ContentRendered, the event handlers
                // and the monitor page read. They must exist before event raising is enabled
                // below, because outlog_EntryWritten uses Global.support_bit and Global.fan.
                Global.RW_REG = new RWReg();
                Global.RW_ini = new RWIni();
                Global.MultiLang = new language();
                LoadMultiLang();
                Global.support_bit = new Support_BIT();
                Global.insyde = new InsydeDriver();
                Global.fan = new FAN();
                // EntryWritten is raised on a thread-pool thread, so the handler posts its work
                // back to this window's dispatcher.
                outlog.EntryWritten += new EntryWrittenEventHandler(outlog_EntryWritten);
                outlog.EnableRaisingEvents = true;
                // The close is queued rather than run here, so it happens after Loaded returns;
                // CloseWindowSafe then hands it to the splash thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    CloseWindowSafe(loadingWindow);
                }));
            }
            catch
            {
                // Any exception during setup sets load_fail, shows the error dialog and makes the
                // window visible.
                load_fail = true;
                UC_DialogBox.Show(0, 10);
                this.Visibility = Visibility.Visible;
            }
        }

        private void CheckAppExistOrNot()
        {
            string thisprocessname = Process.GetCurrentProcess().ProcessName;

            // GetUpperBound(0) is the last index, so a value above 0 means at least two processes
            // share this name, this one included. For example, two running copies give an upper
            // bound of 1, and this one exits.
            if (Process.GetProcessesByName(thisprocessname).GetUpperBound(0) > 0)
                Environment.Exit(Environment.ExitCode);
        }

        /// <summary>
        /// Each entry is split on '^'. A single field equal to "OnReady" rereads the anti-dust
        /// status when that feature is supported. With two or more fields the first is a tag:
        /// "Arg001" passes the second field as an integer to ExecEvent, "clevofnkey" passes it to
        /// FnKeyEvent and "clevocc30" to CC30Event. Other tags are ignored; for example
        /// "Arg001^106" checks the Maxq fan button.
        /// </summary>
        private void outlog_EntryWritten(object sender, EntryWrittenEventArgs e)
        {
            // The page controls belong to the UI thread, so all parsing and updates run inside
            // this dispatcher callback.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                string[] fields = e.Entry.Message.Split('^');
                if (fields.Length == 1)
                {
                    if (fields[0] == "OnReady")
                    {
                        if (Global.support_bit.AntiDust_Fan == true)
                        {
                            Global.fan.Read_AntiDust_Status();
                            page_system_monitor.UpdateUI_AntiDust_Status();
                        }
                    }
                }
                else
                {
                    if (fields[0] == "Arg001")
                    {
                        // A non-numeric second field makes Convert.ToInt32 throw inside the
                        // dispatched callback.
                        ExecEvent(Convert.ToInt32(fields[1]));
                    }
                    else if (fields[0] == "clevofnkey")
                    {
                        FnKeyEvent(fields[1]);
                    }
                    else if (fields[0] == "clevocc30")
                    {
                        CC30Event(fields[1]);
                    }
                }


            }));
        }

        /// <summary>
        /// Maps event numbers to UI updates. 94 and 95 reread the anti-dust state; 106, 107, 112
        /// and 143 check the Maxq, custom, auto and max fan-mode buttons. Setting IsChecked to true
        /// raises each button's Checked event, so any page handlers on it run. Numbers not listed
        /// fall through with no effect.
        /// </summary>
        private void ExecEvent(int Event)
        {
            switch (Event)
            {
                case 89:
                    {

                    }
                    break;
                case 94:
                case 95:
                    {
                        Global.fan.Read_AntiDust_Status();
                        page_system_monitor.UpdateUI_AntiDust_Status();
                    }
                    break;
                case 106:
                    {
                        page_system_monitor.RB_FAN_Maxq.IsChecked = true;
                    }
                    break;
                case 107:
                    {
                        page_system_monitor.RB_FAN_custom.IsChecked = true;
                    }
                    break;
                case 112:
                    {
                        page_system_monitor.RB_FAN_auto.IsChecked = true;
                    }
                    break;
                case 143:
                    {
                        page_system_monitor.RB_FAN_max.IsChecked = true;
                    }
                    break;
            }
        }
        /// <summary>
        /// "102" reloads the page texts and the three fan tables' texts and rereads the situational
        /// mode; "202" only rereads the mode. Other codes are ignored.
        /// </summary>
        private void FnKeyEvent(string Event)
        {
            switch (Event)
            {
                case "102":// FN + F3
                    page_system_monitor.LoadMultiLang();
                    page_system_monitor.ReadSituationalMode();
                    page_system_monitor.UC_FanTable_CPU.LoadMultiLang();
                    page_system_monitor.UC_FanTable_GPU1.LoadMultiLang();
                    page_system_monitor.UC_FanTable_GPU2.LoadMultiLang();
                    break;
                case "202":// FN + F6
                    page_system_monitor.ReadSituationalMode();
                    break;
            }
        }
        /// <summary>
        /// Only code "112" acts, by rereading the situational mode.
        /// </summary>
        private void CC30Event(string Event)
        {
            switch (Event)
            {
                case "112":
                    page_system_monitor.ReadSituationalMode();
                    break;
            }
        }
        /// <summary>
        /// Runs after the window first renders, once sizing has been applied. It then shows the
        /// error dialog when setup failed, the driver is not ready or UWP_FanSetting is
        /// unsupported. Otherwise it finishes startup: it logs and stores the version, syncs it
        /// with stored app data, builds the UI and applies the colours.
        /// </summary>
        private void window_ContentRendered(object sender, EventArgs e)
        {
            Load_windowStyle();// IO for file default

            this.Visibility = Visibility.Visible;
            //最小化图标标志
            Topmost = false;

            if (load_fail)
            {
                CloseWindowSafe(loadingWindow);
                UC_DialogBox.Show(0, 10);
            }
            else
            {
                // The assembly version is logged and copied into Global.fan for other code to
                // read.
                Version version = Application.ResourceAssembly.GetName().Version;
                DebugLog.WriteDbgLog2Outlog("VER:" + version);

                Global.fan.FanAPPVersion_Major = version.Major;
                Global.fan.FanAPPVersion_Minor = version.Minor;
                Global.fan.FanAPPVersion_Build = version.Build;
                Global.fan.FanAPPVersion_Revision = version.Revision;

                if (!Insyde_DCHU_Ready)
                {
                    UC_DialogBox.Show(0, 10);
                }
                else
                {
                    Global.insyde.Init_WMI();

                    if (!Global.support_bit.UWP_FanSetting)
                    {
                        UC_DialogBox.Show(0, 10);
                    }
                    else
                    {
                        // Reads four bytes from page 0 at offset 12 of stored app data, holding
                        // the version last written. A zero first byte sets
                        // ACPIBridge_Load_Default.
                        byte[] storedVersion = Global.insyde.GetAPPData(0, 12, 4);

                        if (storedVersion[0] == 0)
                            Global.support_bit.ACPIBridge_Load_Default = true;
                        // Any mismatch in the four parts rewrites all four bytes with the current
                        // version. Each part is cast to byte, so only its low byte is kept; for
                        // example, build 300 is stored as 44.
                        if (version.Major != storedVersion[0] ||
                            version.Minor != storedVersion[1] ||
                            version.Build != storedVersion[2] ||
                            version.Revision != storedVersion[3])
                        {
                            byte[] buffer = new byte[4];

                            buffer[0] = (byte)Global.fan.FanAPPVersion_Major;
                            buffer[1] = (byte)Global.fan.FanAPPVersion_Minor;
                            buffer[2] = (byte)Global.fan.FanAPPVersion_Build;
                            buffer[3] = (byte)Global.fan.FanAPPVersion_Revision;
                            Global.insyde.SetAPPData(0, 12, 4, buffer);
                        }

                        // The monitor page is built before LoadSkinColor applies colours to its
                        // controls.
                        Init_Main_UI();
                        LoadSkinColor();
                    }
                }
            }
        }
        /// <summary>
        /// Reads WMI package 0x11 and takes three RGB triples: bytes 3-5 for the title icon, 6-8
        /// for the GPU info text and 9-11 for the temperature layer. An all-zero triple is replaced
        /// by a fixed default colour. The buffer must hold at least 12 bytes. Byte 2 is read into
        /// Skin.
        /// </summary>
        private void LoadSkinColor()
        {
            byte[] buf = Global.insyde.GetWMIPackage(0x11);

            byte Skin = buf[2];
            switch (Skin)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    break;
                case 4:
                    break;
                case 5:
                    break;
            }

            byte R = buf[3];
            byte G = buf[4];
            byte B = buf[5];



            Color newColor;
            // For example, stored 0,0,0 gives the default 255,0,210, while 10,20,30 is used as is
            // with full alpha.
            if (R == 0 && G == 0 && B == 0)
                newColor = Color.FromArgb(255, 255, 0, 210);
            else
                newColor = Color.FromArgb(255, R, G, B);
            Brush newBrush = new SolidColorBrush(newColor);
            title_icon.Fill = newBrush;


            byte GPU_r = buf[6];
            byte GPU_g = buf[7];
            byte GPU_b = buf[8];
            if (GPU_r == 0 && GPU_g == 0 && GPU_b == 0)
                newColor = Color.FromArgb(255, 0, 168, 255);
            else
                newColor = Color.FromArgb(255, GPU_r, GPU_g, GPU_b);
            newBrush = new SolidColorBrush(newColor);

            page_system_monitor.info_GPU.Foreground = newBrush;


            byte T_r = buf[9];
            byte T_g = buf[10];
            byte T_b = buf[11];
            if (T_r == 0 && T_g == 0 && T_b == 0)
                newColor = Color.FromArgb(255, 255, 0, 210);
            else
                newColor = Color.FromArgb(255, T_r, T_g, T_b);
            newBrush = new SolidColorBrush(newColor);

            page_system_monitor.system_temperature_layer3.Fill = newBrush;
        }
        private void LoadMultiLang()
        {
        }

        private void LoadCustomIcon()
        {
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
        }
        /// <summary>
        /// Saves wParam for ExecMessageCommand. For message 0x4A it reads lParam as a
        /// COPYDATASTRUCT and copies cbData bytes from lpData into a new array. It keeps dwData as
        /// the command and hands the bytes to ExecMessageCommand on a new thread. It returns zero
        /// and leaves handled unchanged for every message.
        /// </summary>
        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            //Clevo新增，把WParam和LParam抓出來分析用
            cc_WParam = wParam.ToInt32();

            if (msg == 0x4A)
            {
                COPYDATASTRUCT copyDataStruct = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
                Byte[] Data_get = new Byte[copyDataStruct.cbData];
                // cbData sets both the array size and the copy length; lpData is declared as a
                // 32-bit uint and passed straight through as the source address.
                RtlMoveMemory(Data_get, copyDataStruct.lpData, copyDataStruct.cbData);

                Garnelia_WMI_Command = copyDataStruct.dwData;
                // The copied array is passed as the thread argument, so the payload no longer
                // depends on the sender's memory after this returns.
                Thread thread = new Thread(ExecMessageCommand);
                thread.Start(Data_get);
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Chooses work by the saved wParam. With 2, payloads shorter than 5 bytes go to
        /// Get_Hotkey_Info and longer ones to ExecPackage. With 3, the payload replaces the
        /// keyboard LED array and is unpacked into Global.kb_color. The other values do nothing.
        /// </summary>
        public void ExecMessageCommand(object data)
        {
            byte[] Data_get = (byte[])data;

            if (cc_WParam == 1)
            {
            }
            else if (cc_WParam == 2)
            {
                // Get_Hotkey_Info reads bytes 0 to 3, so this path needs a payload of exactly 4
                // bytes to avoid an index error.
                if (Data_get.Length < 5)
                {
                    Get_Hotkey_Info(Garnelia_WMI_Command, Data_get);
                }
                else
                {
                    ExecPackage(Data_get);
                }
            }
            else if (cc_WParam == 3)//kled event 同步
            {
                //刷新kled資料
                Global.kled_kb_array = Data_get;

                // Bytes 30-32 hold the all-zone colour. Bytes 1-18 are six RGB triples for left,
                // mid, right, touchpad, logo and light bar. Bytes 19-25 hold per-zone values, 26
                // brightness, 27 mode and 28 the sleep timer. The array must hold at least 33
                // bytes. These writes run on the worker thread.
                Global.kb_color.all = Color.FromRgb(
                  Global.kled_kb_array[30],
                  Global.kled_kb_array[31],
                  Global.kled_kb_array[32]);

                Global.kb_color.left = Color.FromRgb(
                  Global.kled_kb_array[1],
                  Global.kled_kb_array[2],
                  Global.kled_kb_array[3]);
                Global.kb_color.mid = Color.FromRgb(
                    Global.kled_kb_array[4],
                    Global.kled_kb_array[5],
                    Global.kled_kb_array[6]);
                Global.kb_color.right = Color.FromRgb(
                    Global.kled_kb_array[7],
                    Global.kled_kb_array[8],
                    Global.kled_kb_array[9]);
                Global.kb_color.TP = Color.FromRgb(
                    Global.kled_kb_array[10],
                    Global.kled_kb_array[11],
                    Global.kled_kb_array[12]);
                Global.kb_color.LOGO = Color.FromRgb(
                    Global.kled_kb_array[13],
                    Global.kled_kb_array[14],
                    Global.kled_kb_array[15]);
                Global.kb_color.LightBar = Color.FromRgb(
                    Global.kled_kb_array[16],
                    Global.kled_kb_array[17],
                    Global.kled_kb_array[18]);

                Global.kb_color._iKbLeft = Global.kled_kb_array[19];
                Global.kb_color._iKbMid = Global.kled_kb_array[20];
                Global.kb_color._iKbRight = Global.kled_kb_array[21];
                Global.kb_color._iKbTp = Global.kled_kb_array[22];
                Global.kb_color._iKbLogo = Global.kled_kb_array[23];
                Global.kb_color._iKbAutoLightBar = Global.kled_kb_array[24];
                Global.kb_color._iKbStatus = Global.kled_kb_array[25];

                Global.kb_color._iKbBrightness = Global.kled_kb_array[26];

                Global.kb_color._iKbMode = Global.kled_kb_array[27];
                Global.kb_color._iKbSleepLEDTimer = Global.kled_kb_array[28];
            }
            else if (cc_WParam == 4)
            {
                return;
            }
            else if (cc_WParam == 5)
            {
            }
        }

        /// <summary>
        /// Posts to the UI dispatcher and only writes each byte to debug output, one line per
        /// index.
        /// </summary>
        public void ExecPackage(object data)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                byte[] Data_get = (byte[])data;
                for (int i = 0; i < Data_get.Length; i++)
                {
                    Debug.WriteLine("Data_get[" + i + "]:" + Data_get[i].ToString());
                }

            }));
        }
        /// <summary>
        /// Builds the event index with the command in the upper bits and the first payload byte in
        /// the low eight bits. For example, command 3 with byte 0x21 gives 0x321 (801). Bytes 1 to
        /// 3 become the three values.
        /// </summary>
        private void Get_Hotkey_Info(int FuncNumber, object FuncData)
        {
            byte[] args = (byte[])FuncData;
            Update_Event((FuncNumber << 8) | args[0], args[1], args[2], args[3]);
        }
        private void Update_Event(int case_index, byte value1, byte value2, byte value3)
        {

        }

        /// <summary>
        /// Builds the monitor page UI, then forces a full collection and waits for pending
        /// finalizers, which blocks the UI thread until they finish.
        /// </summary>
        private void Init_Main_UI()
        {
            page_system_monitor.Init_SystemMonitor_UI();

            Thread.Sleep(1);
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }

        private void BTN_close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BTN_min_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void Check_FullSrceen_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so comparing with true treats null as unchecked.
            if (Check_FullSrceen.IsChecked == true)
            {
                WindowFullSrceen();
            }
            else
            {
                WindowFitSize();
            }
        }


        /// <summary>
        /// Design size at the 2560x1440 reference; Load_windowStyle scales it into maxW and maxH.
        /// </summary>
        private double _dbRawWidth = 1920;
        private double _dbRawHeight = 1080;

        double maxW = 1920;
        double maxH = 1080;

        /// <summary>
        /// Set by the constructor or Window_Loaded when startup fails, and checked in
        /// window_ContentRendered.
        /// </summary>
        bool load_fail = false;
        /// <summary>
        /// Scales the design size by the ratios 2560/screen width and 1440/screen height. On a
        /// 1920x1080 screen both ratios are 1.333, so maxW is round(1920/1.333) = 1440 and maxH is
        /// 810. The style bar becomes 375 by 57.75, giving a minimum height of 257.75.
        /// </summary>
        private void Load_windowStyle()// IO for file default
        {
            float Screen_W_R, Screen_H_R;
            var __dbScreenSizeWidth = SystemParameters.PrimaryScreenWidth;
            var __dbScreenSizeHeight = SystemParameters.PrimaryScreenHeight;


            Screen_W_R = (float)2560 / (float)__dbScreenSizeWidth;
            Screen_H_R = (float)1440 / (float)__dbScreenSizeHeight;


            maxW = Math.Round(_dbRawWidth / Screen_W_R, 0);
            maxH = Math.Round(_dbRawHeight / Screen_H_R, 0);

            this.MaxWidth = maxW;
            this.MaxHeight = maxH;

            VB_main.Width = this.MaxWidth;
            VB_main.Height = this.MaxHeight;

            // A stored width of 0 means no saved size yet, so the max size is used and saved;
            // otherwise the saved width and height are restored.
            if (Global.RW_REG.window_Width == 0)
            {
                this.Width = this.MaxWidth;
                this.Height = this.MaxHeight;

                Global.RW_REG.window_Width = (int)this.Width;
                Global.RW_REG.window_Height = (int)this.Height;
            }
            else
            {
                this.Width = Global.RW_REG.window_Width;
                this.Height = Global.RW_REG.window_Height;
            }

            VB_Style.Width = (float)500.0 / Screen_W_R;
            VB_Style.Height = (float)77 / Screen_H_R;

            this.MinWidth = VB_Style.Width;
            this.MinHeight = VB_Style.Height + 200;




            Check_FullSrceen.IsChecked = false;

            // A saved full-screen flag of 1 lifts both limits, sets NaN sizes so WPF sizes the
            // window itself, maximizes it and checks the toggle.
            if (Global.RW_REG.window_FullSrceen == 1)
            {
                this.MaxWidth = double.PositiveInfinity;
                this.MaxHeight = double.PositiveInfinity;

                this.Width = double.NaN;
                this.Height = double.NaN;

                WindowState = WindowState.Maximized;
                Check_FullSrceen.IsChecked = true;

                VB_main.Width = this.Width;
                VB_main.Height = this.Height;

            }
            else
                //最小化图标标志
                Topmost = false;


            // Centres the window on the primary screen using the chosen size, and pins Left and
            // Top to 0 when the window is larger than the screen.
            window.Left = (__dbScreenSizeWidth - this.Width) / 2;
            window.Top = (__dbScreenSizeHeight - this.Height) / 2;
            if (window.Left < 0)
                window.Left = 0;
            if (window.Top < 0)
                window.Top = 0;
        }

        /// <summary>
        /// Leaves full screen. It restores Normal state, the scaled limits from Load_windowStyle
        /// and the last saved width and height, then stores 0 as the full-screen flag. It relies on
        /// maxW, maxH and the saved size having been set by Load_windowStyle.
        /// </summary>
        private void WindowFitSize()
        {
            float Screen_W_R, Screen_H_R;
            var __dbScreenSizeWidth = SystemParameters.PrimaryScreenWidth;
            var __dbScreenSizeHeight = SystemParameters.PrimaryScreenHeight;

            Screen_W_R = (float)2560 / (float)__dbScreenSizeWidth;
            Screen_H_R = (float)1440 / (float)__dbScreenSizeHeight;

            WindowState = WindowState.Normal;

            this.MaxWidth = maxW;
            this.MaxHeight = maxH;

            VB_main.Width = this.MaxWidth;
            VB_main.Height = this.MaxHeight;

            this.Width = Global.RW_REG.window_Width;
            this.Height = Global.RW_REG.window_Height;

            VB_Style.Width = (float)500.0 / Screen_W_R;
            VB_Style.Height = (float)77 / Screen_H_R;

            this.MinWidth = VB_Style.Width;
            this.MinHeight = VB_Style.Height + 200;
            if (window.Left < 0)
                window.Left = 0;
            if (window.Top < 0)
                window.Top = 0;

            Check_FullSrceen.IsChecked = false;
            Global.RW_REG.window_FullSrceen = 0;
            Topmost = false;
        }

        /// <summary>
        /// Switches to Normal before lifting the limits and maximizing, with the window hidden
        /// during the switch. VB_main then takes the window's Width and Height, and the flag is
        /// stored as 1.
        /// </summary>
        private void WindowFullSrceen()
        {
            this.Visibility = Visibility.Hidden;
            WindowState = WindowState.Normal;
            this.MaxWidth = double.PositiveInfinity;
            this.MaxHeight = double.PositiveInfinity;
            WindowState = WindowState.Maximized;
            this.Visibility = Visibility.Visible;

            VB_main.Width = this.Width;
            VB_main.Height = this.Height;

            Check_FullSrceen.IsChecked = true;
            Global.RW_REG.window_FullSrceen = 1;
        }


        #region Drag Window
        /// <summary>
        /// Acts only while the full-screen toggle is off. A maximize then becomes full-screen mode;
        /// any other resize saves the new size for WindowFitSize and the next start.
        /// </summary>
        private void window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (Check_FullSrceen.IsChecked != true)
            {
                if (this.WindowState == WindowState.Maximized)
                    WindowFullSrceen();
                else
                {
                    Global.RW_REG.window_Width = (int)this.Width;
                    Global.RW_REG.window_Height = (int)this.Height;
                }
            }
        }

        /// <summary>
        /// Keeps the stored full-screen flag in step with the state; minimizing or restoring stores
        /// 0.
        /// </summary>
        private void window_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Maximized)
            {
                Global.RW_REG.window_FullSrceen = 1;
            }
            else
                Global.RW_REG.window_FullSrceen = 0;
        }
        /// <summary>
        /// When the width is within 1 of maxW, both dimensions shrink by half a unit before the
        /// drag. DragMove needs the left button held down, which this handler ensures.
        /// </summary>
        private void title_move_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //设置为，左键移动窗体
            //如果舞台大于等于
            if (this.Width >= maxW - 1)
            {
                this.Width -= 0.5;
                this.Height -= 0.5;
            }

            DragMove();
        }

        /// <summary>
        /// Dragging the title while maximized first restores the fit size.
        /// </summary>
        private void title_move_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (this.WindowState == WindowState.Maximized)
                    WindowFitSize();

            }
        }
        #endregion

        /// <summary>
        /// Shutting down this dispatcher ends the main UI message loop. The splash thread is a
        /// background thread, so it does not keep the process running.
        /// </summary>
        private void window_Closed(object sender, EventArgs e)
        {
            this.Dispatcher.InvokeShutdown();
        }
    }
}
