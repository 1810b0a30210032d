namespace FanSpeedSetting.Common
{
    // What the machine supports (set by InsydeDriver.Init_WMI) and states found at start.
    public class Support_BIT
    {
        public bool UWP_FanSetting;
        public bool DTT;
        public bool FanOffset;
        public bool MaxQ;
        public bool FanLess;
        public bool AntiDust_Fan;
        public bool TurboFan;

        public bool ACPIBridge_Load_Default;
        public bool ECUpdate;
        public int CustomerID;
    }
}
