/*
 * Gathers CPU and memory tuning and monitoring data for a background service, and writes part of
 * it back through DCHU. init_xtu must run first: it creates the performance counters, takes the
 * tuning library singleton and calls Loaded_xtu, which loads the service, tuning and monitor lists
 * and the WMI memory details that the other methods read. Read_package_WMI18 decodes a 256-byte
 * DCHU buffer into default limits, memory voltages, XMP profiles and voltage offsets.
 * Write_package2_WMI3 packs current DCHU values into a buffer and sends it back. Read_XTU_INFO
 * refreshes live readings, Write_XTU applies one tuning control, and all results are kept in the
 * shared myCPUData and myMemoryData structs.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Diagnostics;
using Intel.Overclocking.SDK;
using Intel.Overclocking.SDK.Monitoring;
using Intel.Overclocking.SDK.Services;
using Intel.Overclocking.SDK.Tuning;
using CPU_DRAM_OC.Model;
using Intel.Overclocking.SDK.Logger;
using CPUOC_Launcher;

namespace CC.SystemMonitor
{
    class CPU_XTU
    {
        /// <summary>
        /// Mutable value type held in myCPUData. Read_package_WMI18 fills the *_Default fields,
        /// Loaded_xtu and Get_First_INFO fill CPU_NAME and the Turbo fields, and Read_XTU_INFO
        /// fills the live readings; a caller that copies myCPUData gets a snapshot, not a live
        /// view.
        /// </summary>
        public struct CPUData
        {
            public int PL1_Default;                     // Power Limit 1  default 
            public int PL2_Default;                     // Power Limit 2  default
            /// <summary>
            /// Stored negated: a raw 50 at buffer offset 0xB0 becomes -50.
            /// </summary>
            public int default_voltage_offset;          // COre TBT Voltage Offset default 
            /// <summary>
            /// Read from the two little-endian bytes at offset 0xDB of DCHU buffer 18.
            /// </summary>
            public uint PLTime_Default;                 // Power limit time default UINT16
            /// <summary>
            /// Read from the four little-endian bytes 0xDD to 0xE0 of DCHU buffer 18.
            /// </summary>
            public uint VR_Default;                     // VR default UINT32

            public string CPU_NAME;                     // CPU NAME
            /// <summary>
            /// Kept as text, rounded to four decimals by Read_XTU_INFO.
            /// </summary>
            public string Current_voltage;              // CPU Volt   
            /// <summary>
            /// Monitor 5 value rounded to two decimals and multiplied by 1000, so a reading of 2.5
            /// is stored as 2500.
            /// </summary>
            public int Current_freq_speed;              // CPU Speed
            public int Current_Temp;                    // CPU Tempture
            public int Current_usage;                   // CPU Usage                    
            public int Turbo_min;                       // Turbo min          
            public int Turbo_max;                       // Turbo max
            public int Current_PL1;                     // power limit 1
            public int Current_PL2;                     // power limit 2
            public int Current_PLTime;                  // power limit time
            public int Current_Ratio1;                  // cpu ratio x1
            public int Current_Ratio2;                  // cpu ratio x2
            public int Current_Ratio3;                  // cpu ratio x3
            public int Current_Ratio4;                  // cpu ratio x4
            public int Current_Ratio5;                  // cpu ratio x5
            public int Current_Ratio6;                  // cpu ratio x6
            public int Current_Ratio7;                  // cpu ratio x7
            public int Current_Ratio8;                  // cpu ratio x8
            public int Current_Ratio9;                  // cpu ratio x9
            public int Current_Ratio10;                 // cpu ratio x10;

            public int Current_CacheRatio;              // CPU cache ratio
            public int Current_Voltage_mode;            // Manual mode or offset mode
            public int default_Voltage_override;        // default manual mode voltage
            public int Current_Voltage_override;        // current manual mode voltage
            public int Current_Voltage_Offset;          // current offset mode voltage
            public bool Current_VRAuto;                 // Icc max is auto
            public int Current_VR;                      // Icc max 
            /// <summary>
            /// Stored negated from the 16-bit value at offset 0xB4, like default_voltage_offset.
            /// </summary>
            public int default_voltage_GT_offset;       // GT Voltage Offset default 
            public int Current_voltage_GT_offset;       // GT Voltage Offset current 

        };

        /// <summary>
        /// Filled by GetMemoryInfo from WMI: Capacity is the MB total of matching modules,
        /// Manufacturer comes from the last matching module, and Speed is the highest module speed,
        /// or 0 if none matched.
        /// </summary>
        public struct GarneliaMemory
        {
            public ulong Capacity;
            public string Manufacturer;
            public int Speed;
        }

        /// <summary>
        /// One timing profile decoded from 24 bytes, twelve little-endian 16-bit words, of DCHU
        /// buffer 18; each field is filled from a 16-bit value despite the uint type.
        /// </summary>
        public struct XMP
        {
            public uint tCL;
            public uint tRCD_tRP;
            public uint tRAS;
            public uint tCWL;
            public uint tFAW;
            public uint tREFI;
            public uint tRFC;
            public uint tRRD;
            public uint tRTP;
            public uint tWR;
            public uint tWTR;
            /// <summary>
            /// A zero in the buffer is replaced by 1200 when decoded.
            /// </summary>
            public uint tVoltage;                // Memory volt
        }

        public struct MemoryData
        {
            /// <summary>
            /// Taken from bytes 0 and 1 of DCHU buffer 18; Write_package2_WMI3 returns without
            /// writing when it is 1.
            /// </summary>
            public ushort version;
            public ushort Voltage_Uint;              // Memory Voltage Case (10mV,25mV,5mV,1mV)
            public ushort Memory_Current_Voltage;
            public ushort Memory_Default_Voltage;
            /// <summary>
            /// Holds only the nonzero entries of twelve 16-bit slots at offsets 22 to 45, in buffer
            /// order, so it can be shorter than twelve.
            /// </summary>
            public List<ushort> Memory_Voltage_Support_Value;  // Memory Voltage Supported Value (1100mV,1200,1350mV...)
            /// <summary>
            /// Null until Read_package_WMI18 runs, then exactly four profiles.
            /// </summary>
            public XMP[] Memory_XMP_Profile;

            /// <summary>
            /// Total capacity in GB as text with at most two decimals, set by GetMemoryInfo.
            /// </summary>
            public string size;          // 記憶體容量
            public int speed_max;                   // 記憶體最高速度
            public int current_freq_speed;              // Memory Speed        
            /// <summary>
            /// Used memory as a whole percentage, set by Read_XTU_INFO only when the capacity is
            /// known.
            /// </summary>
            public int Current_usage;                   // Memory Usage  
        }

        public List<ClientTuningControl> TuningControls { get; set; }
        public List<ServiceInfoData> ServiceInfo { get; set; }
        public List<ClientMonitor> MonitorControls { get; set; }

        private CPU_DRAM_OC.Model.ServiceInfo serviceInfo;

        public CPU_DRAM_OC.Model.TuningInfo tuningInfo;
        /// <summary>
        /// Set from TuningLibrary.Instance in init_xtu; both Write_XTU overloads send every change
        /// through it.
        /// </summary>
        public ITuningLibrary SetTuning;
        /// <summary>
        /// Created in Loaded_xtu and read by Read_XTU_INFO, so init_xtu has to run before any live
        /// reading.
        /// </summary>
        private CPU_DRAM_OC.Model.MonitorInfo monitor;


        private GarneliaMemory MyGarneliaMemory;
        private PerformanceCounter cpuCounter;
        private PerformanceCounter ramCounter;

        

        public MemoryData myMemoryData;
        public CPUData myCPUData;
        private List<ushort> VRAM_Voltage_List = new List<ushort>();


        public bool CPU_OC_Support = false;
        public bool XMP_Support = false;

        /// <summary>
        /// The counters are created first because Read_XTU_INFO samples them, and Loaded_xtu runs
        /// last to fill the control lists that Get_First_INFO, Read_XTU_INFO and Write_XTU search.
        /// A null tuning library is only logged; execution goes on.
        /// </summary>
        public void init_xtu()
        {
            InitialiseCPUCounter();
            InitializeRAMCounter();

            SetTuning = TuningLibrary.Instance;

            if (SetTuning == null)
            {
                CPUOC_Background.DebugLog.WriteDbgLog2Inlog("CPUOC, SetTuning == null");
            }

            Loaded_xtu();
        }

        private void InitialiseCPUCounter()
        {
            // The last argument opens the counter read-only; the _Total instance covers all
            // logical processors together.
            cpuCounter = new PerformanceCounter(
                 "Processor",
                 "% Processor Time",
                 "_Total",
                 true
             );
        }
        private void InitializeRAMCounter()
        {
            // Reports free physical memory in megabytes, the same unit as
            // MyGarneliaMemory.Capacity, which Read_XTU_INFO relies on when it subtracts one from
            // the other.
            ramCounter = new PerformanceCounter("Memory", "Available MBytes", true);
        }


        // Loaded Event
        private void Loaded_xtu()
        {
            serviceInfo = new CPU_DRAM_OC.Model.ServiceInfo();
            if (serviceInfo == null)
            {
                CPUOC_Background.DebugLog.WriteDbgLog2Inlog("CPUOC_BG, serviceInfo == null");
            }

            // Only the Data of the first entry is used, as the CPU name; an empty list leaves
            // CPU_NAME unset.
            ServiceInfo = serviceInfo.GetServiceInfoList();
            if (ServiceInfo == null)
            {
                CPUOC_Background.DebugLog.WriteDbgLog2Inlog("CPUOC_BG, ServiceInfo == null");
            }

            if (ServiceInfo != null && ServiceInfo.Count > 0)
                myCPUData.CPU_NAME = ServiceInfo[0].Data;

            tuningInfo = new CPU_DRAM_OC.Model.TuningInfo();
            if (tuningInfo == null)
            {
                CPUOC_Background.DebugLog.WriteDbgLog2Inlog("CPUOC_BG, tuningInfo == null");
            }

            TuningControls = tuningInfo.GetAvailableControls();
            if (TuningControls == null)
            {
                CPUOC_Background.DebugLog.WriteDbgLog2Inlog("CPUOC_BG, TuningControls == null");
            }

            // 抓取記憶體頻率
            GetMemoryInfo();
            // GetMemoryInfo has run just above, so MyGarneliaMemory.Speed is ready as the fallback
            // for speed_max below.
            monitor = new CPU_DRAM_OC.Model.MonitorInfo();

            MonitorControls = monitor.GetAvailableMonitors();
            if (MonitorControls == null)
            {
                CPUOC_Background.DebugLog.WriteDbgLog2Inlog("CPUOC_BG, MonitorControls == null");
            }

            string cmdString = "";
            decimal PL1, PL2;
            PL1 = PL2 = 0;

            // 先取 Multiplier
            decimal Multiplier = 0, CurrentMultiplier = 0;

            // Multiplier
            if (TuningControls.Find(x => x.Id == 29) != null)
            {
                Multiplier = System.Convert.ToInt16(TuningControls.Find(x => x.Id == 29).GetMaxPossibleValue());
                Multiplier = System.Convert.ToInt16(TuningControls.Find(x => x.Id == 29).DefaultValue);
                CurrentMultiplier = System.Convert.ToInt16(TuningControls.Find(x => x.Id == 29).ActiveValue);
            }

            // Each limit stays 0 when its control is not in the list.
            if (TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.power_limit_1) != null)
                PL1 = TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.power_limit_1).ActiveValue;              // Power limit 1
            if (TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.power_limit_2) != null)
                PL2 = TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.power_limit_2).ActiveValue;              // Power limit 2

            // Product of the active PL2 and PL1 values, rounded to an integer; for example, PL1 15
            // and PL2 2 give 30.
            myCPUData.Turbo_min = Convert.ToInt32(Math.Round(PL2 * PL1, 0));
            cmdString += "CPUOC_BG, Loaded_xtu, myCPUData.Turbo_min=" + myCPUData.Turbo_min.ToString() + "\r\n";
            // Active PL2 times the default of control 29; for example, PL2 2 and 40 give 80.
            // Math.Round without digits rounds halves to even, so 80.5 becomes 80.
            myCPUData.Turbo_max = Convert.ToInt32(Math.Round(PL2 * Multiplier));
            cmdString += "CPUOC_BG, Loaded_xtu, myCPUData.Turbo_max=" + myCPUData.Turbo_max.ToString() + "\r\n";

            // Prefers the Maximum reported by monitor 17; otherwise it falls back to the highest
            // module speed from WMI, which is 0 when no module matched.
            if ((MonitorControls.Find(x => x.Id == 17)) != null)
            {
                Decimal val = MonitorControls.Find(x => x.Id == 17).Maximum;     // DDR clock (speed)
                myMemoryData.speed_max = (int)val;
            }
            else
            {
                myMemoryData.speed_max = MyGarneliaMemory.Speed;
            }
            cmdString += "CPUOC_BG, Loaded_xtu, myMemoryData.speed_max=" + myMemoryData.speed_max.ToString() + "\r\n";
            CPUOC_Background.DebugLog.WriteDbgLog2Inlog(cmdString);
        }

        /// <summary>
        /// Decodes DCHU buffer 18 from fixed offsets, assembling every multi-byte value low byte
        /// first. The fields are PL1 and PL2 at 8 to 15, memory voltages at 16 to 45, four XMP
        /// profiles from 48, the CPU and GT offsets at 0xB0 and 0xB4, PL time at 0xDB and VR at
        /// 0xDD. The decoded values and raw readings are written to one debug log entry at the end.
        /// </summary>
        public void Read_package_WMI18()
        {
            string cmdString = "";
            uint raw;
            raw = 0;
            try
            {
                {
                    byte[] xBuffer = new byte[256];
                    int status = CPUOC_Background.DCHU.GetDCHU_Data_Buffer(70, ref xBuffer[0]);

                    byte[] buffer = new byte[256];
                    status = CPUOC_Background.DCHU.GetDCHU_Data_Buffer(18, ref buffer[0]);
                    // Little-endian: bytes 0x02 and 0x01 at offsets 0 and 1 give 0x0102, which is
                    // 258.
                    myMemoryData.version = (ushort)((buffer[1] << 8) + buffer[0]);
                    // Bytes 8 to 11 are scaled down by size: 45000000 becomes 45, 45000 becomes
                    // 45, and 45 is kept. Exactly 1000000 falls into the second branch and gives
                    // 1000.
                    raw = (uint)((buffer[11] << 24) + (buffer[10] << 16) + (buffer[9] << 8) + (buffer[8] << 0));
                    if (raw > 1000000)
                        myCPUData.PL1_Default = System.Convert.ToInt32(raw / 1000000);
                    else if (raw > 1000)
                        myCPUData.PL1_Default = System.Convert.ToInt32(raw / 1000);
                    else
                        myCPUData.PL1_Default = System.Convert.ToInt32(raw);
                    cmdString += "CPUOC_BG, Read_package_WMI18, PL1 temp=" + raw.ToString() + ", myCPUData.PL1_Default=" + myCPUData.PL1_Default.ToString() + "\r\n";
                    // PL2 is read from bytes 12 to 15 with the same size-based scaling as PL1.
                    raw = (uint)((buffer[15] << 24) + (buffer[14] << 16) + (buffer[13] << 8) + (buffer[12] << 0));
                    if (raw > 1000000)
                        myCPUData.PL2_Default = System.Convert.ToInt32(raw / 1000000);
                    else if (raw > 1000)
                        myCPUData.PL2_Default = System.Convert.ToInt32(raw / 1000);
                    else
                        myCPUData.PL2_Default = System.Convert.ToInt32(raw);
                    cmdString += "CPUOC_BG, Read_package_WMI18, PL2 temp=" + raw.ToString() + ", myCPUData.PL2_Default=" + myCPUData.PL2_Default.ToString() + "\r\n";
                    // Bytes 16 to 21 hold the voltage unit, then the current and default memory
                    // voltages, as three 16-bit words.
                    myMemoryData.Voltage_Uint = (ushort)((buffer[17] << 8) + buffer[16]);
                    myMemoryData.Memory_Current_Voltage = (ushort)((buffer[19] << 8) + buffer[18]);
                    myMemoryData.Memory_Default_Voltage = (ushort)((buffer[21] << 8) + buffer[20]);
                    myMemoryData.Memory_Voltage_Support_Value = new List<ushort>();
                    // Twelve 16-bit slots from offset 22; zero slots are skipped.
                    for (int i = 22; i < 22 + 24; i += 2)
                    {
                        ushort value = (ushort)((buffer[i + 1] << 8) + buffer[i]);
                        if (value != 0)
                        {
                            myMemoryData.Memory_Voltage_Support_Value.Add(value);
                        }
                    }
                    {
                        myMemoryData.Memory_XMP_Profile = new XMP[4];
                        // Profiles start at 48 and sit 32 bytes apart (48, 80, 112, 144); only the
                        // first 24 bytes of each are decoded, so the last one ends at 167, before
                        // 0xB0.
                        int[] pfAddressList = new int[]
                        {
                            48,
                            48 + 32,
                            48 + 32 + 32,
                            48 + 32 + 32 + 32,
                        };
                        for (int i = 0; i < 4; i++)
                        {
                            int index = pfAddressList[i];
                            myMemoryData.Memory_XMP_Profile[i].tCL = (ushort)((buffer[index + 1] << 8) + buffer[index]);
                            myMemoryData.Memory_XMP_Profile[i].tRCD_tRP = (ushort)((buffer[index + 3] << 8) + buffer[index + 2]);
                            myMemoryData.Memory_XMP_Profile[i].tRAS = (ushort)((buffer[index + 5] << 8) + buffer[index + 4]);
                            myMemoryData.Memory_XMP_Profile[i].tCWL = (ushort)((buffer[index + 7] << 8) + buffer[index + 6]);
                            myMemoryData.Memory_XMP_Profile[i].tFAW = (ushort)((buffer[index + 9] << 8) + buffer[index + 8]);
                            myMemoryData.Memory_XMP_Profile[i].tREFI = (ushort)((buffer[index + 11] << 8) + buffer[index + 10]);
                            myMemoryData.Memory_XMP_Profile[i].tRFC = (ushort)((buffer[index + 13] << 8) + buffer[index + 12]);
                            myMemoryData.Memory_XMP_Profile[i].tRRD = (ushort)((buffer[index + 15] << 8) + buffer[index + 14]);
                            myMemoryData.Memory_XMP_Profile[i].tRTP = (ushort)((buffer[index + 17] << 8) + buffer[index + 16]);
                            myMemoryData.Memory_XMP_Profile[i].tWR = (ushort)((buffer[index + 19] << 8) + buffer[index + 18]);
                            myMemoryData.Memory_XMP_Profile[i].tWTR = (ushort)((buffer[index + 21] << 8) + buffer[index + 20]);
                            raw = (ushort)((buffer[index + 23] << 8) + buffer[index + 22]);
                            if (raw == 0)
                                raw = 1200;
                            myMemoryData.Memory_XMP_Profile[i].tVoltage = raw;
                        }
                    }

                    // Offsets 0xB0 and 0xB4 hold unsigned magnitudes, and the code stores them
                    // negated.
                    raw = (uint)((buffer[0xB0 + 1] << 8) + buffer[0xB0 + 0]);
                    myCPUData.default_voltage_offset = (int)raw * (-1);
                    cmdString += "CPUOC_BG, Read_package_WMI18, CPU Volt Offset Default temp=" + raw.ToString() + ", myCPUData.voltage_offset=" + myCPUData.default_voltage_offset.ToString() + "\r\n";
                    raw = (uint)((buffer[0xB4 + 1] << 8) + buffer[0xB4 + 0]);
                    myCPUData.default_voltage_GT_offset = (int)raw * (-1);
                    cmdString += "CPUOC_BG, Read_package_WMI18, GT Volt Offset Default temp=" + raw.ToString() + ", myCPUData.voltage_GT_offset=" + myCPUData.default_voltage_GT_offset.ToString() + "\r\n";
                    raw = (uint)((buffer[0xDB + 1] << 8) + buffer[0xDB + 0]);
                    myCPUData.PLTime_Default = raw;
                    cmdString += "CPUOC_BG, Read_package_WMI18, PL Time temp=" + raw.ToString() + ", myCPUData.PLTime_Default=" + myCPUData.PLTime_Default.ToString() + "\r\n";
                    // Bytes 0xDD to 0xE0 are the last read and stay inside the 256-byte buffer.
                    raw = (uint)((buffer[0xDD + 3] << 24) + (buffer[0xDD + 2] << 16) + (buffer[0xDD + 1] << 8) + (buffer[0xDD + 0] << 0));
                    myCPUData.VR_Default = raw;
                    cmdString += "CPUOC_BG, Read_package_WMI18, VR temp=" + raw.ToString() + ", myCPUData.VR_Default=" + myCPUData.VR_Default.ToString() + "\r\n";
                    CPUOC_Background.DebugLog.WriteDbgLog2Inlog(cmdString);
                }
            }
            catch (System.IO.IOException e)
            {
                // Only IOException is caught here; its source goes to the console and it is
                // rethrown, so callers still see it. Other exceptions pass through untouched.
                if (e.Source != null)
                    Console.WriteLine("IOException source: {0}", e.Source);
                throw;
            }
        }

        /// <summary>
        /// Builds a 255-byte buffer from current DCHU values and sends it as DCHU data 3. PL1 and
        /// PL2 are in thousandths as 32-bit little-endian values at 0xC0 and 0xC5, each followed by
        /// a flag byte of 1. Also packed are PL time at 0xCA, four core ratios at 0xD0, the cache
        /// ratio at 0xD4, the voltage mode at 0xD5, the override at 0xD6, and the offset magnitude
        /// at 0xD8 with its sign at 0xDA. Bytes not written stay 0, and any exception ends the
        /// method silently without sending.
        /// </summary>
        public void Write_package2_WMI3()
        {
            if (myMemoryData.version == 1)
                return;
            try
            {
                int val = 0;
                byte[] buf = new byte[255];

                // For example, a limit of 45 becomes 45000, which is 0xAFC8, stored as C8 AF 00
                // 00.
                val = CPUOC_Background.DCHU.GetPowerLimit1CurrentValue() * 1000;
                buf[0xC0 + 0] = Convert.ToByte(val & 0xFF);
                buf[0xC0 + 1] = Convert.ToByte((val >> 8) & 0xFF);
                buf[0xC0 + 2] = Convert.ToByte((val >> 16) & 0xFF);
                buf[0xC0 + 3] = Convert.ToByte((val >> 24) & 0xFF);
                buf[0xC4] = 1;

                val = CPUOC_Background.DCHU.GetPowerLimit2CurrentValue() * 1000;
                buf[0xC5 + 0] = Convert.ToByte(val & 0xFF);
                buf[0xC5 + 1] = Convert.ToByte((val >> 8) & 0xFF);
                buf[0xC5 + 2] = Convert.ToByte((val >> 16) & 0xFF);
                buf[0xC5 + 3] = Convert.ToByte((val >> 24) & 0xFF);
                buf[0xC9] = 1;

                val = (int)CPUOC_Background.DCHU.GetPowerLimitTimeValue();
                buf[0xCA + 0] = Convert.ToByte(val & 0xFF);
                buf[0xCA + 1] = Convert.ToByte((val >> 8) & 0xFF);

                // Convert.ToByte throws for a ratio above 255 or below 0, which lands in the empty
                // catch, so nothing is sent.
                buf[0xD0] = Convert.ToByte(CPUOC_Background.DCHU.GetCPUCoreRatioCurrentValue(1)); // Ratio 1
                buf[0xD1] = Convert.ToByte(CPUOC_Background.DCHU.GetCPUCoreRatioCurrentValue(2)); // Ratio 2
                buf[0xD2] = Convert.ToByte(CPUOC_Background.DCHU.GetCPUCoreRatioCurrentValue(3)); // Ratio 3
                buf[0xD3] = Convert.ToByte(CPUOC_Background.DCHU.GetCPUCoreRatioCurrentValue(4)); // Ratio 4

                // Taken from myCPUData rather than from DCHU.
                buf[0xD4] = Convert.ToByte(myCPUData.Current_CacheRatio);               // CPU cache ratio

                // Mode 1 also stores the override, cast to int and then multiplied by 1000, in 16
                // bits at 0xD6; the other mode leaves those bytes 0. Both branches write the
                // offset the same way.
                if (CPUOC_Background.DCHU.GetCPUVoltageMode() == 1)
                {
                    buf[0xD5] = 1;
                    val = (int)CPUOC_Background.DCHU.GetOverrideCurrentValue() * 1000;
                    buf[0xD6 + 0] = Convert.ToByte(val & 0xFF);
                    buf[0xD6 + 1] = Convert.ToByte((val >> 8) & 0xFF);

                    val = CPUOC_Background.DCHU.GetCPUVoltageOffset();
                    // The offset is stored as a magnitude plus a sign byte: -50 is written as 0x32
                    // 0x00 with 0xDA set to 1, and +50 the same with 0xDA set to 0.
                    if (!(val < 0))
                    {
                        buf[0xDA] = 0;
                        buf[0xD8 + 0] = Convert.ToByte(val & 0xFF);    // LSB
                        buf[0xD8 + 1] = Convert.ToByte((val >> 8) & 0xFF);    // MSB
                    }
                    else
                    {
                        buf[0xDA] = 1;
                        val *= -1;
                        buf[0xD8 + 0] = Convert.ToByte(val & 0xFF);    // LSB
                        buf[0xD8 + 1] = Convert.ToByte((val >> 8) & 0xFF);    // MSB
                    }
                }
                else
                {
                    buf[0xD5] = 0;
                    buf[0xD6 + 0] = 0;        // 不需寫入
                    buf[0xD6 + 1] = 0;        // 不需寫入

                    val = CPUOC_Background.DCHU.GetCPUVoltageOffset();
                    if (!(val < 0))
                    {
                        buf[0xDA] = 0;
                        buf[0xD8 + 0] = Convert.ToByte(val & 0xFF);    // LSB
                        buf[0xD8 + 1] = Convert.ToByte((val >> 8) & 0xFF);    // MSB
                    }
                    else
                    {
                        buf[0xDA] = 1;
                        val *= -1;
                        buf[0xD8 + 0] = Convert.ToByte(val & 0xFF);    // LSB
                        buf[0xD8 + 1] = Convert.ToByte((val >> 8) & 0xFF);    // MSB
                    }
                }


                // The whole 255-byte buffer is sent, zero bytes included.
                CPUOC_Background.DCHU.SetDCHU_Data(3, buf, buf.Length);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Queries the WMI class Win32_PhysicalMemory and counts only modules whose FormFactor is
        /// 12. Capacity is summed in MB and Speed keeps the highest value. Any exception ends the
        /// loop quietly and keeps the totals gathered so far, and Capacity and size are still set
        /// afterwards.
        /// </summary>
        private void GetMemoryInfo()
        {
            ulong value = 0;
            MyGarneliaMemory.Speed = 0x00;
            try
            {
                var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PhysicalMemory");
                foreach (ManagementObject share in searcher.Get())
                {
                    if ((ushort)share["FormFactor"] == 12)
                    {
                        ulong Capacity = (ulong)share["Capacity"];
                        // Dividing by 1024 * 1024 turns bytes into MB, so an 8589934592-byte
                        // module adds 8192.
                        Capacity /= 1048576;
                        value += Capacity;     // 取得記憶體之大小

                        MyGarneliaMemory.Manufacturer = (string)share["Manufacturer"];
                        int speed = System.Convert.ToInt32(share["Speed"].ToString());

                        if (speed > MyGarneliaMemory.Speed)
                            MyGarneliaMemory.Speed = speed;
                    }
                }
            }
            catch
            {
            }
            MyGarneliaMemory.Capacity = value;
            // For example, 16384 MB gives "16" and 7936 MB gives 7.75, shown as "7.75".
            myMemoryData.size = System.Math.Round(value / 1024.0, 2).ToString("#0.##");    // GB
        }

        /// <summary>
        /// Repeats the Turbo and speed_max calculation from the end of Loaded_xtu against the lists
        /// already loaded, so those values can be refreshed without reloading; only the log prefix
        /// differs.
        /// </summary>
        public void Get_First_INFO()
        {
            string cmdString = "";
            decimal PL1, PL2;
            PL1 = PL2 = 0;

            // 先取 Multiplier
            decimal Multiplier = 0, CurrentMultiplier=0;

            // Multiplier
            if (TuningControls.Find(x => x.Id == 29) != null)
            {
                Multiplier = System.Convert.ToInt16(TuningControls.Find(x => x.Id == 29).GetMaxPossibleValue());
                Multiplier = System.Convert.ToInt16(TuningControls.Find(x => x.Id == 29).DefaultValue);
                CurrentMultiplier = System.Convert.ToInt16(TuningControls.Find(x => x.Id == 29).ActiveValue);
            }

            if (TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.power_limit_1) != null)
                PL1 = TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.power_limit_1).ActiveValue;              // Power limit 1
            if (TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.power_limit_2) != null)
                PL2 = TuningControls.Find(x => x.Id == (uint)XTU_tuning_control_id.power_limit_2).ActiveValue;              // Power limit 2

            myCPUData.Turbo_min = Convert.ToInt32(Math.Round(PL2 * PL1, 0));
            cmdString += "CPUOC, Get_First_INFO, myCPUData.Turbo_min=" + myCPUData.Turbo_min.ToString() + "\r\n";
            myCPUData.Turbo_max = Convert.ToInt32(Math.Round(PL2 * Multiplier));
            cmdString += "CPUOC, Get_First_INFO, myCPUData.Turbo_max=" + myCPUData.Turbo_max.ToString() + "\r\n";

            if ((MonitorControls.Find(x => x.Id == 17)) != null)
            {
                Decimal val = MonitorControls.Find(x => x.Id == 17).Maximum;     // DDR clock (speed)
                myMemoryData.speed_max = (int)val;
            }
            else
            {
                myMemoryData.speed_max = MyGarneliaMemory.Speed;
            }
            cmdString += "CPUOC, Get_First_INFO, myMemoryData.speed_max=" + myMemoryData.speed_max.ToString() + "\r\n";
            CPUOC_Background.DebugLog.WriteDbgLog2Inlog(cmdString);
        }

        /// <summary>
        /// Samples live values: monitor 5 for core speed, monitor 2768240644 for voltage, byte 18
        /// of DCHU data 12 for temperature, the processor counter for CPU usage, monitor 17 for the
        /// memory clock, and the available-memory counter for memory usage.
        /// </summary>
        public void Read_XTU_INFO()
        {
            Decimal val = System.Convert.ToDecimal(monitor.GetMonitorValue(5));     // 平均
            string value = System.Math.Round(val, 2).ToString("#0.###");


            myCPUData.Current_freq_speed = (int)(System.Convert.ToDouble(value) * 1000);          // Core Speed  

            val = System.Convert.ToDecimal(monitor.GetMonitorValue(2768240644u));           // 平均
            myCPUData.Current_voltage = System.Math.Round(val, 4).ToString("#0.#####");

            byte[] xBuffer = new byte[256];

            CPUOC_Background.DCHU.GetDCHU_Data(12, ref xBuffer[0]);


            // The TDP argument "0" matches no branch in CalCPUTemp, so the raw byte is returned
            // unchanged.
            myCPUData.Current_Temp = CalCPUTemp("0", xBuffer[18]);

            // The first NextValue on a new processor-time counter returns 0, so the first usage
            // reading is 0.
            var mCPUUsage = Convert.ToInt32(cpuCounter.NextValue());
            string uPercent = mCPUUsage.ToString();
            myCPUData.Current_usage = System.Convert.ToInt16(uPercent);

            val = System.Convert.ToDecimal(monitor.GetMonitorValue(17));     // DDR clock (speed)
            string mValue = System.Math.Round(val, 0).ToString("#0.###");
            myMemoryData.current_freq_speed = (int)System.Convert.ToDouble(mValue);


            // Skipped when GetMemoryInfo found no matching module, which avoids dividing by zero.
            if (MyGarneliaMemory.Capacity > 0)
            {
                // Capacity minus free MB gives used MB: 16384 total with 4096 free gives 12288,
                // and 100 * 12288 / 16384 gives 75 percent.
                ulong Available = MyGarneliaMemory.Capacity - (ulong)ramCounter.NextValue();
                int mUsage = (int)(100 * Available / MyGarneliaMemory.Capacity);
                myMemoryData.Current_usage = mUsage;
            }
        }


        /// <summary>
        /// Looks the control up by ID to learn whether it needs a reboot, reports that through the
        /// out parameter and passes it to Tune. An ID missing from TuningControls makes Find return
        /// null, and the property access then throws.
        /// </summary>
        public bool Write_XTU(uint ID, decimal value, out bool rebootRequired)
        {
            rebootRequired = TuningControls.Find(x => x.Id == ID).RequiresReboot;

            return SetTuning.Tune(ID, value, rebootRequired);
        }

        /// <summary>
        /// Same as the overload above, but the reboot flag is not returned to the caller.
        /// </summary>
        public bool Write_XTU(uint ID, decimal value)
        {

            bool rebootRequired = false;

            rebootRequired = TuningControls.Find(x => x.Id == ID).RequiresReboot;

            return SetTuning.Tune(ID, value, rebootRequired);
        }

        /// <summary>
        /// Maps a raw sensor value through a piecewise linear curve chosen by the TDP string, and
        /// returns any unknown string's input unchanged. For example, "65W" with 70 gives (70 - 35)
        /// * 0.41 + 43.7 = 58.05, which rounds to 58, and "35W" with 40 gives 40 * 0.5 + 16 = 36.
        /// </summary>
        private int CalCPUTemp(string CPUTDP, int set_remote)
        {
            int val = set_remote;
            double calc_val = 0;
            if ((CPUTDP == "84W") || (CPUTDP == "88W"))
            {
                if (val > 60)
                {
                    calc_val = (val - 12) * 0.33 + 44;
                }
                else
                {
                    calc_val = val - 1;
                }
            }
            else if (CPUTDP == "65W")
            {
                if (val > 50)
                {
                    calc_val = (val - 35) * 0.41 + 43.7;
                }
                else
                {
                    calc_val = val - 1;
                }

            }
            else if (CPUTDP == "91W")
            {
                if (val > 50)
                {
                    calc_val = (val - 9) * 0.22 + 43.7;
                }
                else
                {
                    calc_val = val - 5;
                }
            }
            else if (CPUTDP == "35W")
            {
                if (val > 32)
                {
                    calc_val = val * 0.5 + 16;
                }
                else
                {
                    calc_val = val;
                }
            }
            else if (CPUTDP == "47W")
            {
                if (val > 26)
                {
                    calc_val = val * 0.5 + 13;
                }
                else
                {
                    calc_val = val;
                }
            }
            else
                calc_val = val;

            // Rounds halves to even, so 58.5 becomes 58.
            return (int)Math.Round(calc_val, 0);
        }
    }
}
