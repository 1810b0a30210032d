/*
 * Slides a named element of the window by animating the X or Y offset of its TranslateTransform; a
 * button click resets the image's transform and moves it 400 units down over 0.2 seconds.
 */
namespace ControlCenter30
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Page1.xaml 的交互逻辑
    /// </summary>
    public partial class Page1 : Window
    {
        #region Enum
        /// <summary>
        /// Only the axis comes from this value: Top and Bottom both animate Y, Left and Right both
        /// animate X, while from and to set the sign.
        /// </summary>
        enum UWPDescriptDirection
        {
            Top = 1,
            Bottom,
            Left,
            Right
        }

        #endregion

        #region Public Constructors

        public Page1()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Private Methods

        private void SetAnimate(UWPDescriptDirection direction, int from, int to, string TargetName)
        {
            DoubleAnimation animation = new DoubleAnimation()
            {
                From = from,
                To = to,
                Duration = new Duration(TimeSpan.FromSeconds(0.2))
            };
            DependencyProperty[] propertyChain = null;

            if (direction == UWPDescriptDirection.Top || direction == UWPDescriptDirection.Bottom)
            {
                propertyChain = new DependencyProperty[]
                {
                    UIElement.RenderTransformProperty, TranslateTransform.YProperty
                };
            }
            else if (direction == UWPDescriptDirection.Left || direction == UWPDescriptDirection.Right)
            {
                propertyChain = new DependencyProperty[]
                {
                    UIElement.RenderTransformProperty, TranslateTransform.XProperty
                };
            }

            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(animation);
            Storyboard.SetTargetName(animation, TargetName);
            // "(0).(1)" indexes propertyChain, reading RenderTransform then its X or Y, so the
            // target's RenderTransform must be a TranslateTransform.
            Storyboard.SetTargetProperty(animation, new PropertyPath("(0).(1)", propertyChain));

            // Passing the window resolves TargetName in its name scope.
            storyboard.Begin(this);
        }

        #endregion

        #region Events handler

        private void button_Click(object sender, RoutedEventArgs e)
        {
            // A fresh transform restarts each slide from offset 0 and supplies the
            // TranslateTransform the path needs.
            this.image.RenderTransform = new TranslateTransform();
            SetAnimate(UWPDescriptDirection.Top, 0, 400, this.image.Name);
        }

        #endregion

    }
}
