using System.Windows.Media;

namespace FanSpeedSetting.Common
{
    // The keyboard LED colours and settings of Global.kb_color.
    public class KB_Color
    {
        public Color all, left, mid, right, TP, LOGO, LightBar;
        public int _iKbLeft, _iKbMid, _iKbRight, _iKbTp, _iKbLogo, _iKbAutoLightBar, _iKbStatus;
        public int _iKbBrightness, _iKbMode, _iKbSleepLEDTimer;
    }
}
