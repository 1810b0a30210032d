namespace ControlCenter30
{
    // The features the BIOS reports as supported (set by App.GetWMIFlag and App.Init_WMI).
    public class SupportBit
    {
        public bool CPUOC = false;
        public bool DTT = false;
        public bool AMD_ManualMode = false;
        public bool TurboFan = false;
        public bool PowerModeBit = false;
        public bool PowerModeBit_Quite = false;
        public bool PowerModeBit_PowerSaving = false;
        public bool PowerModeBit_Performance = false;
        public bool PowerModeBit_Entertainment = false;
        public int PowerModeUI_ID = 0;
    }
}
