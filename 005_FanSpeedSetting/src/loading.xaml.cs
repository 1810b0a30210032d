/*
 * Scales the splash window to the primary screen: the constructor stores the XAML-defined size,
 * then FitWindowSize shrinks or grows it by a factor derived from the screen resolution and asks
 * for centred placement.
 */
using System.Windows;

namespace FanSpeedSetting
{
    /// <summary>
    /// loading.xaml 的交互逻辑
    /// </summary>
    public partial class loading : Window
    {
        //记录原始窗口宽高
        double _dbRawWidth = 0;
        double _dbRawHeight = 0;

        public loading()
        {
            InitializeComponent();

            // This must follow InitializeComponent, which applies the XAML Width and Height.
            _dbRawWidth = this.Width;
            _dbRawHeight = this.Height;

            FitWindowSize();
        }

        /// <summary>
        /// 缩放窗口大小
        /// </summary>
        private void FitWindowSize()
        {
            //屏幕宽高

            double rWinWidth = SystemParameters.PrimaryScreenWidth;
            double rWinHeight = SystemParameters.PrimaryScreenHeight;

            // A 1920-wide screen gives 1920/1920*1.2 = 1.2, so a 600-wide window becomes 500,
            // while a 3840-wide screen gives 0.6, so it becomes 1000.
            double currentScaleWidth = 1920 / rWinWidth * 1.2;
            double currentScaleHeight = 1080 / rWinHeight * 1.2;


            this.Width = _dbRawWidth / currentScaleWidth;
            this.Height = _dbRawHeight / currentScaleHeight;

            //居中显示
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.InvalidateVisual();
        }
    }
}
