using System.Windows.Controls;
using System.Windows.Media;

namespace FanSpeedSetting.UControl
{
    // A fan gauge: Value is half the duty in % (0-50); in anti-dust mode it is drawn orange.
    public partial class UserControl_FAN : UserControl
    {
        bool antiDustMode;

        public UserControl_FAN()
        {
            InitializeComponent();
        }

        public int Value
        {
            get { return (int)PB_value.Value; }
            set { PB_value.Value = value; }
        }

        public bool AntiDustMode
        {
            get { return antiDustMode; }
            set
            {
                antiDustMode = value;
                PB_value.Foreground = value ? Brushes.Orange : Brushes.DodgerBlue;
            }
        }
    }
}
