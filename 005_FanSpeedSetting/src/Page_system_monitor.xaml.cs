/*
 * Runs a WPF fan monitor and settings page. A one-second DispatcherTimer refreshes fan RPM, duty
 * and temperatures from Global.fan on every second tick, turning them into text, gauges and
 * rotated needles. Radio buttons, an offset slider and fan-table controls write mode, offset and
 * custom curves back through Global.fan. Init_SystemMonitor_UI must run first: it builds the
 * controls from support flags and sets SL_Fan_Init last, so control events raised during setup
 * write no settings. ReadSituationalMode then may override the chosen mode. An anti-dust panel
 * enlarges the gauges from saved sizes and stores a weekly schedule as a day bitmask plus a
 * 24-hour hour.
 */
using FanSpeedSetting.Common;
using CPUOC_Background;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;


namespace FanSpeedSetting
{
    /// <summary>
    /// Page_system_monitor.xaml 的互動邏輯
    /// </summary>
    public partial class Page_system_monitor : UserControl
    {
        #region Function Dll NVAPI
        /// <summary>
        /// P/Invoke entry points in NVGPU_DLL.dll. The Windows loader looks for the DLL when one of
        /// these is first called. A missing file or export surfaces at that call as
        /// DllNotFoundException or EntryPointNotFoundException, not when the page loads.
        /// </summary>
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int InitGPU_API();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_GPU_Pstate();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_GPU_LF();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_GPU_setF();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_GPU_Volt();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_GPU_Temp();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern bool CheckGPU_Thermal();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_GPU_defaultMaxTemp();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_GPU_Graphics_Clock();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_GPU_Memory_Clock();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_GPU_Processor_Clock();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Set_GPU_OVERCLOCK(bool E_Over, int OC_GPU, int OC_M, int OC_V);
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern void Get_GPU_Max_Clock();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_GPU_Boost_Clock();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_GPU_Base_Clock();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern bool Get_GPU_ALLInfo();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_GPU_Pstate_Freq(int LevelIndex, int modeIndex);
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_GPU_Overclock_range();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_GPU_Overclock_Max();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_GPU_Overclock_rangeMax();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_GPU_Overclock_rangeMin();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_Memory_range();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_Memory_range_max();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_Memory_range_min();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_Memory_OC_max();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_GPU_Memory_boost();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_GPU_Memory_base();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_Volt_range();
        /// <summary>
        /// Returns a raw native pointer rather than a managed string, so a caller must convert it
        /// with one of the Marshal.PtrToString methods.
        /// </summary>
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern nint Get_GPU_name();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern nint Get_GPU_name2();
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern void CloseGPU_API();
        #endregion

        [DllImport("NVGPU_DLL.dll")] unsafe public static extern bool run_ReadOCinfo();

        #region Function Dll NVAPI
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Set_GPU_Number(int number);
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_GPU_TotalNumber();
        /// <summary>
        /// The string parameter uses the default DllImport marshalling, which passes it to native
        /// code as an ANSI string.
        /// </summary>
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern nint Get_VFPointFile(string file_path);
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_NVDeviceID(int number);
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Set_VFOffset(int number, int vfPointIdx, int freqOffsetkHz);
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Set_ManualMode(int number);
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Set_LinearMode(int number);
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Get_GPU_Util();
        #endregion

        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Set_CoreOC(int index, int offset);
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern int Set_MEMOC(int index, int offset);
        [DllImport("NVGPU_DLL.dll")] unsafe public static extern bool Check_GPU_VRAM_Clock();


        //INI
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        public static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retStr, int bufferSize, string filePath);
        [DllImport("kernel32")] private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);


        // DLL 
        //Function INSYDEDCHU.dll access to ec
        [DllImport("InsydeDCHU.dll")] unsafe public static extern int GetDCHU_Data_Integer(int command, ref int data);
        /// <summary>
        /// The byte array is passed as a pointer to its first element; its length is not passed
        /// with it.
        /// </summary>
        [DllImport("InsydeDCHU.dll")] unsafe public static extern int SetDCHU_Data(int command, byte[] buffer);
        /// <summary>
        /// A ref byte argument passes the address of one byte. To receive a multi-byte reply, a
        /// caller passes the first element of an array by reference, and the native side writes
        /// into that array.
        /// </summary>
        [DllImport("InsydeDCHU.dll")] unsafe public static extern int GetDCHU_Data_Buffer(int command, ref byte buffer);
        [DllImport("InsydeDCHU.dll")] unsafe public static extern int ReadAppSettings(int page, int offset, int length, ref byte buffer);                 //Wrom Read
        [DllImport("InsydeDCHU.dll")] unsafe public static extern int WriteAppSettings(int page, int offset, int length, ref byte buffer);                //Wrom Write


        #region  Parameter
        /// <summary>
        /// DispatcherTimer raises Tick on the UI thread, so its handler may touch controls
        /// directly. It runs only between Open_UI and Close_UI.
        /// </summary>
        DispatcherTimer SystemMonitor_timer = new DispatcherTimer();
        /// <summary>
        /// Phase counter that alternates between 0 and 1 on each tick, so fan data is refreshed on
        /// every second tick.
        /// </summary>
        int SystemMonitor_Readcount = 0;

        /// <summary>
        /// Stays false until Init_Fan_Set_UI has finished. Handlers check it so that selection and
        /// value changes raised while the controls are being filled do not write the fan offset or
        /// the anti-dust schedule.
        /// </summary>
        bool SL_Fan_Init = false;

        /// <summary>
        /// Set to true when the CPU skin colour cannot be read from the OEM INI or converted.
        /// </summary>
        bool Change_CPUSkinColor = false;



        #endregion

        #region Fuction

        #region 
        public Page_system_monitor()
        {
            this.InitializeComponent();
        }

        public void Init_SystemMonitor_UI()
        {
            // One-second period. Combined with SystemMonitor_Readcount, the fan data is actually
            // read every two seconds.
            SystemMonitor_timer.Interval = TimeSpan.FromMilliseconds(1000);
            SystemMonitor_timer.Tick += SystemMonitor_timer_Tick;

            // Handlers are attached with +=, so each call of Init_SystemMonitor_UI adds another
            // subscription to the timer and dialog events. Repeated calls would run the handlers
            // several times per event.
            UC_DialogBox.CancelEvent += new UControl.UserControl_DialogBox.CancelHandler(UC_DialogBox_CancelEvent);
            UC_DialogBox.OKEvent += new UControl.UserControl_DialogBox.OKHandler(UC_DialogBox_OKEvent);

            GetCustomerID();
            // Compares the EC version cached in Global.RW_REG with the one the firmware reports.
            // On a mismatch it stores the new version and sets ECUpdate, which Init_Fan_Set_UI
            // reads to reload the fan defaults, so this check has to come first.
            String Old_Version = Global.RW_REG.ECVersion;
            String New_Version = Global.insyde.GetECVersion();
            if (Old_Version != New_Version)
            {
                Global.RW_REG.ECVersion = New_Version;
                Global.support_bit.ECUpdate = true;
            }

            Init_Fan_Set_UI();
            // Set only after Init_Fan_Set_UI has checked radio buttons and filled the offset
            // combo, so those programmatic changes did not reach SetFanOffset or the scheduler.
            SL_Fan_Init = true;

            // Runs after Init_Fan_Set_UI so the translated labels replace whatever content setup
            // left. ReadSituationalMode comes last because it may relabel RB_FAN_auto as Silent
            // and replace the fan-mode selection made during setup.
            LoadMultiLang();
            LoadGPUSkinColor();
            LoadCPUSkinColor();
            ReadSituationalMode();


            // Starts the polling timer; nothing is read periodically before this point.
            Open_UI();
        }

        public void GetCustomerID()
        {

            // Only the byte at index 2 of WMI package 17 is kept. No length check is made, so a
            // reply shorter than three bytes would throw IndexOutOfRangeException here.
            byte[] info = Global.insyde.GetWMIPackage(17);
            Global.support_bit.CustomerID = info[2];

        }

        private void LoadGPUSkinColor()
        {


            // Each channel is an OEM INI string converted with Convert.ToByte, so it must be a
            // decimal from 0 to 255. A missing, non-numeric or out-of-range value throws, and the
            // empty catch leaves info_GPU's foreground unchanged.
            try
            {
                Byte Color_R = Convert.ToByte(Global.RW_ini.Read_OEM("CustomSkinColor", "GPUSkinColorR"));
                Byte Color_G = Convert.ToByte(Global.RW_ini.Read_OEM("CustomSkinColor", "GPUSkinColorG"));
                Byte Color_B = Convert.ToByte(Global.RW_ini.Read_OEM("CustomSkinColor", "GPUSkinColorB"));
                // Alpha is fixed at 255, so the configured colour is always fully opaque. For
                // example, R=0, G=200 and B=255 give #FF00C8FF.
                System.Windows.Media.Color TColor = System.Windows.Media.Color.FromArgb(255, Color_R, Color_G, Color_B);
                System.Windows.Media.Brush brush = new System.Windows.Media.SolidColorBrush(TColor);

                info_GPU.Foreground = brush;
            }
            catch
            { }
        }

        private void LoadCPUSkinColor()
        {

            // Same parse as LoadGPUSkinColor but with the CPU keys. Any exception while reading or
            // converting a channel sets Change_CPUSkinColor.
            try
            {
                Byte Color_R = Convert.ToByte(Global.RW_ini.Read_OEM("CustomSkinColor", "CPUSkinColorR"));
                Byte Color_G = Convert.ToByte(Global.RW_ini.Read_OEM("CustomSkinColor", "CPUSkinColorG"));
                Byte Color_B = Convert.ToByte(Global.RW_ini.Read_OEM("CustomSkinColor", "CPUSkinColorB"));
                System.Windows.Media.Color TColor = System.Windows.Media.Color.FromArgb(255, Color_R, Color_G, Color_B);
                System.Windows.Media.Brush brush = new System.Windows.Media.SolidColorBrush(TColor);


            }
            catch
            {
                Change_CPUSkinColor = true;

            }
        }

        public void LoadMultiLang()
        {
            // Loads the active language before any Translation call, so every label below comes
            // from the same table.
            Global.MultiLang.Load_language();

            T_temp.Text = Global.MultiLang.Translation("_Temperature");                
            F_speed.Text = Global.MultiLang.Translation("_FanSpeed");
            T_temp1.Text = Global.MultiLang.Translation("_Temperature");
            F_speed2.Text = Global.MultiLang.Translation("_FanSpeed");

            //Multi Language
            T_FANSET.Text = Global.MultiLang.Translation("_FanSpeedSetting");
            RB_FAN_auto.Content = Global.MultiLang.Translation("_AUTOMATIC");
            RB_FAN_max.Content = Global.MultiLang.Translation("_MAXIMUM");
            RB_FAN_custom.Content = Global.MultiLang.Translation("_Custom");
            BTN_Reset_Fan.Content = Global.MultiLang.Translation("_Default");
            BTN_SAVE_Fan.Content = Global.MultiLang.Translation("_Save");
            RB_customFanCPU.Content = Global.MultiLang.Translation("_CPUFan");
            RB_customFanGPU1.Content = Global.MultiLang.Translation("_GPUFan");
            RB_customFanGPU2.Content = Global.MultiLang.Translation("_GPUFan2");
            T_FanAutoOffset.Text = Global.MultiLang.Translation("_Offset");
            RB_FAN_Silent.Content = Global.MultiLang.Translation("_Silent");


            //AntiDust Fan
            BTN_AntiDustSetting.Content= Global.MultiLang.Translation("_AntiDustSetting");
            BTN_AntiDustNow.Content = Global.MultiLang.Translation("_AntiDustNow");
            T_AntiDustScheduler.Text = Global.MultiLang.Translation("_AntiDustScheduler");
            CB_Resume.Content = Global.MultiLang.Translation("_AntiDustResume");
            CB_Week.Content = Global.MultiLang.Translation("_WeekSpecified");
            CB_0.Content = Global.MultiLang.Translation("_Sun");
            CB_1.Content = Global.MultiLang.Translation("_Mon");
            CB_2.Content = Global.MultiLang.Translation("_Tue");
            CB_3.Content = Global.MultiLang.Translation("_Wed");
            CB_4.Content = Global.MultiLang.Translation("_Thu");
            CB_5.Content = Global.MultiLang.Translation("_Fri");
            CB_6.Content = Global.MultiLang.Translation("_Sat");
            T_time.Text = Global.MultiLang.Translation("_Time");
            // Clearing CB_AM's items resets its selection. The index is saved first and restored
            // after the translated AM and PM entries are added back in the same order.
            int i = CB_AM.SelectedIndex;
            CB_AM.Items.Clear();
            CB_AM.Items.Add(Global.MultiLang.Translation("_AM"));
            CB_AM.Items.Add(Global.MultiLang.Translation("_PM"));
            CB_AM.SelectedIndex = i;

            // The stored schedule hour runs from 0 to 23 and is split into a 12-hour index plus
            // AM/PM. Hour 15 gives CB_H index 3 with PM, hour 0 gives index 0 with AM, and hour 12
            // gives index 0 with PM. This replaces the AM/PM index restored just above.
            if (Global.fan.AntiDust_S_Hour>=12)
            {
                CB_H.SelectedIndex = Global.fan.AntiDust_S_Hour- 12;  // Language Index;
                CB_AM.SelectedIndex = 1; // Language Index;
            }
            else
            {
                CB_H.SelectedIndex = Global.fan.AntiDust_S_Hour;    // Language Index;
                CB_AM.SelectedIndex = 0;   // Language Index;
            }
        }

        public void Open_UI()
        {
            SystemMonitor_timer.Start();
            this.page_system_monitor.Visibility = Visibility.Visible;

            // The original gauge viewbox sizes are captured only when the backup height is still
            // 0. Show_AntDustSetting_UI scales from these values and BTN_AntiDustSetting_Click
            // restores them, so capturing after a resize would compound the scaling.
            if (Global.RW_REG.barkup_VB_CPUFan_H == 0)
            {
                Global.RW_REG.barkup_VB_CPUFan_H = VB_CPUFan.Height;
                Global.RW_REG.barkup_VB_CPUFan_W = VB_CPUFan.Width;
                Global.RW_REG.barkup_VB_CPU_Temp_W = VB_temp.Width;
                Global.RW_REG.barkup_VB_CPU_Temp_H = VB_temp.Height;
            }



            // The anti-dust panel opens automatically only when the feature is supported and
            // firmware reports a run in progress (AntiDust_RunStatus 1). Otherwise it is hidden
            // and the normal fan settings show.
            if (Global.support_bit.AntiDust_Fan)
            {
                if (Global.fan.AntiDust_RunStatus == 1)
                {

                    Show_AntDustSetting_UI();
                    

                }
                else
                    grid_fan_AntiDust.Visibility = Visibility.Hidden;
            }
            else
                grid_fan_AntiDust.Visibility = Visibility.Hidden;
        }
        
        public void Close_UI()
        {
            // Stopping the timer halts polling. Both gauge values are reset to 0, so they start
            // from zero the next time data arrives.
            SystemMonitor_timer.Stop();
            this.page_system_monitor.Visibility = Visibility.Hidden;
            UC_FAN_GPU.Value = 0;
            UC_FAN_CPU.Value = 0;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            

        }

        public void UpdateUI_ModeV2()
        {
        }

        private void RBTN_GPU_Checked(object sender, RoutedEventArgs e)
        {
        }
        private void RBTN_FAN_Checked(object sender, RoutedEventArgs e)
        {            
            
        }
        private void RBTN_MEM_Checked(object sender, RoutedEventArgs e)
        {
        }
        private void RBTN_CPU_Checked(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region thread
        private void SystemMonitor_timer_Tick(object sender, EventArgs e)
        {
            // DispatcherTimer already ticks on the UI thread, so BeginInvoke only queues this
            // work. The queued delegate runs after this handler returns, so it sees
            // SystemMonitor_Readcount after the update below. Starting from 0, the first tick
            // advances the counter to 1 and the queued work reads fan data; the next tick returns
            // it to 0 and the work does nothing.
            Dispatcher.BeginInvoke(new Action(delegate
            {
                if (SystemMonitor_Readcount == 0)
                {
                    
                }
                else if (SystemMonitor_Readcount == 1)
                {
                    // Read_FanSpeed runs on a worker thread so the hardware read does not block
                    // the UI. Read_FAN_Data is called at once without waiting for it, so the
                    // values shown are whatever Global.fan holds when its own queued delegate
                    // runs.
                    Thread readFanSpeed = new Thread(Thread_Read_FanSpeed);
                    readFanSpeed.Start();
                    Read_FAN_Data();
                }
                else
                {
                    
                }

            }));
            // Two-state counter: 1 wraps to 0 and anything else increments, so the value cycles 0,
            // 1, 0, 1.
            if (SystemMonitor_Readcount == 1)
                SystemMonitor_Readcount = 0;
            else
                SystemMonitor_Readcount++;
            // This full collection and finalizer wait run on the UI thread every tick, so any time
            // they take delays queued updates and input.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        private void XTU_timer_Tick(object sender, EventArgs e)
        {
        }

        #region System Monitor
        private void Read_FAN_Data()
        {
            // Queued again on the dispatcher, so the display updates after the current tick's
            // work. The CPU readings always show; the GPU ones follow whichever of RBTN_GPU1 or
            // RBTN_GPU2 is checked.
            Dispatcher.BeginInvoke(new Action(delegate
            {

                UpdateUI_GPUFan();
                UpdateUI_CPUFan();
                UpdateUI_CPUTemp(Global.fan.Fan_CPU.remote);
                if (RBTN_GPU1.IsChecked == true)
                    UpdateUI_GPUTemp(Global.fan.Fan_GPU1.remote);
                else if (RBTN_GPU2.IsChecked == true)
                    UpdateUI_GPUTemp(Global.fan.Fan_GPU2.remote);



                //AntiDust
                if (Global.support_bit.AntiDust_Fan)
                {
                    // Applies only while the anti-dust panel is open. A running cleanup keeps the
                    // busy state. Otherwise the run button is locked if either fan shows more than
                    // 50 percent, and re-enabled if not. The percentages are parsed back from text
                    // that UpdateUI_GPUFan and UpdateUI_CPUFan just wrote, so those calls must
                    // stay before this block.
                    if (grid_fan_AntiDust.Visibility == Visibility.Visible)
                    {
                        if (Global.fan.AntiDust_RunStatus == 1)
                        {
                            UpdatUI_AntiDust_Runing();
                        }
                        else
                        {
                            int speed_cpu = Convert.ToInt16(T_CPUFan_percent_value.Text);
                            int speed_gpu = Convert.ToInt16(T_GPUFan_percent_value.Text);
                            if (speed_cpu > 50 || speed_gpu > 50)
                                UpdatUI_AntiDust_Lock();
                            else
                            {

                                UpdatUI_AntiDust_Done();
                            }
                        }

                    }
                    
                }
            }));
        }

        private void Thread_Read_FanSpeed()
        {

            // Runs off the UI thread, so it must not touch controls. It only updates the
            // Global.fan values that the UpdateUI methods read later.
            Global.fan.Read_FanSpeed();

        }

        private void UpdateUI_GPUFan() //Fan1(GPU) 自定義非標準
        {
            // rpm stays 0 when neither GPU selector is checked. A zero reading is shown as-is, so
            // the division below never receives zero.
            double rpm = 0;

            if (RBTN_GPU1.IsChecked == true)
                rpm = Global.fan.Fan_GPU1.rpm;
            else if (RBTN_GPU2.IsChecked == true)
                rpm = Global.fan.Fan_GPU2.rpm;

            if (rpm != 0)
            {
                // The raw reading is converted as 60 divided by (55.65217391304348 / 1,000,000 ×
                // raw), then doubled and rounded. A raw value of 1000 gives 60 / 0.0556522 =
                // 1078.125, doubled to 2156.25, shown as 2156. Larger raw values give lower RPM.
                rpm = 60 / (55.65217391304348 / 1000000 * rpm);
                rpm = rpm * 2;
                rpm = Math.Round(rpm, 0);
            }

            T_GPUFan_RPM_value.Text = rpm.ToString();

            int percent = 0;
            // Duty is scaled from the 0–255 range to a rounded percentage. Duty 128 gives 50.2,
            // shown as 50; duty 255 gives 100.
            if (RBTN_GPU1.IsChecked == true)
                percent = (int)Math.Round(Global.fan.Fan_GPU1.duty / 255.0 * 100, 0);
            else if (RBTN_GPU2.IsChecked == true)
                percent = (int)Math.Round(Global.fan.Fan_GPU2.duty / 255.0 * 100, 0);

            T_GPUFan_percent_value.Text = percent.ToString();
            // The yellow Turbo label replaces the number only when the percentage exceeds 10000,
            // which needs a duty above 25,500. Otherwise the text is white and the percent unit is
            // visible.
            if (percent>10000)
            {
                T_GPUFan_percent_value.Text = "Turbo";
                F_unit.Visibility = Visibility.Hidden;
                System.Windows.Media.Color TColors = System.Windows.Media.Color.FromArgb(255, 255, 255, 0);
                System.Windows.Media.Brush brushs = new System.Windows.Media.SolidColorBrush(TColors);
                T_GPUFan_percent_value.Foreground = brushs;
            }
            else
            {
                System.Windows.Media.Color TColors = System.Windows.Media.Color.FromArgb(255, 255, 255, 255);
                System.Windows.Media.Brush brushs = new System.Windows.Media.SolidColorBrush(TColors);
                T_GPUFan_percent_value.Foreground = brushs;
                F_unit.Visibility = Visibility.Visible;
            }
            // The gauge receives half the percentage using integer division, so 100 percent sets
            // 50 and 51 percent sets 25.
            UC_FAN_GPU.Value = percent / 2;
        }

        private void UpdateUI_CPUFan() //Fan1(CPU)  舊機種
        {
            // Same RPM conversion, percentage and colouring as UpdateUI_GPUFan, but always from
            // the CPU fan.
            double rpm = Global.fan.Fan_CPU.rpm;

            if (rpm != 0)
            {
                rpm = 60 / (55.65217391304348 / 1000000 * rpm);
                rpm = rpm * 2;
                rpm = Math.Round(rpm, 0);
            }

            T_CPUFan_RPM_value.Text = rpm.ToString();

            int percent = (int)Math.Round(Global.fan.Fan_CPU.duty / 255.0 * 100, 0);
            T_CPUFan_percent_value.Text = percent.ToString();
            if (percent > 10000)
            {
                T_CPUFan_percent_value.Text = "Turbo";
                System.Windows.Media.Color TColors = System.Windows.Media.Color.FromArgb(255, 255, 255, 0);
                System.Windows.Media.Brush brushs = new System.Windows.Media.SolidColorBrush(TColors);
                T_CPUFan_percent_value.Foreground = brushs;
                F_unit2.Visibility = Visibility.Hidden;
            }
            else
            {
                System.Windows.Media.Color TColors = System.Windows.Media.Color.FromArgb(255, 255, 255, 255);
                System.Windows.Media.Brush brushs = new System.Windows.Media.SolidColorBrush(TColors);
                T_CPUFan_percent_value.Foreground = brushs;
                F_unit2.Visibility = Visibility.Visible;
            }

            // Sets the gauge to half the percentage, then the int overload below rotates the CPU
            // fan needle by the full percentage.
            UC_FAN_CPU.Value = percent / 2;


            UpdateUI_CPUFan(percent);
        }

        private void UpdateUI_CPUTemp(int CPU_Temp_new)
        {
            
            // Maps the reading linearly onto a 180-degree needle sweep that starts at 225 degrees.
            // A reading of 0 gives 225, 50 gives 315, and 100 gives 405, which looks the same as
            // 45. Both needle layers share one transform instance.
            double angle = CPU_Temp_new * 1.8 + 225;
            System.Windows.Media.RotateTransform myRotateTransform = new System.Windows.Media.RotateTransform(angle);

            CPUTemp_needle_layer1.RenderTransform = myRotateTransform;
            CPUTemp_needle_layer2.RenderTransform = myRotateTransform;

            T_cpu_temp_value.Text = CPU_Temp_new.ToString();
        }

        private void UpdateUI_GPUTemp(int GPU_Temp_new)
        {
            // Skips all work when the displayed text already matches. Because a reading of 20 is
            // shown as OFF, that value never matches and is re-applied on every update.
            if (GPUTemp_value.Text == GPU_Temp_new.ToString())
                return;
            // A reading of exactly 20 is displayed as OFF, and the needle is parked at the zero
            // position of 225 degrees.
            if (GPU_Temp_new == (20))
            {
                GPU_Temp_new = 0;
                GPUTemp_value.Text = "OFF";
            }
            else
                GPUTemp_value.Text = GPU_Temp_new.ToString();


            double angle = GPU_Temp_new * 1.8 + 225;
            System.Windows.Media.RotateTransform myRotateTransform = new System.Windows.Media.RotateTransform(angle);

            GPUTemp_needle_layer1.RenderTransform = myRotateTransform;
            GPUTemp_needle_layer2.RenderTransform = myRotateTransform;
        }

        private void UpdateUI_CPUFan(int percent)
        {
            // Skips rendering when the percentage text is unchanged. Uses the same 1.8 degrees per
            // unit from 225 degrees as the temperature needles, so 50 percent points at 315.
            if (CPUFan_value1.Text == percent.ToString())
                return;

            double angle = percent *1.8 + 225;
            System.Windows.Media.RotateTransform myRotateTransform = new System.Windows.Media.RotateTransform(angle);

            CPUFAN_needle_layer3.RenderTransform = myRotateTransform;
            CPUFAN_needle_layer4.RenderTransform = myRotateTransform;
            CPUFan_value1.Text = percent.ToString();
        }
        #endregion
        #endregion

        #region Fan_Speed

        public void Init_Fan_Set_UI()
        {
            // Must run first, because every branch below reads Global.fan state.
            Global.fan.Read_FanInfo();

            // Read Default GEN which case should be update when BIOS update New EC
            if (!(Global.support_bit.ACPIBridge_Load_Default == false && Global.RW_REG.First_run != 0) || Global.support_bit.ECUpdate == true)
            {
                DebugLog.WriteDbgLog2Outlog("First_run");
                Global.fan.WMI13_LoadDefault();
                Global.fan.Read_WMI13();
                if (Global.fan.SupportCustomFan)
                    Global.fan.Write_WMI14();
                Global.fan.SetFanMode(0);
                Global.fan.SetFanOffset(0);
                Global.RW_REG.First_run = 1;
            }

            // Fan Mode
            if(Global.fan.FanMode == 1)
                RB_FAN_max.IsChecked = true;
            else if (Global.fan.FanMode == 5)
                RB_FAN_Maxq.IsChecked = true;
            else if (Global.fan.FanMode == 6)
                RB_FAN_custom.IsChecked = true;
            else if (Global.fan.FanMode == 7)
                RB_FAN_turbo.IsChecked = true;
            else
                RB_FAN_auto.IsChecked = true;

            // Without offset support, the auto-offset panel is hidden and any stored non-zero
            // offset is cleared in both Global.fan and firmware.
            if (Global.support_bit.FanOffset == false)
            {
                grid_fan_auto.Visibility = Visibility.Hidden;
                if (Global.fan.FanOffset != 0)
                {
                    Global.fan.FanOffset = 0;
                    Global.fan.SetFanOffset(0);
                }
            }


            // Fan Offset
            int maxValue = 100;
            // Offsets 0 through 100 make 101 entries, so each list index equals its value. The
            // slider and combo rely on this when they exchange SelectedIndex and Value directly.
            List<decimal> numList = new List<decimal>();
            for (int i = 0; i <= maxValue; i++)
            {
                numList.Add(i);
            }

            slider_FAN_AutoOffset.Maximum = numList.Count - 1;
            T_FanAutoMin.Text = numList[0].ToString();
            T_FanAutoMax.Text = numList[numList.Count - 1].ToString();


            comboBox_FanAutoOffset.ItemsSource = numList;
            // Any selection change this causes reaches slider_FAN_AutoOffset_ValueChanged while
            // SL_Fan_Init is still false, so the offset is not written back.
            comboBox_FanAutoOffset.Text = Global.fan.FanOffset.ToString();


            //Fan mode suppot
            if (Global.support_bit.MaxQ == false)
                SP_FANBTN.Children.Remove(SP_MaxQ);
            // Unsupported mode buttons are removed from SP_FANBTN rather than hidden, so they take
            // no layout space.
            if (Global.support_bit.FanLess == false)
                SP_FANBTN.Children.Remove(SP_Silent);
            if (Global.support_bit.TurboFan == false)
                SP_FANBTN.Children.Remove(SP_Turbo_Fan);

            // GPU1 is the default source for the GPU readings. Where the selectors are hidden,
            // this choice still drives UpdateUI_GPUFan and UpdateUI_GPUTemp.
            RBTN_GPU1.IsChecked = true;
            RBTN_GPU2.IsChecked = false;
            // Fan Custom supoort
            if (Global.fan.FanCount == 2)
            {
                // Two fans means CPU and GPU1 only, so the GPU2 table and its radio are hidden.
                // Focus events from each table bring that table to the first slot of the custom
                // layout.
                RBTN_GPU1.Visibility = Visibility.Hidden;
                RBTN_GPU2.Visibility = Visibility.Hidden;

                if (Global.fan.SupportCustomFan)
                {
                    UC_FanTable_CPU.Init(Global.fan.Fan_CPU);
                    UC_FanTable_GPU1.Init(Global.fan.Fan_GPU1);

                    UC_FanTable_GPU2.Visibility = Visibility.Hidden;
                    RB_customFanGPU2.Visibility = Visibility.Hidden;

                    UC_FanTable_CPU.FocusFanTableEvent += new UControl.UserControl_FanTable2.FocusHandler(UC_FanTable_CPU_FocusFanTableEvent);
                    UC_FanTable_GPU1.FocusFanTableEvent += new UControl.UserControl_FanTable2.FocusHandler(UC_FanTable_GPU1_FocusFanTableEvent);

                }
                else
                    SP_FANBTN.Children.Remove(SP_Custom);
            }
            else if (Global.fan.FanCount == 3)
            {
                // Three fans: the GPU selectors are shown, and all three tables are initialised
                // and wired.
                RBTN_GPU1.Visibility = Visibility.Visible;
                RBTN_GPU2.Visibility = Visibility.Visible;

                if (Global.fan.SupportCustomFan)
                {
                    UC_FanTable_CPU.Init(Global.fan.Fan_CPU);
                    UC_FanTable_GPU1.Init(Global.fan.Fan_GPU1);
                    UC_FanTable_GPU2.Init(Global.fan.Fan_GPU2);

                    UC_FanTable_CPU.FocusFanTableEvent += new UControl.UserControl_FanTable2.FocusHandler(UC_FanTable_CPU_FocusFanTableEvent);
                    UC_FanTable_GPU1.FocusFanTableEvent += new UControl.UserControl_FanTable2.FocusHandler(UC_FanTable_GPU1_FocusFanTableEvent);
                    UC_FanTable_GPU2.FocusFanTableEvent += new UControl.UserControl_FanTable2.FocusHandler(UC_FanTable_GPU2_FocusFanTableEvent);
                }
                else
                    SP_FANBTN.Children.Remove(SP_Custom);
            }
            else
            {
                // Any other fan count has no custom curves. The fan gauges are replaced by the
                // single CPU fan info block.
                RBTN_GPU1.Visibility = Visibility.Hidden;
                RBTN_GPU2.Visibility = Visibility.Hidden;

                SP_FANBTN.Children.Remove(SP_Custom);
                info_FAN_CPU.Visibility = Visibility.Visible;
                grid_GPUfan.Visibility = Visibility.Hidden;
                grid_CPUfan.Visibility = Visibility.Hidden;
                info_temp_fan_gpu.Visibility = Visibility.Hidden;
            }



            //AntiDust
            if(Global.support_bit.AntiDust_Fan)
            {
                if (Global.fan.AntiDust_S_Resume == 1)
                    CB_Resume.IsChecked = true;
                else
                    CB_Resume.IsChecked = false;

                // AntiDust_S_Day is a seven-bit mask read bit by bit: bit 0 is CB_0 (Sunday label)
                // through bit 6 for CB_6 (Saturday). A value of 65 checks Sunday and Saturday. A
                // value of 0 means no weekly schedule and leaves the day boxes untouched.
                if (Global.fan.AntiDust_S_Day == 0)
                    CB_Week.IsChecked = false;
                else
                {
                    CB_Week.IsChecked = true;
                    if ((Global.fan.AntiDust_S_Day & 1) == 1)
                        CB_0.IsChecked = true;
                    else
                        CB_0.IsChecked = false;
                    if ((Global.fan.AntiDust_S_Day & 2) == 2)
                        CB_1.IsChecked = true;
                    else
                        CB_1.IsChecked = false;
                    if ((Global.fan.AntiDust_S_Day & 4) == 4)
                        CB_2.IsChecked = true;
                    else
                        CB_2.IsChecked = false;
                    if ((Global.fan.AntiDust_S_Day & 8) == 8)
                        CB_3.IsChecked = true;
                    else
                        CB_3.IsChecked = false;
                    if ((Global.fan.AntiDust_S_Day & 16) == 16)
                        CB_4.IsChecked = true;
                    else
                        CB_4.IsChecked = false;
                    if ((Global.fan.AntiDust_S_Day & 32) == 32)
                        CB_5.IsChecked = true;
                    else
                        CB_5.IsChecked = false;
                    if ((Global.fan.AntiDust_S_Day & 64) == 64)
                        CB_6.IsChecked = true;
                    else
                        CB_6.IsChecked = false;
                }
                // Same 24-hour to 12-hour split as in LoadMultiLang.
                if (Global.fan.AntiDust_S_Hour >= 12)
                {
                    CB_H.SelectedIndex =Global.fan.AntiDust_S_Hour-12;  // Language Index;
                    CB_AM.SelectedIndex =1; // Language Index;
                }
                else
                {
                    CB_H.SelectedIndex = Global.fan.AntiDust_S_Hour;    // Language Index;
                    CB_AM.SelectedIndex = 0;   // Language Index;
                }

            }
            else
            {
                // Without anti-dust support, only the settings button is hidden.
                grid_btn_AntiDustSetting.Visibility = Visibility.Hidden;
            }
        }

        public void ReadSituationalMode()
        {
            // Byte 0 of app data (1,1,1) decides how the fan buttons are presented. 0 relabels
            // RB_FAN_auto as Silent and hides Turbo; 2 can enable Turbo; any other value keeps the
            // Automatic label without Turbo. Every path that reads the mode from app data (4,5,1)
            // maps 1 to max, 5 to MaxQ, 6 to custom and anything else to auto.
            byte[] SituationMode = Global.insyde.GetAPPData(1, 1, 1);
            Global.fan.CurrentSituationalMode = SituationMode[0];
            // Re-enabled first, so a later call clears a lock left by an earlier forced-turbo
            // state.
            RB_FAN_auto.IsEnabled = true;
            RB_FAN_max.IsEnabled = true;
            RB_FAN_custom.IsEnabled = true;
            if (SituationMode[0] == 0)
            {
                RB_FAN_auto.Content = Global.MultiLang.Translation("_Silent");
                RB_FAN_turbo.Visibility = Visibility.Hidden;

                byte[] BFanMode = Global.insyde.GetAPPData(4, 5, 1);
                // FanMode is refreshed from app data here, so later checks such as the
                // maximum-mode lock in UpdateUI_AntiDust_Status use the firmware value.
                Global.fan.FanMode = BFanMode[0];
                if (Global.fan.FanMode == 1)
                    RB_FAN_max.IsChecked = true;
                else if (Global.fan.FanMode == 5)
                    RB_FAN_Maxq.IsChecked = true;
                else if(Global.fan.FanMode == 6)
                    RB_FAN_custom.IsChecked = true;
                else
                    RB_FAN_auto.IsChecked = true;
            }
            else if (SituationMode[0] == 2)
            {
                RB_FAN_auto.Content = Global.MultiLang.Translation("_AUTOMATIC");

                if (Global.support_bit.TurboFan)
                {
                    RB_FAN_turbo.Visibility = Visibility.Visible;
                    byte[] TurboFan = Global.insyde.GetAPPData(4, 8, 1);
                    // With DTT support, byte 0 of (1,32,1) equal to 1 forces Turbo: the other main
                    // buttons are disabled and Turbo is checked regardless of the stored mode.
                    // Otherwise a Turbo byte of 1 selects Turbo, and anything else selects the
                    // stored mode.
                    if (Global.support_bit.DTT)
                    {
                        byte[] Force_Turbo_Mode = Global.insyde.GetAPPData(1, 32, 1);
                        if (Force_Turbo_Mode[0] == 1)
                        {
                            RB_FAN_auto.IsEnabled = false;
                            RB_FAN_max.IsEnabled = false;
                            RB_FAN_custom.IsEnabled = false;
                            RB_FAN_turbo.IsChecked = true;

                        }
                        else
                        {
                            if (TurboFan[0] == 1)
                                RB_FAN_turbo.IsChecked = true;
                            else
                            {
                                byte[] BFanMode = Global.insyde.GetAPPData(4, 5, 1);
                                Global.fan.FanMode = BFanMode[0];
                                if (Global.fan.FanMode == 1)
                                    RB_FAN_max.IsChecked = true;
                                else if (Global.fan.FanMode == 5)
                                    RB_FAN_Maxq.IsChecked = true;
                                else if (Global.fan.FanMode == 6)
                                    RB_FAN_custom.IsChecked = true;
                                else
                                    RB_FAN_auto.IsChecked = true;
                            }
                        }
                    }
                    else
                    {
                        // Without DTT, only a Turbo byte of 1 changes the selection. Otherwise the
                        // radio chosen in Init_Fan_Set_UI stays checked and FanMode is not
                        // re-read.
                        if (TurboFan[0] == 1)
                            RB_FAN_turbo.IsChecked = true;
                    }
                }
                else
                {
                    RB_FAN_turbo.Visibility = Visibility.Hidden;
                    byte[] BFanMode = Global.insyde.GetAPPData(4, 5, 1);
                    Global.fan.FanMode = BFanMode[0];
                    if (Global.fan.FanMode == 1)
                        RB_FAN_max.IsChecked = true;
                    else if (Global.fan.FanMode == 5)
                        RB_FAN_Maxq.IsChecked = true;
                    else if (Global.fan.FanMode == 6)
                        RB_FAN_custom.IsChecked = true;
                    else
                        RB_FAN_auto.IsChecked = true;
                }
            }
            else
            {
                RB_FAN_auto.Content = Global.MultiLang.Translation("_AUTOMATIC");
                RB_FAN_turbo.Visibility = Visibility.Hidden;
                byte[] BFanMode = Global.insyde.GetAPPData(4, 5, 1);
                Global.fan.FanMode = BFanMode[0];
                if (Global.fan.FanMode == 1)
                    RB_FAN_max.IsChecked = true;
                else if (Global.fan.FanMode == 5)
                    RB_FAN_Maxq.IsChecked = true;
                else if (Global.fan.FanMode == 6)
                    RB_FAN_custom.IsChecked = true;
                else
                    RB_FAN_auto.IsChecked = true;
            }
        }

        #region Auto Fan
        private void comboBox_FanAutoOffset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Slider positions and list indexes match (0–100), so the index is copied straight
                // across. Setting a property to the value it already holds raises no change event,
                // which ends the echo between combo and slider.
                slider_FAN_AutoOffset.Value = comboBox_FanAutoOffset.SelectedIndex;
            }
            catch
            {
            }
        }

        private void slider_FAN_AutoOffset_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            // Keeps the combo in step with the slider. The offset is written to firmware only
            // after initialisation. SelectedValue holds a decimal from numList, and Convert.ToByte
            // accepts it because entries stop at 100.
            comboBox_FanAutoOffset.SelectedIndex = (int)slider_FAN_AutoOffset.Value;
            if (SL_Fan_Init)
            {
                byte Fan_autoOffset = Convert.ToByte(comboBox_FanAutoOffset.SelectedValue);
                Global.fan.SetFanOffset(Fan_autoOffset);
            }
        }
        #endregion

        #region Fan Mode
        private void RB_FAN_auto_Checked(object sender, RoutedEventArgs e)
        {
            // Checked handlers only change which panels are visible; the matching Click handler
            // writes the mode. Programmatic IsChecked changes from Init_Fan_Set_UI and
            // ReadSituationalMode raise Checked but not Click, so restoring a saved selection
            // never resends a mode.
            grid_fan_custom.Visibility = Visibility.Hidden;
            // The offset panel appears only once setup is complete and the platform supports
            // offsets.
            if (SL_Fan_Init)
                if (Global.support_bit.FanOffset)
                    grid_fan_auto.Visibility = Visibility.Visible;
            Grid_save_reset_fan.Visibility = Visibility.Hidden;
            UI_TurboFan_CPU1.Visibility = Visibility.Hidden;
            UI_TurboFan_CPU2.Visibility = Visibility.Hidden;
            UI_TurboFan_GPU1.Visibility = Visibility.Hidden;
            UI_TurboFan_GPU2.Visibility = Visibility.Hidden;
        }
        private void RB_FAN_auto_Click(object sender, RoutedEventArgs e)
        {
            if (RB_FAN_auto.IsChecked == true)
            {
                // Mode 0 is automatic. The other Click handlers send 1 for max, 5 for MaxQ, 3 for
                // silent, 7 for turbo and 6 for custom.
                Global.fan.SetFanMode(0);
            }
        }

        private void RB_FAN_max_Checked(object sender, RoutedEventArgs e)
        {
            grid_fan_custom.Visibility = Visibility.Hidden;
            grid_fan_auto.Visibility = Visibility.Hidden;
            Grid_save_reset_fan.Visibility = Visibility.Hidden;
            UI_TurboFan_CPU1.Visibility = Visibility.Hidden;
            UI_TurboFan_CPU2.Visibility = Visibility.Hidden;
            UI_TurboFan_GPU1.Visibility = Visibility.Hidden;
            UI_TurboFan_GPU2.Visibility = Visibility.Hidden;
        }
        private void RB_FAN_max_Click(object sender, RoutedEventArgs e)
        {
            if (RB_FAN_max.IsChecked == true)
            {
                Global.fan.SetFanMode(1);
            }
        }

        private void RB_FAN_Maxq_Checked(object sender, RoutedEventArgs e)
        {
            grid_fan_custom.Visibility = Visibility.Hidden;
            grid_fan_auto.Visibility = Visibility.Hidden;
            Grid_save_reset_fan.Visibility = Visibility.Hidden;
        }
        private void RB_FAN_Maxq_Click(object sender, RoutedEventArgs e)
        {
            if (RB_FAN_Maxq.IsChecked == true)
            {
                Global.fan.SetFanMode(5);
            }
        }


        private void RB_FAN_Silent_Checked(object sender, RoutedEventArgs e)
        {
            grid_fan_custom.Visibility = Visibility.Hidden;
            grid_fan_auto.Visibility = Visibility.Hidden;
            Grid_save_reset_fan.Visibility = Visibility.Hidden;
        }
        private void RB_FAN_Silent_Click(object sender, RoutedEventArgs e)
        {
            if (RB_FAN_Silent.IsChecked == true)
                Global.fan.SetFanMode(3);
        }

        /// <summary>
        /// Turbo shows all four turbo indicators. The auto, max and custom handlers hide them
        /// again, while MaxQ and Silent leave them as they are.
        /// </summary>
        private void RB_FAN_turbo_Checked(object sender, RoutedEventArgs e)
        {
            grid_fan_custom.Visibility = Visibility.Hidden;
            grid_fan_auto.Visibility = Visibility.Hidden;
            Grid_save_reset_fan.Visibility = Visibility.Hidden;
            UI_TurboFan_CPU1.Visibility = Visibility.Visible;
            UI_TurboFan_CPU2.Visibility = Visibility.Visible;
            UI_TurboFan_GPU1.Visibility = Visibility.Visible;
            UI_TurboFan_GPU2.Visibility = Visibility.Visible;
        }

        private void RB_FAN_turbo_Click(object sender, RoutedEventArgs e)
        {

            if (RB_FAN_turbo.IsChecked == true)
            {
                Global.fan.SetFanMode(7);
            }
        }
        private void RB_FAN_custom_Checked(object sender, RoutedEventArgs e)
        {
            // Custom is the only mode that shows the fan-table editor and the Save and Default
            // buttons.
            grid_fan_custom.Visibility = Visibility.Visible;
            grid_fan_auto.Visibility = Visibility.Hidden;
            Grid_save_reset_fan.Visibility = Visibility.Visible;
            UI_TurboFan_CPU1.Visibility = Visibility.Hidden;
            UI_TurboFan_CPU2.Visibility = Visibility.Hidden;
            UI_TurboFan_GPU1.Visibility = Visibility.Hidden;
            UI_TurboFan_GPU2.Visibility = Visibility.Hidden;
        }

        private void RB_FAN_custom_Click(object sender, RoutedEventArgs e)
        {
            if (RB_FAN_custom.IsChecked == true)
                Global.fan.SetFanMode(6);
        }

        #region Save / Default
        private void BTN_SAVE_Fan_Click(object sender, RoutedEventArgs e)
        {
            // The table panel is disabled while saving and re-enabled afterwards. All three tables
            // are saved with indexes 1 to 3, Write_WMI14 sends the result, and Save stays disabled
            // until a table is edited again.
            SP_customFan1.IsEnabled = false;

            UC_FanTable_CPU.Save_FanTable(1);
            UC_FanTable_GPU1.Save_FanTable(2);
            UC_FanTable_GPU2.Save_FanTable(3);
            Global.fan.Write_WMI14();

            BTN_SAVE_Fan.IsEnabled = false;
            SP_customFan1.IsEnabled = true;
        }

        private void BTN_Reset_Fan_Click(object sender, RoutedEventArgs e)
        {
            
            // Resets only the tables in use: FanCount 1 resets CPU, 2 adds GPU1, and any other
            // value resets all three. Each reset table's selected point moves back to 0. The
            // defaults are written immediately, so no Save is needed.
            switch (Global.fan.FanCount)
            {
                case 1: 
                    UC_FanTable_CPU.Set_defult_FanTable(1);
                    UC_FanTable_CPU.change_select_T(0);
                    break;
                case 2: 
                    UC_FanTable_CPU.Set_defult_FanTable(1);
                    UC_FanTable_GPU1.Set_defult_FanTable(2);
                    UC_FanTable_CPU.change_select_T(0);
                    UC_FanTable_GPU1.change_select_T(0);
                    break;
                default:
                    UC_FanTable_CPU.Set_defult_FanTable(1);
                    UC_FanTable_GPU1.Set_defult_FanTable(2);
                    UC_FanTable_GPU2.Set_defult_FanTable(3);
                    UC_FanTable_CPU.change_select_T(0);
                    UC_FanTable_GPU1.change_select_T(0);
                    UC_FanTable_GPU2.change_select_T(0);
                    break;
            }
            Global.fan.Write_WMI14();
            BTN_SAVE_Fan.IsEnabled = false;
        }


        private void UC_FanTable_MouseMove(object sender, MouseEventArgs e)
        {
            // Save is enabled once any table's Tag string is "1". This is checked on every mouse
            // move over the tables and is never disabled here.
            String cpu_state= UC_FanTable_CPU.Tag.ToString();
            String gpu_state= UC_FanTable_GPU1.Tag.ToString();
            String gpu2_state = UC_FanTable_GPU2.Tag.ToString();

            if (cpu_state == "1"|| gpu_state == "1"|| gpu2_state=="1")
            {
                BTN_SAVE_Fan.IsEnabled = true;               
            }

        }
        #endregion


        private void RB_customFanCPU_Checked(object sender, RoutedEventArgs e)
        {
            // Each of the three slots holds exactly one table panel. All three slots are emptied
            // first because a WPF element can have only one parent, so adding a panel still
            // attached elsewhere would throw. The chosen table goes into slot 1, and the other
            // tables have their selected point reset to 0.
            SP_customFan1.Children.RemoveAt(0);
            SP_customFan2.Children.RemoveAt(0);
            SP_customFan3.Children.RemoveAt(0);
            SP_customFan1.Children.Add(SP_FanTable_CPU);
            SP_customFan2.Children.Add(SP_FanTable_GPU1);
            SP_customFan3.Children.Add(SP_FanTable_GPU2);

            UC_FanTable_GPU1.change_select_T(0);
        }
        private void RB_customFanGPU1_Checked(object sender, RoutedEventArgs e)
        {
            SP_customFan1.Children.RemoveAt(0);
            SP_customFan2.Children.RemoveAt(0);
            SP_customFan3.Children.RemoveAt(0);
            SP_customFan1.Children.Add(SP_FanTable_GPU1);
            SP_customFan2.Children.Add(SP_FanTable_CPU);
            SP_customFan3.Children.Add(SP_FanTable_GPU2);

            UC_FanTable_CPU.change_select_T(0);
            UC_FanTable_GPU2.change_select_T(0);
        }

        private void RB_customFanGPU2_Checked(object sender, RoutedEventArgs e)
        {
            SP_customFan1.Children.RemoveAt(0);
            SP_customFan2.Children.RemoveAt(0);
            SP_customFan3.Children.RemoveAt(0);
            SP_customFan1.Children.Add(SP_FanTable_GPU2);
            SP_customFan2.Children.Add(SP_FanTable_GPU1);
            SP_customFan3.Children.Add(SP_FanTable_CPU);

            UC_FanTable_CPU.change_select_T(0);
            UC_FanTable_GPU1.change_select_T(0);
        }


        private void UC_FanTable_CPU_FocusFanTableEvent()
        {
            // Runs when a table gains focus while another is selected. Checking the radio
            // afterwards raises RB_customFanCPU_Checked, which repeats the same arrangement.
            if (RB_customFanCPU.IsChecked != true)
            {
                SP_customFan1.Children.RemoveAt(0);
                SP_customFan2.Children.RemoveAt(0);
                SP_customFan3.Children.RemoveAt(0);
                SP_customFan1.Children.Add(SP_FanTable_CPU);
                SP_customFan2.Children.Add(SP_FanTable_GPU1);
                SP_customFan3.Children.Add(SP_FanTable_GPU2);
                
                UC_FanTable_GPU1.change_select_T(0);
                RB_customFanCPU.IsChecked = true;
            }
        }

        private void UC_FanTable_GPU1_FocusFanTableEvent()
        {
            if (RB_customFanGPU1.IsChecked != true)
            {
                SP_customFan1.Children.RemoveAt(0);
                SP_customFan2.Children.RemoveAt(0);
                SP_customFan3.Children.RemoveAt(0);
                SP_customFan1.Children.Add(SP_FanTable_GPU1);
                SP_customFan2.Children.Add(SP_FanTable_CPU);
                SP_customFan3.Children.Add(SP_FanTable_GPU2);

                UC_FanTable_CPU.change_select_T(0);
                UC_FanTable_GPU2.change_select_T(0);
                RB_customFanGPU1.IsChecked = true;
            }
        }
        /// <summary>
        /// Reorders without checking the current selection, then checks RB_customFanGPU2. That
        /// raises its Checked handler only when it was not already selected.
        /// </summary>
        private void UC_FanTable_GPU2_FocusFanTableEvent()
        {
            SP_customFan1.Children.RemoveAt(0);
            SP_customFan2.Children.RemoveAt(0);
            SP_customFan3.Children.RemoveAt(0);
            SP_customFan1.Children.Add(SP_FanTable_GPU2);
            SP_customFan2.Children.Add(SP_FanTable_GPU1);
            SP_customFan3.Children.Add(SP_FanTable_CPU);

            UC_FanTable_CPU.change_select_T(0);
            UC_FanTable_GPU1.change_select_T(0);
            RB_customFanGPU2.IsChecked = true;
        }
        #endregion


        #region Dialog

        private void UC_DialogBox_OKEvent()
        {
            Dispatcher.BeginInvoke(new Action(delegate
            {
            }));

        }

        private void UC_DialogBox_CancelEvent()
        {
        }

        #endregion

        #region Clock
        private void RBTN_GPU1_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void RBTN_GPU2_Checked(object sender, RoutedEventArgs e)
        {
        }



        #endregion

        #region AntiDust
        private void BTN_AntiDustSetting_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Acts as a toggle. When the panel is open, it closes: fan settings and mode buttons
            // return, the button gets a dark grey background, and the gauges go back to the sizes
            // saved in Open_UI. The GPU fan gauge reuses the CPU fan backup size.
            if (grid_fan_AntiDust.Visibility == Visibility.Visible)
            {
                grid_fan_AntiDust.Visibility = Visibility.Hidden;
                Setting_FAN.Visibility = Visibility.Visible;
                SP_FANBTN.Visibility= Visibility.Visible;
                System.Windows.Media.Color TColor = System.Windows.Media.Color.FromArgb(255, 39, 39, 39);
                System.Windows.Media.Brush brush = new System.Windows.Media.SolidColorBrush(TColor);
                BTN_AntiDustSetting.Background = brush;



                VB_CPUFan.Height = Global.RW_REG.barkup_VB_CPUFan_H;
                VB_CPUFan.Width = Global.RW_REG.barkup_VB_CPUFan_W;
                VB_GPUFan.Height = Global.RW_REG.barkup_VB_CPUFan_H;
                VB_GPUFan.Width = Global.RW_REG.barkup_VB_CPUFan_W;
                VB_temp.Width = Global.RW_REG.barkup_VB_CPU_Temp_W;
                VB_temp.Height = Global.RW_REG.barkup_VB_CPU_Temp_H;
            }
            else
            {

                Show_AntDustSetting_UI();
            }
            
        }

        private void Show_AntDustSetting_UI()
        {
            // The anti-dust view hides the fan settings, enlarges both fan gauges by 1.45 and
            // shrinks the temperature gauge to 0.8 of the saved sizes. A saved height of 100
            // becomes 145 and 80. Scaling from the backups rather than the current size keeps
            // repeated opens from growing the gauges.
            grid_fan_AntiDust.Visibility = Visibility.Visible;
            Setting_FAN.Visibility = Visibility.Hidden;
            SP_FANBTN.Visibility = Visibility.Hidden;
            BTN_AntiDustSetting.Background = r_layer2.Fill;


            VB_CPUFan.Height = Global.RW_REG.barkup_VB_CPUFan_H * 1.45;
            VB_CPUFan.Width = Global.RW_REG.barkup_VB_CPUFan_W * 1.45;
            VB_GPUFan.Height = Global.RW_REG.barkup_VB_CPUFan_H * 1.45;
            VB_GPUFan.Width = Global.RW_REG.barkup_VB_CPUFan_W * 1.45;
            VB_temp.Width = Global.RW_REG.barkup_VB_CPU_Temp_W*0.8;
            VB_temp.Height = Global.RW_REG.barkup_VB_CPU_Temp_H*0.8;


            
            // Status is read fresh from firmware before choosing between the running, locked and
            // ready states.
            Global.fan.Read_AntiDust_Status();
            UpdateUI_AntiDust_Status();
        }


        private void BTN_AntiDustNow_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Status 0 starts a cleanup run and anything else stops it. The UI is switched first,
            // so the button shows the new state before the firmware call returns.
            if (Global.fan.AntiDust_RunStatus == 0)
            {
                UpdatUI_AntiDust_Runing();
                Global.fan.RunAntiDustMode();
            }
            else
            {
                UpdatUI_AntiDust_Done();
                Global.fan.AntiDust_Done();
            }
        }

        public void UpdatUI_AntiDust_Runing()
        {
            // The gauge flags are set only on the transition, so calling this every polling cycle
            // does not reassign them. The CPU gauge's flag stands for both gauges.
            if(UC_FAN_CPU.AntiDustMode == false)
            {
                UC_FAN_CPU.AntiDustMode= true;
                UC_FAN_GPU.AntiDustMode =true;
            }
            BTN_AntiDustNow.Content = Global.MultiLang.Translation("_AntiDustRuning");
            BTN_AntiDustNow.IsEnabled = false;
            // Hides the settings toggle while a run is in progress, so the panel cannot be closed
            // from it.
            BTN_AntiDustSetting.Visibility = Visibility.Hidden;
        }

        public void UpdateUI_AntiDust_Status()
        {
            // Show_AntDustSetting_UI makes the panel visible before calling back here, so the
            // hidden check stops the two methods from calling each other again.
            if (Global.fan.AntiDust_RunStatus == 1)
            {
                UpdatUI_AntiDust_Runing();
                if(grid_fan_AntiDust.Visibility == Visibility.Hidden)
                    Show_AntDustSetting_UI();
            }
            else
            {
                int speed_cpu = Convert.ToInt16(T_CPUFan_percent_value.Text);
                int speed_gpu = Convert.ToInt16(T_GPUFan_percent_value.Text);
                // Locked when either fan shows more than 50 percent or the fan mode is 1
                // (maximum). For example, CPU 40 and GPU 60 locks, while both at 50 allows a run.
                // Unlike Read_FAN_Data, this check also looks at FanMode.
                if (!(speed_cpu <= 50 && speed_gpu <= 50) || Global.fan.FanMode==1)
                    UpdatUI_AntiDust_Lock();
                else
                    UpdatUI_AntiDust_Done();

            }


        }

        public void UpdatUI_AntiDust_Done()
        {
            // Clears the gauge flags only if they are set, re-enables the run button and shows the
            // settings toggle again.
            if (UC_FAN_CPU.AntiDustMode == true)
            {
                UC_FAN_CPU.AntiDustMode = false;
                UC_FAN_GPU.AntiDustMode =false;
            }
            BTN_AntiDustNow.IsEnabled = true;
            BTN_AntiDustNow.Content = Global.MultiLang.Translation("_AntiDustNow");
            BTN_AntiDustSetting.Visibility = Visibility.Visible;
        }

        public void UpdatUI_AntiDust_Lock()
        {
            // The button is disabled with the note text, but the settings toggle stays visible so
            // the panel can still be closed.
            BTN_AntiDustNow.Content = Global.MultiLang.Translation("_AntiDustNote");
            BTN_AntiDustNow.IsEnabled = false;
            BTN_AntiDustSetting.Visibility = Visibility.Visible;
        }


        private void Set_AntiDustFan_Scheduler()
        {
            // Both values stay 0 when the weekly box is unchecked, and the call below sends them
            // as 0.
            int day = 0, hours=0 ;

            if (CB_Week.IsChecked == true)
            {
                
                // Converts the 12-hour picker back to 0–23: PM with index 3 gives 15, and AM with
                // index 0 gives 0.
                if (CB_AM.SelectedIndex == 1)
                    hours = CB_H.SelectedIndex + 12;
                else
                    hours = CB_H.SelectedIndex;

                // Builds the same day mask that Init_Fan_Set_UI decodes. Sunday and Wednesday give
                // 1 | 8 = 9.
                if (CB_0.IsChecked == true)
                    day |= 1;
                if (CB_1.IsChecked == true)
                    day |= 2;
                if (CB_2.IsChecked == true)
                    day |= 4;
                if (CB_3.IsChecked == true)
                    day |= 8;
                if (CB_4.IsChecked == true)
                    day |= 16;
                if (CB_5.IsChecked == true)
                    day |= 32;
                if (CB_6.IsChecked == true)
                    day |= 64;
                // If the weekly box is checked but no day is selected, the box is unchecked and
                // all days are checked for display. The call below still sends day as 0, with
                // hours taken from the picker.
                if (day == 0)
                {
                    CB_Week.IsChecked = false;
                    CB_0.IsChecked = true;
                    CB_1.IsChecked = true;
                    CB_2.IsChecked = true;
                    CB_3.IsChecked = true;
                    CB_4.IsChecked = true;
                    CB_5.IsChecked = true;
                    CB_6.IsChecked = true;

                }
            }

            // Resume is sent as 1 or 0 together with the mask and hour.
            if (CB_Resume.IsChecked == true)
                Global.fan.SetAntiDust_Scheduler(1, day, hours);
            else
                Global.fan.SetAntiDust_Scheduler(0, day, hours);
        }



        private void Scheduler_Click(object sender, RoutedEventArgs e)
        {
            // Each click resends the day mask, hour and resume flag together.
            Set_AntiDustFan_Scheduler();
        }

        /// <summary>
        /// Ignored until SL_Fan_Init is set, so selections changed during Init_Fan_Set_UI do not
        /// write the schedule. After that, each change resends the whole schedule.
        /// </summary>
        private void Scheduler_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SL_Fan_Init)
                Set_AntiDustFan_Scheduler();
        }



        #endregion

    }


    #endregion
    #endregion
}
