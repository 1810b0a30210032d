using System.Windows;
using System.Windows.Controls;

namespace FanSpeedSetting.UControl
{
    // A message over the page: Show(type, code) shows message <code>, with a Cancel button when
    // type isn't 0; OK and Cancel hide it and raise their event.
    public partial class UserControl_DialogBox : UserControl
    {
        public delegate void OKHandler();
        public event OKHandler OKEvent;
        public delegate void CancelHandler();
        public event CancelHandler CancelEvent;

        public UserControl_DialogBox()
        {
            InitializeComponent();
        }

        public void Show(int type, int code)
        {
            T_message.Text = "Error " + code;
            BTN_Cancel.Visibility = type == 0 ? Visibility.Collapsed : Visibility.Visible;
            Visibility = Visibility.Visible;
        }

        private void BTN_OK_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Hidden;
            OKEvent?.Invoke();
        }

        private void BTN_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Hidden;
            CancelEvent?.Invoke();
        }
    }
}
