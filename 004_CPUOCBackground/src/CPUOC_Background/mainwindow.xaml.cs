/*
 * Runs a background window that watches an event log for "cpuoc_bg_" command entries and turns
 * each one into CPU tuning work through the shared CPU_XTU wrapper. The commands start or stop a
 * once-per-second sampler, reapply tuning values read through DCHU, reset to defaults, or apply a
 * stored ratio offset. The constructor reads platform flags through DCHU once: the customer id,
 * whether this program owns undervolting, and whether overclocking is supported. The tuning
 * routines consult these flags later. The event handler and the timer callback are both
 * synchronized on the instance and share one lazily created XTUInfo. Each command pauses the
 * sampler, waits a second, tunes, sets XTUInfo to null, and resumes the sampler if it was wanted.
 * Each tuning routine writes only the controls the SDK lists, confirms each write with
 * DoubleCheckXTUAndReWriteXTU, calls ApplyChanges once at the end and emits one accumulated debug
 * log.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using CPUOC_Launcher;
using Intel.Overclocking.SDK.Tuning;
using System.Diagnostics;
using System.ComponentModel;
using System.Threading;
using System.Timers;
using System.Runtime.CompilerServices;
using CC.SystemMonitor;

namespace CPUOC_Background
{
    public partial class MainWindow : Window
    {
        //XTU setting
        EventLog inlog;
        /// <summary>
        /// Wrapper shared by the sampler and every tuning routine. Whichever code finds it null
        /// builds a new one and calls init_xtu. Most command handlers set it back to null after
        /// tuning, so the next tick or command starts from a new instance and nothing held by the
        /// old one carries over.
        /// </summary>
        CPU_XTU XTUInfo;
        /// <summary>
        /// Values compared with custom_id, the byte taken from the WMI 17 package. Only Braritix is
        /// tested in this class. It gates the graphics voltage writes in SetXTU and
        /// SetXTUFromInsydeBuffer_Performance.
        /// </summary>
        public enum Customer
        {
            Standard    = 0,            
            Braritix     = 1,            
            SOLRELOR         = 2,
            Dorletia      = 3,
            Gigabyte    = 4,
            MIVOLIX       = 5,
            Britedor     = 6,
        }

        /// <summary>
        /// Holds the result of the most recent Write_XTU call. Each tuning routine overwrites it
        /// before logging, and no code branches on it.
        /// </summary>
        bool SetXTUReturnValue = false;
        /// <summary>
        /// True when the _DCHU_0x60_BIT6 mask test in CheckUnderVoltingController fails. SetXTU,
        /// SetXTUFromInsydeBuffer_Performance and LoadBIOSDefault write core, cache and graphics
        /// voltages only while it is true. SetXTUFromXTU_Default does not consult it.
        /// </summary>
        bool IsControlCenterControlCPUUnderVolting = false;
        /// <summary>
        /// Byte 2 of the WMI 17 package, set once by GetCustomId. It stays 0, the Standard value,
        /// if that call throws before assigning.
        /// </summary>
        byte custom_id = 0;
        /// <summary>
        /// Set once in the constructor. Only the reset command (107) checks it. On systems without
        /// support, reset is skipped while the other commands still tune.
        /// </summary>
        bool IsSupportCPUOC = false;
        /// <summary>
        /// Created with the window and reused for every start and stop command; it is never
        /// replaced. No SynchronizingObject is set, so Elapsed fires on thread-pool threads. That
        /// is why ReadCPUData_Elapsed and the event handler both lock the instance.
        /// </summary>
        System.Timers.Timer Read_CPU_Data_Timer = new System.Timers.Timer();
        /// <summary>
        /// Remembers whether the last start/stop command was a start. The tuning commands restart
        /// the sampler after their work only when this is true, so a sampler that was stopped or
        /// never started stays off.
        /// </summary>
        bool IsCPUOC_Open = false;

        /// <summary>
        /// Each step runs once. The flags read here are never refreshed, so a change in the DCHU
        /// values takes effect only when a new window is constructed.
        /// </summary>
        public MainWindow()
        {
            // Builds the window's XAML content. It must come first, as in any WPF window, before
            // code-behind touches anything defined there.
            InitializeComponent();

            // Subscribes to the command log before the platform flags are read. The handler needs
            // no flag for the start, stop and tuning dispatch itself.
            InitialEventLog();
            GetCustomId();
            CheckUnderVoltingController();
            CheckSupportCPUOC();
        }

        /// <summary>
        /// Support needs two independent tests to pass at once. The low byte of DCHU item 16 must
        /// contain every bit of _DCHU_0x10_BIT6, and item 122 must contain every bit of
        /// _DCHU_0x7a_BIT23. If either test fails the flag is false and the reset command does
        /// nothing but pause and resume.
        /// </summary>
        private void CheckSupportCPUOC()
        {            
            // Filled in place by GetDCHU_Data through the ref parameter.
            int nData = 0;
            DCHU.GetDCHU_Data(16, ref nData);
            // GetBytes follows machine byte order. On little-endian machines Data16[0] is the
            // least significant byte of nData, so a mask bit that appears only in a higher byte is
            // ignored by the test below.
            byte[] Data16 = BitConverter.GetBytes(nData);
            
            // Both halves must hold. For example, a low byte with all mask bits set but
            // GetWmi122Bit23 returning 0 still gives false, and so does the reverse.
            if (( (Data16[0] & DCHUString._DCHU_0x10_BIT6) == DCHUString._DCHU_0x10_BIT6) && (GetWmi122Bit23() == 1) )
            {
                IsSupportCPUOC = true;                
            }
            else
            {
                IsSupportCPUOC = false;
            }

            // Logged once at startup so the support decision can be matched against later reset
            // behaviour.
            DebugLog.WriteDbgLog2Outlog("cpuoc_bg, CheckSupportCPUOC, IsSupportCPUOC=" + IsSupportCPUOC.ToString());
        }

        /// <summary>
        /// Turns the masked test on DCHU item 122 into 1 or 0 so the caller can compare it with 1.
        /// Every bit of the mask must be set; a partial match returns 0.
        /// </summary>
        private int GetWmi122Bit23()
        {
            // Starts at 0 and is overwritten by the ref fill below.
            int nValue = 0;
            DCHU.GetDCHU_Data(122, ref nValue);

            if ((nValue & DCHUString._DCHU_0x7a_BIT23) == DCHUString._DCHU_0x7a_BIT23)
                return 1;
            else
                return 0;
        }

        /*
            1.  Update Per Second Start, update cpuoc per second
            2.  Update Per Second Stop, stop update cpuoc per second
            3.  SetXTU From CPUOC App Event
            4.  Reset XTU Info
            5.  SetXTU From Fn+9 key set XTU
            6.  OEM button load default
            7.  Set update XTU_Default using eventlog            */
        #region InitialEventLog

        private void InitialEventLog()
        {
            // Creates the EventLog instance before the try. The catch and the subscription after
            // it can then use inlog even if setting Source or Log throws.
            inlog = new EventLog();

            // Source and Log are set inside the try. A failure there is caught, and the
            // subscription below is still attempted.
            try
            {
                // Source names where entries written through this instance are recorded. Any
                // source that writes into PowerBiosServerLog triggers EntryWritten below.
                inlog.Source = "PowerBiosServerSource";
                // Log selects the event log whose new entries raise EntryWritten. Commands reach
                // this window only through entries written to this log.
                inlog.Log = "PowerBiosServerLog";
            }
            catch(Exception e)
            {
                inlog.WriteEntry(e.Message);
            }

            // The handler is attached before raising is enabled, so no entry can arrive without a
            // subscriber. Events come on a system thread, not the window's dispatcher thread,
            // because no SynchronizingObject is set.
            inlog.EntryWritten += new EntryWrittenEventHandler(inlog_EntryWritten);
            // Entries start flowing to inlog_EntryWritten only after this is set to true.
            inlog.EnableRaisingEvents = true;
        }

        // one at a time with the timer's reading, as both use and renew XTUInfo
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void inlog_EntryWritten(object sender, EntryWrittenEventArgs e)
        {            
            // Lower-casing lets the checks below match any casing of the tag and of the hex-like
            // codes, for example "CPUOC_BG_10A" as "10a".
            string message = e.Entry.Message.ToLower();

            // Entries without the cpuoc_bg_ tag are ignored silently. Only tagged entries are
            // treated as commands, and tagged entries with an unknown code reach the error log at
            // the end.
            if(message.Contains("cpuoc_bg_"))
            {
                //1.  Update Per Second Start, update cpuoc per second
                if(message.Contains("104"))
                {
                    // Codes are tested by substring in the fixed order 104, 105, 106, 107, 108,
                    // 10a, 10b, and the first code found anywhere in the text wins. For example,
                    // "cpuoc_bg_105" runs only the stop branch, and a message containing both 104
                    // and 106 runs only the start branch.
                    DebugLog.WriteDbgLog2Outlog("cpuoc_bg, inLog=" + message + ", Update Per Secnod Start");
                    // GetBytes(1) gives four bytes. The length argument 0x1 is the same one-byte
                    // length used by the ReadAppSettings calls below, so the slot at page 6,
                    // offset 0xfe receives the first byte, which is 1 on little-endian machines.
                    // The stop branch writes 0 into the same slot.
                    byte[] bStart = BitConverter.GetBytes(1);
                    DCHU.WriteAppSettings(6, 0xfe, 0x1, bStart);

                    // Removing the handler before adding it keeps exactly one subscription.
                    // Repeated 104 commands therefore do not make each tick run the sampler twice.
                    // Removing a delegate that is not attached does nothing, so the first start is
                    // also fine.
                    Read_CPU_Data_Timer.Elapsed -= new ElapsedEventHandler(ReadCPUData_Elapsed);
                    Read_CPU_Data_Timer.Elapsed += new ElapsedEventHandler(ReadCPUData_Elapsed);
                    // The interval is in milliseconds, so the timer ticks once per second. Each
                    // tick performs one full read and five app-settings writes.
                    Read_CPU_Data_Timer.Interval = 1000;
                    // Calling Start on a timer that is already running only keeps it enabled, so a
                    // repeated 104 causes no extra ticks.
                    Read_CPU_Data_Timer.Start();

                    // Recorded after the timer starts. The tuning branches test it to decide
                    // whether to resume sampling after their work.
                    IsCPUOC_Open = true;
                }
                //2.  Update Per Second Stop, stop update cpuoc per second
                else if(message.Contains("105"))
                {
                    // Logged before the settings write and the timer stop, so the entry appears
                    // even if a later call throws.
                    DebugLog.WriteDbgLog2Outlog("cpuoc_bg, inLog=" + message + ", Update Per Secnod Stop");
                    // Clears the same page 6, offset 0xfe slot that the start branch sets to 1.
                    byte[] bStop = BitConverter.GetBytes(0);
                    DCHU.WriteAppSettings(6, 0xfe, 0x1, bStop);

                    // Stops the timer only if it is running. IsCPUOC_Open is cleared either way,
                    // so later tuning commands will not restart it.
                    if ((Read_CPU_Data_Timer != null) && (Read_CPU_Data_Timer.Enabled))
                    {
                        Read_CPU_Data_Timer.Stop();
                    }

                    // From here on no tuning command resumes the sampler until another 104
                    // arrives.
                    IsCPUOC_Open = false;
                }
                //3.  SetXTU From CPUOC App Event
                else if(message.Contains("106"))
                {
                    // Every tuning command below follows the same shape: pause the sampler if it
                    // is running and wanted, wait one second, tune, set XTUInfo to null, and
                    // resume only if sampling is still wanted.
                    DebugLog.WriteDbgLog2Outlog("cpuoc_bg, inLog=" + message + ", SetXTU From CPUOC");

                    // With the timer stopped, tick threads do not pile up waiting for the instance
                    // lock while this handler, which holds that lock, sleeps and tunes.
                    if ((Read_CPU_Data_Timer != null) && (Read_CPU_Data_Timer.Enabled) && IsCPUOC_Open)
                    {
                        Read_CPU_Data_Timer.Stop();
                        DebugLog.WriteDbgLog2Outlog("cpuoc_bg, inLog=" + message + ", SetXTU From CPUOC, Read_CPU_Data_Timer.Stop()");
                    }

                    // A fixed one-second pause before the SDK is touched. It runs while the
                    // handler holds the instance lock, so no tick can run in between.
                    Thread.Sleep(1000);
                    // Reapplies the stored tuning and commits it with one ApplyChanges call at the
                    // end of SetXTU.
                    SetXTU();
                    // Setting the wrapper to null makes the next tick or command build a new one
                    // with init_xtu instead of reusing the instance that just tuned.
                    XTUInfo = null;

                    // Resumes sampling only if the timer is stopped and the last start/stop
                    // command was a start. A 106 that arrives when sampling was never started
                    // leaves the timer off.
                    if ((Read_CPU_Data_Timer != null) && (!Read_CPU_Data_Timer.Enabled) && IsCPUOC_Open)
                    {
                        Read_CPU_Data_Timer.Start();
                        DebugLog.WriteDbgLog2Outlog("cpuoc_bg, inLog=" + message + ", SetXTU From CPUOC, Read_CPU_Data_Timer.Start()");
                    }
                }
                //4.  Reset XTU Info
                else if(message.Contains("107"))
                {
                    // Reset follows the same pause, wait and resume frame as 106. The tuning step
                    // is chosen inside ResetXTUInfo according to power mode.
                    DebugLog.WriteDbgLog2Outlog("cpuoc_bg, inLog=" + message + ", ResetXTUInfo");

                    // The same pause rule as the other tuning commands: stop the timer only when
                    // it is running and sampling is wanted.
                    if ((Read_CPU_Data_Timer != null) && (Read_CPU_Data_Timer.Enabled) && IsCPUOC_Open)
                    {
                        Read_CPU_Data_Timer.Stop();
                        DebugLog.WriteDbgLog2Outlog("cpuoc_bg, inLog=" + message + ", ResetXTUInfo, Read_CPU_Data_Timer.Stop()");
                    }

                    // The wait happens even when support is false, so on an unsupported system
                    // this command costs one second and only pauses and resumes the sampler.
                    Thread.Sleep(1000);
                    // Reset runs only when CheckSupportCPUOC found both required bits. In that
                    // case XTUInfo is also set to null afterwards. On unsupported systems the
                    // current wrapper is kept.
                    if(IsSupportCPUOC)
                    {
                        ResetXTUInfo();
                        XTUInfo = null;
                    }                    

                    // Sampling resumes under the same condition as in 106, whether or not the
                    // reset ran.
                    if ((Read_CPU_Data_Timer != null) && (!Read_CPU_Data_Timer.Enabled) && IsCPUOC_Open)
                    {
                        Read_CPU_Data_Timer.Start();
                        DebugLog.WriteDbgLog2Outlog("cpuoc_bg, inLog=" + message + ", SetXTU From CPUOC, Read_CPU_Data_Timer.Start()");
                    }
                }
                //5.  SetXTU From Fn+9 key set XTU
                else if(message.Contains("108"))
                {
                    // Handled exactly like 106; only the log texts differ, which lets the log tell
                    // the two sources apart.
                    DebugLog.WriteDbgLog2Outlog("cpuoc_bg, inLog=" + message + ", SetXTU From FnKey");

                    // The same pause rule as 106: the timer is stopped only if it is running and
                    // sampling is wanted.
                    if ((Read_CPU_Data_Timer != null) && (Read_CPU_Data_Timer.Enabled) && IsCPUOC_Open)
                    {
                        Read_CPU_Data_Timer.Stop();
                        DebugLog.WriteDbgLog2Outlog("cpuoc_bg, inLog=" + message + ", SetXTU From FnKey, Read_CPU_Data_Timer.Stop()");
                    }

                    // Waits with the instance lock held, so the sampler cannot run between this
                    // pause and SetXTU.
                    Thread.Sleep(1000);
                    SetXTU();                    
                    XTUInfo = null;

                    if ((Read_CPU_Data_Timer != null) && (!Read_CPU_Data_Timer.Enabled) && IsCPUOC_Open)
                    {
                        Read_CPU_Data_Timer.Start();
                        DebugLog.WriteDbgLog2Outlog("cpuoc_bg, inLog=" + message + ", SetXTU From CPUOC, Read_CPU_Data_Timer.Start()");
                    }
                }
                //6.  OEM button load default
                else if (message.Contains("10a"))
                {
                    // Restores defaults through LoadBIOSDefault. That method reads the power mode
                    // itself and picks which controls to reset.
                    DebugLog.WriteDbgLog2Outlog("cpuoc_bg, inLog=" + message + ", BIOS Load Default");

                    // The same pause rule as the other tuning commands.
                    if ((Read_CPU_Data_Timer != null) && (Read_CPU_Data_Timer.Enabled) && IsCPUOC_Open)
                    {
                        Read_CPU_Data_Timer.Stop();
                        DebugLog.WriteDbgLog2Outlog("cpuoc_bg, inLog=" + message + ", BIOS Load Default, Read_CPU_Data_Timer.Stop()");
                    }

                    Thread.Sleep(1000);
                    // Runs unconditionally, unlike reset, which also reaches LoadBIOSDefault but
                    // only on supported systems in power mode 2 without a saved flag.
                    LoadBIOSDefault();
                    XTUInfo = null;

                    if ((Read_CPU_Data_Timer != null) && (!Read_CPU_Data_Timer.Enabled) && IsCPUOC_Open)
                    {
                        Read_CPU_Data_Timer.Start();
                        DebugLog.WriteDbgLog2Outlog("cpuoc_bg, inLog=" + message + ", SetXTU From CPUOC, Read_CPU_Data_Timer.Start()");
                    }
                }
                //7.  Set update XTU_Default using eventlog
                else if (message.Contains("10b"))
                {
                    // Applies the stored ratio offset on top of the SDK defaults, mirrors the new
                    // ratios into DCHU and sets the saved flag.
                    DebugLog.WriteDbgLog2Outlog("cpuoc_bg, inLog=" + message + ", SetCPU_OC_Default_Offset");

                    // The same pause rule as the other tuning commands.
                    if ((Read_CPU_Data_Timer != null) && (Read_CPU_Data_Timer.Enabled) && IsCPUOC_Open)
                    {
                        Read_CPU_Data_Timer.Stop();
                        DebugLog.WriteDbgLog2Outlog("cpuoc_bg, inLog=" + message + ", SetCPU_OC_Default_Offset, Read_CPU_Data_Timer.Stop()");
                    }

                    Thread.Sleep(1000);
                    // The only command here that also calls DCHU.SetCoreRatio and
                    // DCHU.SetIsSavedFlag; the others only write to the SDK.
                    SetCPU_OC_Default_Offset();
                    XTUInfo = null;

                    if ((Read_CPU_Data_Timer != null) && (!Read_CPU_Data_Timer.Enabled) && IsCPUOC_Open)
                    {
                        Read_CPU_Data_Timer.Start();
                        DebugLog.WriteDbgLog2Outlog("cpuoc_bg, inLog=" + message + ", SetXTU From CPUOC, Read_CPU_Data_Timer.Start()");
                    }
                }
                else
                {
                    // A tagged entry with none of the known codes is logged here and otherwise
                    // ignored; no timer state changes.
                    DebugLog.WriteDbgLog2Outlog("cpuoc_bg, inLog Error, log=" + message);
                }
            }
        }
       
        /// <summary>
        /// Timer tick. It samples the CPU through XTUInfo and publishes five readings into
        /// app-settings page 6. Being synchronized on the instance, it never overlaps a command
        /// handler, so it cannot read through a wrapper that is being retuned or replaced.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void ReadCPUData_Elapsed(Object sender, ElapsedEventArgs e)
        {
            // The first tick after startup, or after a command set XTUInfo to null, pays the cost
            // of building and initialising a new wrapper.
            if (XTUInfo == null)
            {
                XTUInfo = new CPU_XTU();
                XTUInfo.init_xtu();
                DebugLog.WriteDbgLog2Outlog("CPUOC_BG, ReadCPUData_Elapsed, XTUInfo == null");
            }   
            
            //read CPU information
            XTUInfo.Read_XTU_INFO();
            // The readings are packed with no gaps on page 6. Frequency takes 4 bytes at 0x9, and
            // 0x9+4 gives 0xd. Voltage takes 8 bytes at 0xd, and 0xd+8 gives 0x15. Usage takes 1
            // byte at 0x15, temperature 1 byte at 0x16, and memory frequency 4 bytes at 0x17,
            // ending before 0x1b.
            byte[] reading = BitConverter.GetBytes(XTUInfo.myCPUData.Current_freq_speed);
            DCHU.WriteAppSettings(6, 0x9, 0x4, reading);

            // Converting to double fixes the size at 8 bytes, matching the 0x8 length and filling
            // 0xd to 0x14 exactly, whatever type Current_voltage has.
            double current_voltage = Convert.ToDouble(XTUInfo.myCPUData.Current_voltage);
            byte[] voltageReading = BitConverter.GetBytes(current_voltage);
            DCHU.WriteAppSettings(6, 0xd, 0x8, voltageReading);

            // One-byte slot. If the reading's type is wider than a byte, only the first byte, the
            // lowest on little-endian machines, fits. For example, 300 would be read back as 44.
            reading = BitConverter.GetBytes(XTUInfo.myCPUData.Current_usage);
            DCHU.WriteAppSettings(6, 0x15, 0x1, reading);

            // Temperature also gets a single byte at 0x16, under the same low-byte rule as usage.
            reading = BitConverter.GetBytes(XTUInfo.myCPUData.Current_Temp);
            DCHU.WriteAppSettings(6, 0x16, 0x1, reading);

            // Memory frequency takes the last 4 bytes of the block, at 0x17 to 0x1a.
            reading = BitConverter.GetBytes(XTUInfo.myMemoryData.current_freq_speed);
            DCHU.WriteAppSettings(6, 0x17, 0x4, reading);            
        }        

        

        #endregion InitialEventLog        

        /// <summary>
        /// Takes byte 2 of the WMI 17 package as the customer id. The package must hold at least
        /// three bytes, or the indexing throws out of the constructor.
        /// </summary>
        private void GetCustomId()
        {
            byte[] Data17 = DCHU.GetWMIPackage(DCHUString._SMI_CPUUnderVoltAPI_Wmi17);

            custom_id = Data17[2];
            DebugLog.WriteDbgLog2Outlog("CPUOC_BG, custom_id=" + custom_id.ToString());            
        }

        /// <summary>
        /// The test is inverted: every bit of _DCHU_0x60_BIT6 set means this program does not
        /// control undervolting. For example, a value with the mask bits set gives false and skips
        /// all voltage writes in the routines that check the flag; any mask bit clear gives true.
        /// </summary>
        private void CheckUnderVoltingController()
        {
            int nValue = 0;            
            DCHU.GetDCHU_Data(DCHUString._DCHU_0x60_Reg, ref nValue);
            if ((nValue & DCHUString._DCHU_0x60_BIT6) == DCHUString._DCHU_0x60_BIT6)
            {
                IsControlCenterControlCPUUnderVolting = false;                
            }
            else
            {
                IsControlCenterControlCPUUnderVolting = true;
            }

            DebugLog.WriteDbgLog2Outlog("CPUOC_BG, IsControlCenterControlCPUUnderVolting=" + IsControlCenterControlCPUUnderVolting.ToString());                 
        }
                        
        /// <summary>
        /// Reapplies the tuning values returned by the DCHU getters: power limits, VR current, ten
        /// ratio limits and, when the undervolting flag is true, core and cache voltages. For
        /// Customer.Braritix it also sets graphics voltage. Each control is written only if the SDK
        /// lists it; a missing control is logged and skipped. Nothing is committed until the single
        /// ApplyChanges call at the end.
        /// </summary>
        private void SetXTU()
        {
            // Log text is gathered across the whole pass and written once at the end, so one entry
            // covers every control.
            string outlog = "";
            DebugLog.WriteDbgLog2Outlog("CPUOC_BG, SetXTU");

            // Reused for each control's staged default. bRestartRequired is overwritten by every
            // write and only reported in the log.
            decimal SetPLValue = 0;
            bool bRestartRequired = false;

            //instance Intel OC SDK
            if (XTUInfo == null)
            {
                // Built here only when no tick or earlier command left a live wrapper.
                XTUInfo = new CPU_XTU();
                XTUInfo.init_xtu();
                DebugLog.WriteDbgLog2Outlog("CPUOC_BG, SetXTU XTUInfo == null, init_xtu()");
            }                      
            
            // Called before any myCPUData default field is read below.
            XTUInfo.Read_package_WMI18();
            #region No Physical Lock
            //Power Limit 1            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.power_limit_1) != null)
            {
                // Each power limit is written twice. The myCPUData default goes first and its
                // result is discarded; then the DCHU value is written, and only that second result
                // is logged and verified.
                SetPLValue = Convert.ToDecimal(XTUInfo.myCPUData.PL1_Default);
                XTUInfo.Write_XTU((uint)XTU_tuning_control_id.power_limit_1, SetPLValue, out bRestartRequired);
                
                // DoubleCheckXTUAndReWriteXTU compares by decimal value, so the same decimal must
                // be written and checked. For example, 45.0 and 45 count as equal there.
                decimal PL1Value = Convert.ToDecimal(DCHU.GetPowerLimit1CurrentValue());
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.power_limit_1, PL1Value, out bRestartRequired);                
                outlog += "CPUOC_BG, SetXTU PL1=" + PL1Value.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                // Re-reads ProposedValue and rewrites up to twice if the SDK did not keep the
                // value just written.
                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.power_limit_1, PL1Value);
            }
            else
            {
                // A missing control is only logged; the pass continues with the next one and still
                // reaches ApplyChanges.
                outlog += "CPUOC_BG, SetXTU ERROR, PL1 == null\r\n";
            }            

            //Power Limit Time Window
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.power_limit_time_window) != null)
            {
                // The time window follows the same default-then-stored order as PL1.
                SetPLValue = Convert.ToDecimal(XTUInfo.myCPUData.PLTime_Default);
                XTUInfo.Write_XTU((uint)XTU_tuning_control_id.power_limit_time_window, SetPLValue, out bRestartRequired);

                // This stored value replaces the default staged just before, and only this one is
                // verified.
                decimal PowerLimitTimeValue = Convert.ToDecimal(DCHU.GetPowerLimitTimeValue());
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.power_limit_time_window, PowerLimitTimeValue, out bRestartRequired);                
                outlog += "CPUOC_BG, SetXTU PL Time=" + PowerLimitTimeValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.power_limit_time_window, PowerLimitTimeValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTU ERROR, PL Time == null\r\n";
            }
            
            //Power Limit 2
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.power_limit_2) != null)
            {                
                // PL2 follows the same default-then-stored order as PL1 and the time window.
                SetPLValue = Convert.ToDecimal(XTUInfo.myCPUData.PL2_Default);
                XTUInfo.Write_XTU((uint)XTU_tuning_control_id.power_limit_2, SetPLValue, out bRestartRequired);
                
                decimal PL2Value = Convert.ToDecimal(DCHU.GetPowerLimit2CurrentValue());
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.power_limit_2, PL2Value, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTU PL2=" + PL2Value.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.power_limit_2, PL2Value);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTU ERROR, PL2 == null\r\n";
            }             
            
            //Intel(R) Dynamic Tuning
            
            //CPU VR Current
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.cpu_vr_voltage_limit) != null)
            {
                // VR has three cases. A vr_auto of 1 writes decimal.MaxValue. A vr_auto of 0
                // writes the default and then the DCHU value, like the power limits. Any other
                // result is only logged and leaves the control untouched.
                int vr_auto = DCHU.GetCPUVRAuto();
                outlog += "CPUOC_BG, SetXTU VR_auto=" + vr_auto.ToString() + "\r\n";

                if (vr_auto == 1)
                {
                    // decimal.MaxValue is what this code writes when vr_auto is 1. The verify step
                    // then expects ProposedValue to equal exactly that value.
                    SetPLValue = decimal.MaxValue;
                    SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.cpu_vr_voltage_limit, SetPLValue, out bRestartRequired);
                    outlog += "CPUOC_BG, SetXTU CPU VR Current AUTO, SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                    DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.cpu_vr_voltage_limit, SetPLValue);
                }
                else if (vr_auto == 0)
                {
                    // Manual VR mode stages VR_Default first, the same two-write pattern as the
                    // power limits.
                    SetPLValue = Convert.ToDecimal(XTUInfo.myCPUData.VR_Default);
                    XTUInfo.Write_XTU((uint)XTU_tuning_control_id.cpu_vr_voltage_limit, SetPLValue, out bRestartRequired);

                    // The DCHU current value is the one kept and verified.
                    decimal CPUVRValue = Convert.ToDecimal(DCHU.GetCPUVRCurrentValue());
                    SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.cpu_vr_voltage_limit, CPUVRValue, out bRestartRequired);
                    outlog += "CPUOC_BG, SetXTU CPU VR Current Value=" + CPUVRValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                    DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.cpu_vr_voltage_limit, CPUVRValue);
                }
                else
                {
                    outlog += "CPUOC_BG, SetXTU VR Auto error, VR_auto=" + vr_auto.ToString();
                }
            }
            else
            {
                outlog += "CPUOC_BG, SetXTU ERROR, VR == null\r\n";
            }
                        
            //Core Ratio Limit            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_0_1_ratio_limit) != null)
            {
                // Ratios are written straight from DCHU with no default staged first. DCHU slots 1
                // to 7 feed the p-core controls, from p_core_0_1 through p_core_7, and slots 8 to
                // 10 feed e_core_0 to e_core_2.
                decimal RatioValue = Convert.ToDecimal(DCHU.GetCPUCoreRatioCurrentValue(1));
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_0_1_ratio_limit, RatioValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTU Ratio 1=" + RatioValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_0_1_ratio_limit, RatioValue);                
            }
            else
            {
                outlog += "CPUOC_BG, SetXTU ERROR, Ratio 1 == null\r\n";
            }            
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_2_ratio_limit) != null)
            {
                // Slot 2 maps to p_core_2_ratio_limit. From here each slot number equals the
                // p-core number in the control name, up to 7.
                decimal RatioValue = Convert.ToDecimal(DCHU.GetCPUCoreRatioCurrentValue(2));
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_2_ratio_limit, RatioValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTU Ratio 2=" + RatioValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_2_ratio_limit, RatioValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTU ERROR, Ratio 2 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_3_ratio_limit) != null)
            {
                // Slot 3 goes to the p_core_3 control; the write-then-verify pattern is the same
                // as for slot 1.
                decimal RatioValue = Convert.ToDecimal(DCHU.GetCPUCoreRatioCurrentValue(3));
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_3_ratio_limit, RatioValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTU Ratio 3=" + RatioValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_3_ratio_limit, RatioValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTU ERROR, Ratio 3 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_4_ratio_limit) != null)
            {
                // Slot 4 goes to the p_core_4 control.
                decimal RatioValue = Convert.ToDecimal(DCHU.GetCPUCoreRatioCurrentValue(4));
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_4_ratio_limit, RatioValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTU Ratio 4=" + RatioValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_4_ratio_limit, RatioValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTU ERROR, Ratio 4 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_5_ratio_limit) != null)
            {
                // Slot 5 goes to the p_core_5 control.
                decimal RatioValue = Convert.ToDecimal(DCHU.GetCPUCoreRatioCurrentValue(5));
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_5_ratio_limit, RatioValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTU Ratio 5=" + RatioValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_5_ratio_limit, RatioValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTU ERROR, Ratio 5 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_6_ratio_limit) != null)
            {
                // Slot 6 goes to the p_core_6 control.
                decimal RatioValue = Convert.ToDecimal(DCHU.GetCPUCoreRatioCurrentValue(6));
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_6_ratio_limit, RatioValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTU Ratio 6=" + RatioValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_6_ratio_limit, RatioValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTU ERROR, Ratio 6 == null\r\n";
            }

            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_7_ratio_limit) != null)
            {
                // Slot 7 goes to the p_core_7 control, the last p-core slot.
                decimal RatioValue = Convert.ToDecimal(DCHU.GetCPUCoreRatioCurrentValue(7));
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_7_ratio_limit, RatioValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTU Ratio 7=" + RatioValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_7_ratio_limit, RatioValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTU ERROR, Ratio 7 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.e_core_0_ratio_limit) != null)
            {
                // The slot numbering keeps counting past the p-cores: slot 8 is the first e-core
                // control, e_core_0.
                decimal RatioValue = Convert.ToDecimal(DCHU.GetCPUCoreRatioCurrentValue(8));
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.e_core_0_ratio_limit, RatioValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTU Ratio 8=" + RatioValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.e_core_0_ratio_limit, RatioValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTU ERROR, Ratio 8 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.e_core_1_ratio_limit) != null)
            {
                // Slot 9 goes to e_core_1.
                decimal RatioValue = Convert.ToDecimal(DCHU.GetCPUCoreRatioCurrentValue(9));
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.e_core_1_ratio_limit, RatioValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTU Ratio 9=" + RatioValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.e_core_1_ratio_limit, RatioValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTU ERROR, Ratio 9 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.e_core_2_ratio_limit) != null)
            {
                // Slot 10 goes to e_core_2, the last ratio written in this pass.
                decimal RatioValue = Convert.ToDecimal(DCHU.GetCPUCoreRatioCurrentValue(10));
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.e_core_2_ratio_limit, RatioValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTU Ratio 10=" + RatioValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.e_core_2_ratio_limit, RatioValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTU ERROR, Ratio 10 == null\r\n";
            }

            //Offset Voltage Mode
            if (IsControlCenterControlCPUUnderVolting == true)
            {
                // Reached only when IsControlCenterControlCPUUnderVolting is true. When the DCHU
                // bit says another owner controls undervolting, none of the voltage controls below
                // is written.
                int voltage_mode = DCHU.GetCPUVoltageMode();
                outlog += "CPUOC_BG, SetXTU voltage_mode=" + voltage_mode.ToString() + ",   1:Adaptive   0:Override\r\n";
                
                //CPU Core Voltage and Cache Voltage
                if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.offset_voltage_offset) != null)
                {                                        
                    // The offset is written directly, with no default staged first.
                    // SetXTUFromInsydeBuffer_Performance differs here.
                    decimal OffsetValue = Convert.ToDecimal(DCHU.GetCPUVoltageOffset());
                    SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.offset_voltage_offset, OffsetValue, out bRestartRequired);
                    outlog += "CPUOC_BG, SetXTU CPU Core Voltage and Cache voltage offset Value=" + OffsetValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                    DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.offset_voltage_offset, OffsetValue);
                }
                else
                {
                    outlog += "CPUOC_BG, SetXTU CPU Core voltage and Cache voltage Offset ERROR\r\n";
                    if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.offset_voltage_offset) == null)
                    {
                        outlog += "CPUOC_BG, SetXTU XTU 0x22 == null\r\n";
                    }
                }
                                
                //CPU Core Voltage and Cache Override Voltage
                if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.offset_voltage_override) != null)
                {                    
                    // The override voltage is also written directly from DCHU and verified on its
                    // own; it does not depend on whether the offset control exists.
                    decimal OverrideVolatgeValue = Convert.ToDecimal(DCHU.GetOverrideCurrentValue());
                    SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.offset_voltage_override, OverrideVolatgeValue, out bRestartRequired);
                    outlog += "CPUOC_BG, SetXTU Override Voltage Value=" + OverrideVolatgeValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                    DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.offset_voltage_override, OverrideVolatgeValue);                    
                }
                else
                {
                    outlog += "CPUOC_BG, SetXTU CPU Override voltage ERROR\r\n";
                    if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.offset_voltage_override) == null)
                    {
                        outlog += "CPUOC_BG, SetXTU XTU 0x02 == null\r\n";
                    }
                }
                
                // Graphics voltage is handled only when custom_id equals the Customer.Braritix
                // value. For every other customer id this section is skipped.
                if(custom_id == (byte)Customer.Braritix)
                {
                    //CPU GFX Voltage
                    if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.braritix_graphics_core_voltage_offset) != null
                        && XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.braritix_graphics_media_voltage_offset) != null)
                    {
                        // The mode control is set to 0 and verified before the offset is written.
                        // Only the core offset control receives a value, although the media offset
                        // control must also exist for this branch to run.
                        SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.braritix_graphics_core_voltage_mode, 0, out bRestartRequired);
                        outlog += "CPUOC_BG, LoadBIOSDefault CPU Graphics Core and Graphics Media Voltage 0x51, SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                        DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.braritix_graphics_core_voltage_mode, 0);
                        
                        // The DCHU graphics value goes to the core offset control and is verified
                        // like the other controls.
                        decimal GraphicsVoltage = Convert.ToDecimal(DCHU.GetGraphicsVoltage());
                        SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.braritix_graphics_core_voltage_offset, GraphicsVoltage, out bRestartRequired);
                        outlog += "CPUOC_BG, SetXTU CPU Graphics and Graphics Media Voltage Offset=" + GraphicsVoltage.ToString() + ", custom_id=" + custom_id.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";                        

                        DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.braritix_graphics_core_voltage_offset, GraphicsVoltage);
                    }
                    else
                    {
                        outlog += "CPUOC_BG, SetXTU Graphics Core and Graphics Media ERROR\r\n";
                        if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.braritix_graphics_core_voltage_offset) == null)
                        {
                            outlog += "CPUOC_BG, SetXTU XTU 0x53 == null\r\n";
                        }
                        if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.braritix_graphics_media_voltage_offset) == null)
                        {
                            outlog += "CPUOC_BG, SetXTU XTU 0x64 == null\r\n";
                        }
                    }
                }
            }
#endregion No physical lock
                       
            // Called once after all the writes above. Its result is put into the log and nothing
            // branches on it.
            outlog += "CPUOC_BG, SetXTU ApplyChanges=" + XTUInfo.SetTuning.ApplyChanges(false).ToString() + "\r\n";
            // One debug entry carries every line gathered during the pass, including the lines for
            // missing controls.
            DebugLog.WriteDbgLog2Outlog(outlog);            
        }

        /// <summary>
        /// Verifies a write by comparing the control's ProposedValue with setValue after 100 ms.
        /// Trace of a control that never matches: i=1, rewrite, recheck, i=2, sleep 300 ms;
        /// rewrite, recheck, i=3, sleep 300 ms; then the loop test sees i==3 and returns. That is
        /// at most two rewrites and about 700 ms, and the caller gets no failure signal.
        /// </summary>
        private void DoubleCheckXTUAndReWriteXTU(CPU_XTU XTU, int ID, decimal setValue)
        {
            // Short pause before the first check, after the caller's own Write_XTU.
            Thread.Sleep(100);

            // Find returns the first control with this Id, and its ProposedValue is compared by
            // decimal value.
            decimal CheckValue = XTU.TuningControls.Find(x => x.Id == ID).ProposedValue;
            int i = 1;

            while (CheckValue != setValue)
            {
                if (i == 3)
                    return;

                // Uses the shared XTUInfo rather than the XTU parameter. Every caller passes
                // XTUInfo, so both name the same object. This is the two-argument Write_XTU,
                // without the restart flag.
                XTUInfo.Write_XTU((UInt32)ID, setValue);
                CheckValue = XTU.TuningControls.Find(x => x.Id == ID).ProposedValue;
                i = i + 1;

                Thread.Sleep(300);

                // Logged after each rewrite with the count already incremented, so the first retry
                // logs count=2 and the last logs count=3.
                DebugLog.WriteDbgLog2Outlog("CPUOC_BG, DoubleCheckXTUAndReWriteXTU, ID=" + ID.ToString() + ", get_Value=" + CheckValue.ToString() + ", setValue=" + setValue.ToString() + ", count=" + i.ToString());
            }
        }        
        
        /// <summary>
        /// Picks the reset path by power mode. In mode 2 with a saved flag of 1 it reapplies values
        /// through SetXTUFromInsydeBuffer_Performance. In mode 2 without the flag it restores
        /// defaults through LoadBIOSDefault. Any other mode uses SetXTUFromXTU_Default.
        /// </summary>
        private void ResetXTUInfo()
        {
            int PowerMode = CheckPowerMode();
            if (PowerMode == 2)
            {
                // The buffer has four bytes so ToInt32 can read it, but only the first byte is
                // filled and the other three stay 0. isSaved therefore equals that byte: 1 gives 1
                // and 0xFF gives 255, and only exactly 1 counts as saved.
                byte[] bData = new byte[4];
                DCHU.ReadAppSettings(6, 0x20, 0x1, ref bData[0]);

                int isSaved = BitConverter.ToInt32(bData, 0);

                //is performance and check XTU default has been set
                if (isSaved == 1)
                {
                    DebugLog.WriteDbgLog2Outlog("CPUOC_BG, nPowerMode == 2, IsSaved == 1");
                    SetXTUFromInsydeBuffer_Performance();                    
                }
                else
                {
                    DebugLog.WriteDbgLog2Outlog("CPUOC_BG, nPowerMode == 2, IsSaved != 1");
                    LoadBIOSDefault();                    
                }
            }
            else
            {
                SetXTUFromXTU_Default();                
            }
        }

        /// <summary>
        /// Reads one byte at page 1, offset 1 of the app settings. The -1 start value is always
        /// replaced by the buffer byte, so the result is 0 to 255, and a read that leaves the
        /// buffer untouched gives 0.
        /// </summary>
        private int CheckPowerMode()
        {
            int nPowerMode = -1;
            
            //read power mode
            int bufferlength = 0x1;
            // One-byte buffer; the ref to its first element is where the read lands.
            byte[] _pBuffer = new byte[bufferlength];            
            int _offset = 0x1;
            int _page = 0x1;
            DCHU.ReadAppSettings(_page, _offset, bufferlength, ref _pBuffer[0]);
            nPowerMode = _pBuffer[0];
                        
            return nPowerMode;
        }        

        /// <summary>
        /// Follows the same sequence as SetXTU but differs in the voltage section. Each core, cache
        /// and graphics voltage gets its myCPUData default staged before the DCHU value. Power
        /// limits, VR and ratios are handled as in SetXTU.
        /// </summary>
        private void SetXTUFromInsydeBuffer_Performance()
        {
            // The log text is gathered and written once at the end, as in SetXTU.
            string outlog = "";
            
            // DefaultValue holds the staged voltage defaults; SetPLValue holds the power-limit and
            // VR defaults.
            decimal DefaultValue = 0;
            decimal SetPLValue = 0;
            bool bRestartRequired = false;

            if (XTUInfo == null)
            {
                // Created here only if no live wrapper exists. In the reset path the handler sets
                // XTUInfo to null afterwards.
                XTUInfo = new CPU_XTU();
                XTUInfo.init_xtu();
                DebugLog.WriteDbgLog2Outlog("CPUOC_BG, SetXTUFromInsydeBuffer_Performance XTUInfo == null, init_xtu()");
            }             
            
            // Called before any myCPUData default field is read in this routine.
            XTUInfo.Read_package_WMI18();
            #region No Physical Lock
            //Power Limit 1            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.power_limit_1) != null)
            {
                // The same two-step power-limit write as SetXTU: default first, then the DCHU
                // value that is kept and verified.
                SetPLValue = Convert.ToDecimal(XTUInfo.myCPUData.PL1_Default);
                XTUInfo.Write_XTU((uint)XTU_tuning_control_id.power_limit_1, SetPLValue, out bRestartRequired);

                decimal PL1Value = Convert.ToDecimal(DCHU.GetPowerLimit1CurrentValue());
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.power_limit_1, PL1Value, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance PL1=" + PL1Value.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.power_limit_1, PL1Value);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance ERROR, PL1 == null\r\n";
            }
            
            //Power Limit Time Window
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.power_limit_time_window) != null)
            {
                // The time window uses the same order.
                SetPLValue = Convert.ToDecimal(XTUInfo.myCPUData.PLTime_Default);
                XTUInfo.Write_XTU((uint)XTU_tuning_control_id.power_limit_time_window, SetPLValue, out bRestartRequired);

                decimal PowerLimitTimeValue = Convert.ToDecimal(DCHU.GetPowerLimitTimeValue());
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.power_limit_time_window, PowerLimitTimeValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance PL Time=" + PowerLimitTimeValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.power_limit_time_window, PowerLimitTimeValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance ERROR, PL Time == null\r\n";
            }
            
            //Power Limit 2
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.power_limit_2) != null)
            {
                // PL2 uses the same order.
                SetPLValue = Convert.ToDecimal(XTUInfo.myCPUData.PL2_Default);
                XTUInfo.Write_XTU((uint)XTU_tuning_control_id.power_limit_2, SetPLValue, out bRestartRequired);

                decimal PL2Value = Convert.ToDecimal(DCHU.GetPowerLimit2CurrentValue());
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.power_limit_2, PL2Value, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance PL2=" + PL2Value.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.power_limit_2, PL2Value);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance ERROR, PL2 == null\r\n";
            }

            //Intel(R) Dynamic Tuning - VR Current
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.cpu_vr_voltage_limit) != null)
            {
                // The same three-way VR choice as SetXTU.
                int vr_auto = DCHU.GetCPUVRAuto();
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance VR_auto=" + vr_auto.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                if (vr_auto == 1)
                {
                    // vr_auto of 1 writes decimal.MaxValue; the verify step then expects exactly
                    // that value back.
                    SetPLValue = decimal.MaxValue;
                    SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.cpu_vr_voltage_limit, SetPLValue, out bRestartRequired);
                    outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance CPU VR Current AUTO, SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                    DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.cpu_vr_voltage_limit, SetPLValue);
                }
                else if (vr_auto == 0)
                {
                    // Manual VR: default staged, then the DCHU current value.
                    SetPLValue = Convert.ToDecimal(XTUInfo.myCPUData.VR_Default);
                    XTUInfo.Write_XTU((uint)XTU_tuning_control_id.cpu_vr_voltage_limit, SetPLValue, out bRestartRequired);

                    decimal CPUVRValue = Convert.ToDecimal(DCHU.GetCPUVRCurrentValue());
                    SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.cpu_vr_voltage_limit, CPUVRValue, out bRestartRequired);
                    outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance CPU VR Current Value=" + CPUVRValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                    DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.cpu_vr_voltage_limit, CPUVRValue);
                }
                else
                {
                    outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance VR Auto error, VR_auto=" + vr_auto.ToString();
                }
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance ERROR, CPU VR == null\r\n";
            }
            
            //Core Ratio Limit
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_0_1_ratio_limit) != null)
            {
                // Ratios use the same DCHU slots as SetXTU: 1 to 7 for the p-core controls and 8
                // to 10 for the e-core controls, with no default staged first.
                decimal RatioValue = Convert.ToDecimal(DCHU.GetCPUCoreRatioCurrentValue(1));
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_0_1_ratio_limit, RatioValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance Ratio 1=" + RatioValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_0_1_ratio_limit, RatioValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance ERROR, CPU Ratio 1 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_2_ratio_limit) != null)
            {
                decimal RatioValue = Convert.ToDecimal(DCHU.GetCPUCoreRatioCurrentValue(2));
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_2_ratio_limit, RatioValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance Ratio 2=" + RatioValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_2_ratio_limit, RatioValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance ERROR, CPU Ratio 2 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_3_ratio_limit) != null)
            {
                decimal RatioValue = Convert.ToDecimal(DCHU.GetCPUCoreRatioCurrentValue(3));
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_3_ratio_limit, RatioValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance Ratio 3=" + RatioValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_3_ratio_limit, RatioValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance ERROR, CPU Ratio 3 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_4_ratio_limit) != null)
            {
                decimal RatioValue = Convert.ToDecimal(DCHU.GetCPUCoreRatioCurrentValue(4));
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_4_ratio_limit, RatioValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance Ratio 4=" + RatioValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_4_ratio_limit, RatioValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance ERROR, CPU Ratio 4 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_5_ratio_limit) != null)
            {
                decimal RatioValue = Convert.ToDecimal(DCHU.GetCPUCoreRatioCurrentValue(5));
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_5_ratio_limit, RatioValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance Ratio 5=" + RatioValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_5_ratio_limit, RatioValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance ERROR, CPU Ratio 5 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_6_ratio_limit) != null)
            {
                decimal RatioValue = Convert.ToDecimal(DCHU.GetCPUCoreRatioCurrentValue(6));
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_6_ratio_limit, RatioValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance Ratio 6=" + RatioValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_6_ratio_limit, RatioValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance ERROR, CPU Ratio 6 == null\r\n";
            }

            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_7_ratio_limit) != null)
            {
                decimal RatioValue = Convert.ToDecimal(DCHU.GetCPUCoreRatioCurrentValue(7));
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_7_ratio_limit, RatioValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance Ratio 7=" + RatioValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_7_ratio_limit, RatioValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance ERROR, CPU Ratio 7 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.e_core_0_ratio_limit) != null)
            {
                // Slot 8 starts the e-core controls here too.
                decimal RatioValue = Convert.ToDecimal(DCHU.GetCPUCoreRatioCurrentValue(8));
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.e_core_0_ratio_limit, RatioValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance Ratio 8=" + RatioValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.e_core_0_ratio_limit, RatioValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance ERROR, CPU Ratio 8 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.e_core_1_ratio_limit) != null)
            {
                decimal RatioValue = Convert.ToDecimal(DCHU.GetCPUCoreRatioCurrentValue(9));
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.e_core_1_ratio_limit, RatioValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance Ratio 9=" + RatioValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.e_core_1_ratio_limit, RatioValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance ERROR, CPU Ratio 9 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.e_core_2_ratio_limit) != null)
            {
                decimal RatioValue = Convert.ToDecimal(DCHU.GetCPUCoreRatioCurrentValue(10));
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.e_core_2_ratio_limit, RatioValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance Ratio 10=" + RatioValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.e_core_2_ratio_limit, RatioValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance ERROR, CPU Ratio 10 == null\r\n";
            }

            //Offset Voltage Mode
            if (IsControlCenterControlCPUUnderVolting == true)
            {
                // Reached only when IsControlCenterControlCPUUnderVolting is true; otherwise no
                // voltage control is written in this routine.
                int voltage_mode = DCHU.GetCPUVoltageMode();
                outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance voltage_mode=" + voltage_mode.ToString() + ", 1:Adaptive 0:Override\r\n";
                              
                //CPU Core Voltage and Cache Voltage
                if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.offset_voltage_offset) != null)
                {
                    // Unlike SetXTU, the myCPUData default offset is staged first and then
                    // replaced by the DCHU offset; only the DCHU offset is verified.
                    DefaultValue = Convert.ToDecimal(XTUInfo.myCPUData.default_voltage_offset);
                    XTUInfo.Write_XTU((uint)XTU_tuning_control_id.offset_voltage_offset, DefaultValue, out bRestartRequired);

                    decimal OffsetValue = Convert.ToDecimal(DCHU.GetCPUVoltageOffset());
                    SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.offset_voltage_offset, OffsetValue, out bRestartRequired);
                    outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance CPU Core Voltage and Cache voltage offset Value=" + OffsetValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                    DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.offset_voltage_offset, OffsetValue);
                }
                else
                {
                    outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance CPU Core voltage and Cache voltage Offset ERROR\r\n";
                    if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.offset_voltage_offset) == null)
                    {
                        outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance XTU 0x22 == null\r\n";
                    }
                }
                
                //CPU Core Voltage and Cache Override Voltage
                if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.offset_voltage_override) != null)
                {
                    // The override voltage also gets its default staged before the DCHU value.
                    DefaultValue = Convert.ToDecimal(XTUInfo.myCPUData.default_Voltage_override);
                    XTUInfo.Write_XTU((uint)XTU_tuning_control_id.offset_voltage_override, DefaultValue, out bRestartRequired);

                    decimal OverrideVolatgeValue = Convert.ToDecimal(DCHU.GetOverrideCurrentValue());
                    SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.offset_voltage_override, OverrideVolatgeValue, out bRestartRequired);
                    outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance Override Voltage Value=" + OverrideVolatgeValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                    DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.offset_voltage_override, OverrideVolatgeValue);                    
                }
                else
                {
                    outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance CPU Override voltage ERROR\r\n";
                    if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.offset_voltage_override) == null)
                    {
                        outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance XTU 0x02 == null\r\n";
                    }                                       
                }
                
                // Graphics voltage is handled only for Customer.Braritix, as in SetXTU.
                if (custom_id == (byte)Customer.Braritix)
                {
                    //CPU GFX Voltage
                    if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.braritix_graphics_core_voltage_offset) != null
                        && XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.braritix_graphics_media_voltage_offset) != null)
                    {
                        // The mode control is set to 0 and verified before any graphics offset is
                        // written.
                        SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.braritix_graphics_core_voltage_mode, 0, out bRestartRequired);
                        outlog += "CPUOC_BG, LoadBIOSDefault CPU Graphics Core and Graphics Media Voltage 0x51, SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                        DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.braritix_graphics_core_voltage_mode, 0);

                        // The default graphics offset is staged before the DCHU value, unlike in
                        // SetXTU, which writes the DCHU value alone.
                        DefaultValue = Convert.ToDecimal(XTUInfo.myCPUData.default_voltage_GT_offset);
                        XTUInfo.Write_XTU((uint)XTU_tuning_control_id.braritix_graphics_core_voltage_offset, DefaultValue, out bRestartRequired);
                        
                        decimal GraphicsVoltage = Convert.ToDecimal(DCHU.GetGraphicsVoltage());
                        SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.braritix_graphics_core_voltage_offset, GraphicsVoltage, out bRestartRequired);
                        outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance CPU Graphics and Graphics Media Voltage Offset=" + GraphicsVoltage.ToString() + ", custom_id=" + custom_id.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";                        

                        DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.braritix_graphics_core_voltage_offset, GraphicsVoltage);
                    }
                    else
                    {
                        outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance Graphics Core and Graphics Media ERROR \r\n";
                        if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.braritix_graphics_core_voltage_offset) == null)
                        {
                            outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance 0x53 == null\r\n";
                        }
                        if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.braritix_graphics_media_voltage_offset) == null)
                        {
                            outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance 0x64 == null\r\n";
                        }
                    }                            
                }
            }
            #endregion No Physical Lock
            
            // A single ApplyChanges after all the writes; its result is only logged.
            outlog += "CPUOC_BG, SetXTUFromInsydeBuffer_Performance ApplyChanges=" + XTUInfo.SetTuning.ApplyChanges(false).ToString() + "\r\n";

            DebugLog.WriteDbgLog2Outlog(outlog);
        }        

        /// <summary>
        /// Writes default values only, never values read from DCHU. In power mode 2 it restores the
        /// power limits, VR current and, if the undervolting flag is true, voltages. In other modes
        /// it restores VR and voltages only. Both paths then reset all ten ratio limits to each
        /// control's own DefaultValue and apply once.
        /// </summary>
        private void LoadBIOSDefault()
        {
            string outlog = "";

            decimal DefaultValue = 0;
            bool bRestartRequired = false;

            //instance Intel OC SDK
            if (XTUInfo == null)
            {
                XTUInfo = new CPU_XTU();
                // Created here only when no live wrapper exists.
                XTUInfo.init_xtu();
                DebugLog.WriteDbgLog2Outlog("CPUOC_BG, LoadBIOSDefault XTUInfo == null, init_xtu()");
            }                        
            
            // Called before the myCPUData defaults are read in either branch.
            XTUInfo.Read_package_WMI18();

            // Power limits are restored only in mode 2; other modes leave them unchanged.
            // CheckPowerMode reads the mode again here, separately from any earlier read in
            // ResetXTUInfo.
            if (CheckPowerMode() == 2)
            {
                #region No Physical Lock
                //Power Limit 1            
                if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.power_limit_1) != null)
                {
                    // Each default is written once and verified; there is no second DCHU write.
                    DefaultValue = Convert.ToDecimal(XTUInfo.myCPUData.PL1_Default);
                    SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.power_limit_1, DefaultValue, out bRestartRequired);
                    outlog += "CPUOC_BG, LoadBIOSDefault PL1=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                    DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.power_limit_1, DefaultValue);
                }
                else
                {
                    outlog += "CPUOC_BG, LoadBIOSDefault PL1 = null\r\n";
                }
                
                //Power Limit Time Window
                if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.power_limit_time_window) != null)
                {
                    DefaultValue = Convert.ToDecimal(XTUInfo.myCPUData.PLTime_Default);
                    SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.power_limit_time_window, DefaultValue, out bRestartRequired);
                    outlog += "CPUOC_BG, LoadBIOSDefault PL Time=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                    DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.power_limit_time_window, DefaultValue);
                }
                else
                {
                    outlog += "CPUOC_BG, LoadBIOSDefault PL Time = null\r\n";
                }
                
                //Power Limit 2
                if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.power_limit_2) != null)
                {
                    DefaultValue = Convert.ToDecimal(XTUInfo.myCPUData.PL2_Default);
                    SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.power_limit_2, DefaultValue, out bRestartRequired);
                    outlog += "CPUOC_BG, LoadBIOSDefault PL2=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                    DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.power_limit_2, DefaultValue);
                }
                else
                {
                    outlog += "CPUOC_BG, LoadBIOSDefault PL2 = null\r\n";
                }
                
                //Intel(R) Dynamic Tuning                
                
                //CPU VR Current                 
                if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.cpu_vr_voltage_limit) != null)
                {
                    // VR goes straight to VR_Default. vr_auto is not consulted here, so
                    // decimal.MaxValue is never written.
                    DefaultValue = Convert.ToDecimal(XTUInfo.myCPUData.VR_Default);
                    SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.cpu_vr_voltage_limit, DefaultValue, out bRestartRequired);
                    outlog += "CPUOC_BG, LoadBIOSDefault CPU VR Current Value=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                    DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.cpu_vr_voltage_limit, DefaultValue);
                }
                else
                {
                    outlog += "CPUOC_BG, LoadBIOSDefault CPU VR = null\r\n";
                }
                
                //Offset Voltage Mode
                if (IsControlCenterControlCPUUnderVolting == true)
                {
                    //CPU Core Voltage and Cache Voltage
                    if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.offset_voltage_offset) != null
                        && XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.offset_voltage_override) != null)
                    {
                        // The default offset is read before either write. Override is set to 0 and
                        // verified first, then the offset default is written. The branch needs
                        // both controls; if either is missing, neither is written.
                        DefaultValue = Convert.ToDecimal(XTUInfo.myCPUData.default_voltage_offset);
                        SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.offset_voltage_override, 0, out bRestartRequired);
                        outlog += "CPUOC_BG, LoadBIOSDefault CPU Core voltage and Cache Voltage 0x02, SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                        DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.offset_voltage_override, 0);
                        
                        SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.offset_voltage_offset, DefaultValue, out bRestartRequired);
                        outlog += "CPUOC_BG, LoadBIOSDefault CPU Core voltage and Cache Voltage Value=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                        DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.offset_voltage_offset, DefaultValue);
                    }
                    else
                    {                        
                        if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.offset_voltage_override) == null)
                        {
                            outlog += "CPUOC_BG, LoadBIOSDefault XTU 0x02 = null\r\n";
                        }
                        if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.offset_voltage_offset) == null)
                        {
                            outlog += "CPUOC_BG, LoadBIOSDefault XTU 0x22 = null\r\n";
                        }
                    }

                    //CPU GFX Voltage
                    if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.braritix_graphics_core_voltage_offset) != null
                        && XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.braritix_graphics_media_voltage_offset) != null)
                    {
                        // This graphics reset has no custom_id check, unlike SetXTU; it runs for
                        // any customer whenever both graphics controls exist.
                        DefaultValue = Convert.ToDecimal(XTUInfo.myCPUData.default_voltage_GT_offset);
                        SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.braritix_graphics_core_voltage_mode, 0, out bRestartRequired);
                        outlog += "CPUOC_BG, LoadBIOSDefault CPU Graphics Core and Graphics Media Voltage 0x51, SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                        DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.braritix_graphics_core_voltage_mode, 0);
                        
                        SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.braritix_graphics_core_voltage_offset, DefaultValue, out bRestartRequired);
                        outlog += "CPUOC_BG, LoadBIOSDefault CPU Graphics Core and Graphics Media Voltage Value=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                        DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.braritix_graphics_core_voltage_offset, DefaultValue);
                    }
                    else
                    {
                        if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.braritix_graphics_core_voltage_offset) == null)
                        {
                            outlog += "CPUOC_BG, LoadBIOSDefault XTU 0x53 = null\r\n";
                        }
                        if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.braritix_graphics_media_voltage_offset) == null)
                        {
                            outlog += "CPUOC_BG, LoadBIOSDefault XTU 0x64 = null\r\n";
                        }
                    }
                }
                #endregion No Physical Lock
            }
            else
            {
                // Outside mode 2, only VR current is restored before the voltages. The voltage
                // handling that follows matches the mode 2 branch.
                if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.cpu_vr_voltage_limit) != null)
                {
                    DefaultValue = Convert.ToDecimal(XTUInfo.myCPUData.VR_Default);
                    SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.cpu_vr_voltage_limit, DefaultValue, out bRestartRequired);
                    outlog += "CPUOC_BG, LoadBIOSDefault CPU VR Current Value=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                    DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.cpu_vr_voltage_limit, DefaultValue);
                }
                else
                {
                    outlog += "CPUOC_BG, LoadBIOSDefault CPU VR = null\r\n";
                }
                
                //Offset Voltage Mode
                if (IsControlCenterControlCPUUnderVolting == true)
                {
                    //CPU Core Voltage and Cache Voltage
                    if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.offset_voltage_offset) != null
                        && XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.offset_voltage_override) != null)
                    {
                        // The same override-then-offset order as in the mode 2 branch.
                        DefaultValue = Convert.ToDecimal(XTUInfo.myCPUData.default_voltage_offset);
                        SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.offset_voltage_override, 0, out bRestartRequired);
                        outlog += "CPUOC_BG, LoadBIOSDefault CPU Core voltage and Cache Voltage 0x02, SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                        DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.offset_voltage_override, 0);
                        
                        SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.offset_voltage_offset, DefaultValue, out bRestartRequired);
                        outlog += "CPUOC_BG, LoadBIOSDefault CPU Core voltage and Cache Voltage Value=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                        DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.offset_voltage_offset, DefaultValue);
                    }
                    else
                    {
                        if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.offset_voltage_override) == null)
                        {
                            outlog += "CPUOC_BG, LoadBIOSDefault XTU 0x02 = null\r\n";
                        }
                        if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.offset_voltage_offset) == null)
                        {
                            outlog += "CPUOC_BG, LoadBIOSDefault XTU 0x22 = null\r\n";
                        }
                    }

                    //CPU GFX Voltage
                    if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.braritix_graphics_core_voltage_offset) != null
                        && XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.braritix_graphics_media_voltage_offset) != null)
                    {
                        // The same graphics handling as in mode 2: mode 0 first, then the default
                        // offset.
                        DefaultValue = Convert.ToDecimal(XTUInfo.myCPUData.default_voltage_GT_offset);
                        SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.braritix_graphics_core_voltage_mode, 0, out bRestartRequired);
                        outlog += "CPUOC_BG, LoadBIOSDefault CPU Graphics Core and Graphics Media Voltage 0x51, SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                        DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.braritix_graphics_core_voltage_mode, 0);
                        
                        SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.braritix_graphics_core_voltage_offset, DefaultValue, out bRestartRequired);
                        outlog += "CPUOC_BG, LoadBIOSDefault CPU Graphics Core and Graphics Media Voltage Value=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                        DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.braritix_graphics_core_voltage_offset, DefaultValue);
                    }
                    else
                    {
                        if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.braritix_graphics_core_voltage_offset) == null)
                        {
                            outlog += "CPUOC_BG, LoadBIOSDefault XTU 0x53 = null\r\n";
                        }
                        if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.braritix_graphics_media_voltage_offset) == null)
                        {
                            outlog += "CPUOC_BG, LoadBIOSDefault XTU 0x64 = null\r\n";
                        }
                    }
                }
            }
                        
            //Core Ratio Limit            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_0_1_ratio_limit) != null)
            {
                // Ratio defaults come from the SDK control's own DefaultValue, not from a
                // myCPUData field, and this runs in every power mode.
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_0_1_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_0_1_ratio_limit, DefaultValue, out bRestartRequired);
                outlog += "CPUOC_BG, LoadBIOSDefault Ratio 1=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_0_1_ratio_limit, DefaultValue);
            }
            else
            {
                outlog += "CPUOC_BG, LoadBIOSDefault ERROR, Ratio 1 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_2_ratio_limit) != null)
            {
                // The same rule for p_core_2: the control's DefaultValue is written and verified.
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_2_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_2_ratio_limit, DefaultValue, out bRestartRequired);
                outlog += "CPUOC_BG, LoadBIOSDefault Ratio 2=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_2_ratio_limit, DefaultValue);
            }
            else
            {
                outlog += "CPUOC_BG, LoadBIOSDefault ERROR, Ratio 2 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_3_ratio_limit) != null)
            {
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_3_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_3_ratio_limit, DefaultValue, out bRestartRequired);
                outlog += "CPUOC_BG, LoadBIOSDefault Ratio 3=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_3_ratio_limit, DefaultValue);
            }
            else
            {
                outlog += "CPUOC_BG, LoadBIOSDefault ERROR, Ratio 3 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_4_ratio_limit) != null)
            {
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_4_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_4_ratio_limit, DefaultValue, out bRestartRequired);
                outlog += "CPUOC_BG, LoadBIOSDefault Ratio 4=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_4_ratio_limit, DefaultValue);
            }
            else
            {
                outlog += "CPUOC_BG, LoadBIOSDefault ERROR, Ratio 4 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_5_ratio_limit) != null)
            {
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_5_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_5_ratio_limit, DefaultValue, out bRestartRequired);
                outlog += "CPUOC_BG, LoadBIOSDefault Ratio 5=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_5_ratio_limit, DefaultValue);
            }
            else
            {
                outlog += "CPUOC_BG, LoadBIOSDefault ERROR, Ratio 5 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_6_ratio_limit) != null)
            {
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_6_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_6_ratio_limit, DefaultValue, out bRestartRequired);
                outlog += "CPUOC_BG, LoadBIOSDefault Ratio 6=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_6_ratio_limit, DefaultValue);
            }
            else
            {
                outlog += "CPUOC_BG, LoadBIOSDefault ERROR, Ratio 6 == null\r\n";
            }

            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_7_ratio_limit) != null)
            {
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_7_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_7_ratio_limit, DefaultValue, out bRestartRequired);
                outlog += "CPUOC_BG, LoadBIOSDefault Ratio 7=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_7_ratio_limit, DefaultValue);
            }
            else
            {
                outlog += "CPUOC_BG, LoadBIOSDefault ERROR, Ratio 7 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.e_core_0_ratio_limit) != null)
            {
                // e_core_0 is reset the same way. These controls carry no DCHU slot numbers here;
                // only the log labels count on to 8, 9 and 10.
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.e_core_0_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.e_core_0_ratio_limit, DefaultValue, out bRestartRequired);
                outlog += "CPUOC_BG, LoadBIOSDefault Ratio 8=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.e_core_0_ratio_limit, DefaultValue);
            }
            else
            {
                outlog += "CPUOC_BG, LoadBIOSDefault ERROR, Ratio 8 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.e_core_1_ratio_limit) != null)
            {
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.e_core_1_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.e_core_1_ratio_limit, DefaultValue, out bRestartRequired);
                outlog += "CPUOC_BG, LoadBIOSDefault Ratio 9=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.e_core_1_ratio_limit, DefaultValue);
            }
            else
            {
                outlog += "CPUOC_BG, LoadBIOSDefault ERROR, Ratio 9 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.e_core_2_ratio_limit) != null)
            {
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.e_core_2_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.e_core_2_ratio_limit, DefaultValue, out bRestartRequired);
                outlog += "CPUOC_BG, LoadBIOSDefault Ratio 10=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.e_core_2_ratio_limit, DefaultValue);
            }
            else
            {
                outlog += "CPUOC_BG, LoadBIOSDefault ERROR, Ratio 10 == null\r\n";
            }
                                                
            // All the default writes are committed together; the result is only logged.
            outlog += "CPUOC_BG, LoadBIOSDefault ApplyChanges=" + XTUInfo.SetTuning.ApplyChanges(false).ToString() + "\r\n";

            DebugLog.WriteDbgLog2Outlog(outlog);
        }
        /// <summary>
        /// Raises every ratio limit by one stored offset. It reads one byte at page 6, offset 0xfc,
        /// adds it to each control's SDK DefaultValue, and writes the sum both to the SDK and to
        /// DCHU.SetCoreRatio, using the slot numbers SetXTU reads from. It then applies and sets
        /// the saved flag. Read_package_WMI18 is not called here.
        /// </summary>
        private void SetCPU_OC_Default_Offset()
        {            
            bool bRestartRequired = false;


            //read ratio offset
            int bufferlength = 0x1;
            byte[] _pBuffer = new byte[bufferlength];            
            // A single byte, so OCOffset is 0 to 255. It can only keep or raise a ratio, never
            // lower it.
            DCHU.ReadAppSettings(0x6, 0xfc, bufferlength, ref _pBuffer[0]);
            int OCOffset = _pBuffer[0];

            
            #region No Physical Lock

            //instance Intel OC SDK
            if (XTUInfo == null)
            {
                // Created here only if no live wrapper exists; the 10b handler sets XTUInfo to
                // null afterwards.
                XTUInfo = new CPU_XTU();
                XTUInfo.init_xtu();
                DebugLog.WriteDbgLog2Outlog("CPUOC_BG, SetCPU_OC_Default_Offset XTUInfo == null, init_xtu()");
            }                        

            decimal DefaultValue = 0;

            string outlog = "";

            //Core Ratio Limit            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_0_1_ratio_limit) != null)
            {
                // Example: a DefaultValue of 45 and an OCOffset of 3 give 48, which is written to
                // the SDK, stored in DCHU slot 1 and verified.
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_0_1_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_0_1_ratio_limit, DefaultValue + OCOffset, out bRestartRequired);
                // The int cast truncates any fractional part of the decimal sum, while the SDK
                // write keeps the full decimal. For whole-number defaults both receive the same
                // value.
                DCHU.SetCoreRatio(1, (int)(DefaultValue + OCOffset));
                outlog += "CPUOC_BG, SetCPU_OC_Default_Offset Ratio 1=" + (DefaultValue + OCOffset).ToString() + ", SetXTUReturnValue="
                    + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                // Verification uses the same sum that was written, so a match needs ProposedValue
                // to equal DefaultValue + OCOffset exactly.
                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_0_1_ratio_limit, DefaultValue + OCOffset);
            }
            else
            {
                outlog += "CPUOC_BG, SetCPU_OC_Default_Offset Ratio 1= null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_2_ratio_limit) != null)
            {
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_2_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_2_ratio_limit, DefaultValue + OCOffset, out bRestartRequired);
                // Slot 2 receives p_core_2's shifted ratio, matching the slot SetXTU later reads
                // for that control.
                DCHU.SetCoreRatio(2, (int)(DefaultValue + OCOffset));
                outlog += "CPUOC_BG, SetCPU_OC_Default_Offset Ratio 2=" + (DefaultValue + OCOffset).ToString() + ", SetXTUReturnValue="
                    + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_2_ratio_limit, DefaultValue + OCOffset);
            }
            else
            {
                outlog += "CPUOC_BG, SetCPU_OC_Default_Offset Ratio 2= null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_3_ratio_limit) != null)
            {
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_3_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_3_ratio_limit, DefaultValue + OCOffset, out bRestartRequired);
                DCHU.SetCoreRatio(3, (int)(DefaultValue + OCOffset));
                outlog += "CPUOC_BG, SetCPU_OC_Default_Offset Ratio 3=" + (DefaultValue + OCOffset).ToString() + ", SetXTUReturnValue="
                    + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_3_ratio_limit, DefaultValue + OCOffset);
            }
            else
            {
                outlog += "CPUOC_BG, SetCPU_OC_Default_Offset Ratio 3= null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_4_ratio_limit) != null)
            {
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_4_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_4_ratio_limit, DefaultValue + OCOffset, out bRestartRequired);
                DCHU.SetCoreRatio(4, (int)(DefaultValue + OCOffset));
                outlog += "CPUOC_BG, SetCPU_OC_Default_Offset Ratio 4=" + (DefaultValue + OCOffset).ToString() + ", SetXTUReturnValue="
                    + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_4_ratio_limit, DefaultValue + OCOffset);
            }
            else
            {
                outlog += "CPUOC_BG, SetCPU_OC_Default_Offset Ratio 4= null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_5_ratio_limit) != null)
            {
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_5_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_5_ratio_limit, DefaultValue + OCOffset, out bRestartRequired);
                DCHU.SetCoreRatio(5, (int)(DefaultValue + OCOffset));
                outlog += "CPUOC_BG, SetCPU_OC_Default_Offset Ratio 5=" + (DefaultValue + OCOffset).ToString() + ", SetXTUReturnValue="
                    + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_5_ratio_limit, DefaultValue + OCOffset);
            }
            else
            {
                outlog += "CPUOC_BG, SetCPU_OC_Default_Offset Ratio 5= null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_6_ratio_limit) != null)
            {
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_6_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_6_ratio_limit, DefaultValue + OCOffset, out bRestartRequired);
                DCHU.SetCoreRatio(6, (int)(DefaultValue + OCOffset));
                outlog += "CPUOC_BG, SetCPU_OC_Default_Offset Ratio 6=" + (DefaultValue + OCOffset).ToString() + ", SetXTUReturnValue="
                    + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_6_ratio_limit, DefaultValue + OCOffset);
            }
            else
            {
                outlog += "CPUOC_BG, SetCPU_OC_Default_Offset Ratio 6= null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_7_ratio_limit) != null)
            {
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_7_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_7_ratio_limit, DefaultValue + OCOffset, out bRestartRequired);
                DCHU.SetCoreRatio(7, (int)(DefaultValue + OCOffset));
                outlog += "CPUOC_BG, SetCPU_OC_Default_Offset Ratio 7=" + (DefaultValue + OCOffset).ToString() + ", SetXTUReturnValue="
                    + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_7_ratio_limit, DefaultValue + OCOffset);
            }
            else
            {
                outlog += "CPUOC_BG, SetCPU_OC_Default_Offset Ratio 7= null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.e_core_0_ratio_limit) != null)
            {
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.e_core_0_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.e_core_0_ratio_limit, DefaultValue + OCOffset, out bRestartRequired);
                // Slot 8 receives the first e-core ratio, continuing the numbering after the seven
                // p-core slots.
                DCHU.SetCoreRatio(8, (int)(DefaultValue + OCOffset));
                outlog += "CPUOC_BG, SetCPU_OC_Default_Offset Ratio 8=" + (DefaultValue + OCOffset).ToString() + ", SetXTUReturnValue="
                    + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.e_core_0_ratio_limit, DefaultValue + OCOffset);
            }
            else
            {
                outlog += "CPUOC_BG, SetCPU_OC_Default_Offset Ratio 8= null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.e_core_1_ratio_limit) != null)
            {
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.e_core_1_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.e_core_1_ratio_limit, DefaultValue + OCOffset, out bRestartRequired);
                DCHU.SetCoreRatio(9, (int)(DefaultValue + OCOffset));
                outlog += "CPUOC_BG, SetCPU_OC_Default_Offset Ratio 9=" + (DefaultValue + OCOffset).ToString() + ", SetXTUReturnValue="
                    + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.e_core_1_ratio_limit, DefaultValue + OCOffset);
            }
            else
            {
                outlog += "CPUOC_BG, SetCPU_OC_Default_Offset Ratio 9= null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.e_core_2_ratio_limit) != null)
            {
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.e_core_2_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.e_core_2_ratio_limit, DefaultValue + OCOffset, out bRestartRequired);
                // Slot 10 receives e_core_2, the last of the ten ratios.
                DCHU.SetCoreRatio(10, (int)(DefaultValue + OCOffset));
                outlog += "CPUOC_BG, SetCPU_OC_Default_Offset Ratio 10=" + (DefaultValue + OCOffset).ToString() + ", SetXTUReturnValue="
                    + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.e_core_2_ratio_limit, DefaultValue + OCOffset);
            }
            else
            {
                outlog += "CPUOC_BG, SetCPU_OC_Default_Offset Ratio 10= null\r\n";
            }
                                                
            // ApplyChanges commits all ten ratio writes at once; its result is only logged.
            outlog += "CPUOC_BG, SetCPU_OC_Default_Offset ApplyChanges=" + XTUInfo.SetTuning.ApplyChanges(false).ToString() + "\r\n";
            // The saved flag is set after ApplyChanges, whatever ApplyChanges returned.
            DCHU.SetIsSavedFlag(1);
            DebugLog.WriteDbgLog2Outlog(outlog);
            #endregion No Physical Lock
        }

        /// <summary>
        /// Resets to defaults without reading the power mode or the undervolting flag. VR current,
        /// core and cache voltage, and graphics voltage go to their myCPUData defaults, then all
        /// ten ratio limits go to each control's SDK DefaultValue. The changes are applied once at
        /// the end.
        /// </summary>
        private void SetXTUFromXTU_Default()
        {
            string outlog = "";

            decimal DefaultValue = 0;

            bool bRestartRequired = false;

            //instance Intel OC SDK
            if (XTUInfo == null)
            {
                // Created here only if no live wrapper exists; the reset handler sets XTUInfo to
                // null afterwards.
                XTUInfo = new CPU_XTU();
                XTUInfo.init_xtu();
                DebugLog.WriteDbgLog2Outlog("CPUOC_BG, SetXTUFromXTU_Default XTUInfo == null, init_xtu()");
            }                        

            #region No Physical Lock
            
            // Called before the myCPUData defaults below are read.
            XTUInfo.Read_package_WMI18();

            //CPU VR Current 
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.cpu_vr_voltage_limit) != null)
            {
                // VR goes straight to VR_Default with one write, as in LoadBIOSDefault.
                DefaultValue = Convert.ToDecimal(XTUInfo.myCPUData.VR_Default);
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.cpu_vr_voltage_limit, DefaultValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromXTU_Default CPU_VR=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.cpu_vr_voltage_limit, DefaultValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromXTU_Default ERROR, CPU VR == null\r\n";
            }
            
            //CPU Core Voltage and Cache Voltage
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.offset_voltage_offset) != null
                && XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.offset_voltage_override) != null)
            {
                // The default offset is read first. Override is set to 0 and verified, then the
                // offset default is written. The branch needs both controls to exist.
                DefaultValue = Convert.ToDecimal(XTUInfo.myCPUData.default_voltage_offset);
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.offset_voltage_override, 0, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromXTU_Default CPU Core and Cache Voltage 0x02, SetXTUReturnValue=" + SetXTUReturnValue.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.offset_voltage_override, 0);
                
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.offset_voltage_offset, DefaultValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromXTU_Default CPU Core and Cache Voltage Offset=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.offset_voltage_offset, DefaultValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromXTU_Default CPU Core and Cache Voltage ERROR\r\n";
                if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.offset_voltage_override) == null)
                {
                    outlog += "CPUOC_BG, SetXTUFromXTU_Default XTU 0x02 = null\r\n";
                }
                if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.offset_voltage_offset) == null)
                {
                    outlog += "CPUOC_BG, SetXTUFromXTU_Default XTU 0x22 = null\r\n";
                }
            }
            
            //CPU Graphics Core and Graphics Media Voltage
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.braritix_graphics_core_voltage_offset) != null
                && XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.braritix_graphics_media_voltage_offset) != null)
            {
                // The graphics default is read first and the mode is set to 0 before the offset.
                // There is no custom_id check, so this runs for any customer whose SDK lists both
                // graphics controls.
                DefaultValue = Convert.ToDecimal(XTUInfo.myCPUData.default_voltage_GT_offset);
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.braritix_graphics_core_voltage_mode, 0, out bRestartRequired);
                outlog += "CPUOC_BG, LoadBIOSDefault CPU Graphics Core and Graphics Media Voltage 0x51, SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.braritix_graphics_core_voltage_mode, 0);
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.braritix_graphics_core_voltage_offset, DefaultValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromXTU_Default CPU Graphics Core and Graphics Media Voltage Offset=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.braritix_graphics_core_voltage_offset, DefaultValue);                                                
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromXTU_Default CPU Graphics Core and Graphics Media ERROR\r\n";
                if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.braritix_graphics_core_voltage_offset) == null)
                {
                    outlog += "CPUOC_BG, SetXTUFromXTU_Default XTU 0x53 = null\r\n";
                }
                if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.braritix_graphics_media_voltage_offset) == null)
                {
                    outlog += "CPUOC_BG, SetXTUFromXTU_Default XTU 0x64 = null\r\n";
                }

            }
            #endregion No Physical Lock

            
            //Core Ratio Limit            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_0_1_ratio_limit) != null)
            {
                // Ratios use each control's own DefaultValue, the same as LoadBIOSDefault, so no
                // DCHU value affects them.
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_0_1_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_0_1_ratio_limit, DefaultValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromXTU_Default Ratio 1=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_0_1_ratio_limit, DefaultValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromXTU_Default ERROR, Ratio 1 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_2_ratio_limit) != null)
            {
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_2_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_2_ratio_limit, DefaultValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromXTU_Default Ratio 2=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_2_ratio_limit, DefaultValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromXTU_Default ERROR, Ratio 2 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_3_ratio_limit) != null)
            {
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_3_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_3_ratio_limit, DefaultValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromXTU_Default Ratio 3=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_3_ratio_limit, DefaultValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromXTU_Default ERROR, Ratio 3 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_4_ratio_limit) != null)
            {
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_4_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_4_ratio_limit, DefaultValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromXTU_Default Ratio 4=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_4_ratio_limit, DefaultValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromXTU_Default ERROR, Ratio 4 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_5_ratio_limit) != null)
            {
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_5_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_5_ratio_limit, DefaultValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromXTU_Default Ratio 5=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_5_ratio_limit, DefaultValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromXTU_Default ERROR, Ratio 5 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_6_ratio_limit) != null)
            {
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_6_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_6_ratio_limit, DefaultValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromXTU_Default Ratio 6=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_6_ratio_limit, DefaultValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromXTU_Default ERROR, Ratio 6 == null\r\n";
            }

            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_7_ratio_limit) != null)
            {
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.p_core_7_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.p_core_7_ratio_limit, DefaultValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromXTU_Default Ratio 7=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.p_core_7_ratio_limit, DefaultValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromXTU_Default ERROR, Ratio 7 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.e_core_0_ratio_limit) != null)
            {
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.e_core_0_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.e_core_0_ratio_limit, DefaultValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromXTU_Default Ratio 8=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.e_core_0_ratio_limit, DefaultValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromXTU_Default ERROR, Ratio 8 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.e_core_1_ratio_limit) != null)
            {
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.e_core_1_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.e_core_1_ratio_limit, DefaultValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromXTU_Default Ratio 9=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.e_core_1_ratio_limit, DefaultValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromXTU_Default ERROR, Ratio 9 == null\r\n";
            }
            
            if (XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.e_core_2_ratio_limit) != null)
            {
                DefaultValue = XTUInfo.TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.e_core_2_ratio_limit).DefaultValue;
                SetXTUReturnValue = XTUInfo.Write_XTU((uint)XTU_tuning_control_id.e_core_2_ratio_limit, DefaultValue, out bRestartRequired);
                outlog += "CPUOC_BG, SetXTUFromXTU_Default Ratio 10=" + DefaultValue.ToString() + ", SetXTUReturnValue=" + SetXTUReturnValue.ToString() + ", bRestartRequired=" + bRestartRequired.ToString() + "\r\n";

                DoubleCheckXTUAndReWriteXTU(XTUInfo, (int)XTU_tuning_control_id.e_core_2_ratio_limit, DefaultValue);
            }
            else
            {
                outlog += "CPUOC_BG, SetXTUFromXTU_Default ERROR, Ratio 10 == null\r\n";
            }
            
            // One ApplyChanges for every write in this routine; its result is only logged.
            outlog += "CPUOC_BG, SetXTUFromXTU_Default ApplyChanges=" + XTUInfo.SetTuning.ApplyChanges(false).ToString() + "\r\n";
            DebugLog.WriteDbgLog2Outlog(outlog);
        }
    }
}
