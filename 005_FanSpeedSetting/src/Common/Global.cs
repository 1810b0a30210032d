namespace FanSpeedSetting.Common
{
    // The objects the pages and windows share (created in MainWindow.Window_Loaded).
    public class Global
    {
        public static RWReg RW_REG;
        public static RWIni RW_ini;
        public static language MultiLang;
        public static Support_BIT support_bit;
        public static InsydeDriver insyde;
        public static FAN fan;

        // keyboard LED data sent by another app (MainWindow.ExecMessageCommand)
        public static byte[] kled_kb_array;
        static KB_Color _kb_color;
        public static KB_Color kb_color
        {
            get { return _kb_color ?? (_kb_color = new KB_Color()); }
        }

        // one fan: its table of 4 points (temperature T, duty D in %), the default of the 2 movable
        // points, and its readings
        public struct FanArgs
        {
            public byte T1;
            public byte T2;
            public byte T3;
            public byte T4;

            public byte T2_Default;
            public byte T3_Default;

            public byte D1;
            public byte D2;
            public byte D3;
            public byte D4;

            public byte D2_Default;
            public byte D3_Default;

            public int rpm;
            public int remote;
            public byte duty;
        }
    }
}
