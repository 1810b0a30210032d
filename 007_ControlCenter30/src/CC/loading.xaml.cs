/*
 * Resizes the loading window once, at construction: it saves the size set in XAML, divides it by a
 * factor comparing a 1920x1080 target with the primary screen, and then centres the window.
 */
using System.Windows;


namespace CC
{
    /// <summary>
    /// 這是登入前的loading畫面
    /// Interaction logic for loading.xaml
    /// </summary>
    public partial class loading : Window
    {
        double _dbRawWidth = 0;
        double _dbRawHeight = 0;

        public loading()
        {
            InitializeComponent();
            // This is read after InitializeComponent so that the XAML size is captured before
            // FitWindowSize overwrites it.
            _dbRawWidth = this.Width;
            _dbRawHeight = this.Height;

            FitWindowSize();
        }

        /// <summary>
        ///調配下方偏小的調整
        /// </summary>
        private void FitWindowSize()
        {

            // 目標TV寬
            double _dbSetWidth = 1920;
            // 目標TV高
            double _dbSetHeight = 1080;


            // 當前系統設的高
            double _dbOsHeight = SystemParameters.PrimaryScreenHeight;
            // 當前系統設的寬
            double _dbOsWidth = SystemParameters.PrimaryScreenWidth;


            //指定縮放比
            double _dbScaleX = 1.2;
            double _dbScaleY = 1.2;



            //縮放比，以1為基準
            double _dbFitScaleX = _dbSetWidth / _dbOsWidth * _dbScaleX;
            // On a 1920x1080 screen each factor is 1.2, so a 600-wide window becomes 500 wide. A
            // smaller screen gives a larger factor and a smaller window.
            double _dbFitScaleY = _dbSetHeight / _dbOsHeight * _dbScaleY;


            double _dbFitSetWidth = this._dbRawWidth / _dbFitScaleX;
            double _dbFitSetHeight = this._dbRawHeight / _dbFitScaleY;

            this.Width = _dbFitSetWidth;
            this.Height = _dbFitSetHeight;

            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.InvalidateVisual();

        }
    }
}
