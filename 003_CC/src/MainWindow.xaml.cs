using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace CC
{
	public partial class MainWindow : Window, IComponentConnector
    {
		public struct COPYDATASTRUCT
		{
			public int dwData;

			public int cbData;

			public uint lpData;
		}

		public struct COPYDATASTRUCT1
		{
			public int dwData;

			public int cData;
			[MarshalAs(UnmanagedType.LPStr)]
			public string lpData;
		}

		[DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Winapi, SetLastError = true)]
		private static extern int RegisterWindowMessage(string lpString);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Winapi, SetLastError = true)]
		private static extern bool RtlMoveMemory(byte[] byteArray, uint lpvSource, int cbCopy);

		[DllImport("User32.dll", EntryPoint = "SendMessage")]
		private static extern int SendMessageData([In] int hWnd, [In] int Msg, [In] int wParam, ref CC.MainWindow.COPYDATASTRUCT lParam);

		[DllImport("user32.dll")]
		private static extern int ShowWindow(int hwnd, int command);

		private void ThreadStartingPoint()
		{
			Dispatcher.CurrentDispatcher.BeginInvoke(new Action(delegate()
			{
				this.loadingWindwos = new loading();
				this.loadingWindwos.Show();
			}), new object[0]);
			Dispatcher.Run();
		}

		private void CloseWindowSafe(Window w)
		{
            if (w.Dispatcher.CheckAccess())
			{
				w.Close();
				return;
			}
			w.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(w.Close));
		}

		public MainWindow()
		{
			this.InitializeComponent();
			this.CheckAppExistOrNot();
			Thread thread = new Thread(new ThreadStart(this.ThreadStartingPoint));
			thread.SetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			thread.Start();
		}

		private void CheckAppExistOrNot()
		{
			bool flag = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).GetUpperBound(0) > 0;
			if (flag)
			{
				Environment.Exit(Environment.ExitCode);
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
            this.Visibility = Visibility.Hidden;
            Global.RW_REG = new RWReg();
            string text = "Software\\ControlCenter2.0\\UI";
			Microsoft.Win32.Registry.CurrentUser.CreateSubKey(text);
			text = "Software\\ControlCenter2.0\\LED\\PKB";
			Microsoft.Win32.Registry.CurrentUser.CreateSubKey(text);
			Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\Software\\ControlCenter2.0\\WMI\\", "WMI_122", BitConverter.ToInt32(KBModule.GetWMIPackage(122), 0), Microsoft.Win32.RegistryValueKind.DWord);
			this.CC_Path = System.Windows.Forms.Application.StartupPath;
			Global.MultiLang = new language();
			KBModule kbmodule = new KBModule();
			int num = kbmodule.GetKBType();
			if (num == 0)
			{
				MessageBox.Show("No support this module!!!");
				Application.Current.Shutdown();
				return;
			}
			Color color = kbmodule.CustomMainSkin();
            // if Color R G B isnt empty
            if (color.R != 0 || color.G != 0 || color.B != 0)
			{
				this.title_icon.Fill = new SolidColorBrush(Color.FromArgb(byte.MaxValue, color.R, color.G, color.B));
			}
			base.Dispatcher.BeginInvoke(new Action(delegate()
			{
				this.CloseWindowSafe(this.loadingWindwos);
			}), new object[0]);
		}

		private void window_ContentRendered(object sender, EventArgs e)
		{
			this.Load_windowStyle();
			this.Visibility = Visibility.Visible;
			this.Init_Main_UI();
			base.Topmost = false;
		}

		private void LoadCustomIcon()
		{
			string text = this.CC_Path + "\\image\\logo.png";
			bool flag = File.Exists(text);
			if (flag)
			{
				BitmapImage bitmapImage = new BitmapImage();
				bitmapImage.BeginInit();
				bitmapImage.UriSource = new Uri(text, UriKind.RelativeOrAbsolute);
				bitmapImage.EndInit();
				this.Image_logo.Source = bitmapImage;
			}
			text = this.CC_Path + "\\image\\title.png";
			flag = File.Exists(text);
			if (flag)
			{
				BitmapImage bitmapImage2 = new BitmapImage();
				bitmapImage2.BeginInit();
				bitmapImage2.UriSource = new Uri(text, UriKind.RelativeOrAbsolute);
				bitmapImage2.EndInit();
				this.Image_title.Source = bitmapImage2;

			}
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
			hwndSource.AddHook(new HwndSourceHook(this.WndProc));
		}

		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			try
			{
				bool flag = !int.TryParse(wParam.ToString(), out this.cc_WParam);
				if (flag)
				{
					return IntPtr.Zero;
				}
				else if (msg == 74)
				{
					CC.MainWindow.COPYDATASTRUCT copydata;
					copydata = (CC.MainWindow.COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(CC.MainWindow.COPYDATASTRUCT));
					if (copydata.cbData < 0 || (copydata.cbData > 0 && copydata.lpData == 0U))
					{
						return IntPtr.Zero;
					}
					byte[] array = new byte[copydata.cbData];
                    bool flag2 = MainWindow.RtlMoveMemory(array, copydata.lpData, copydata.cbData);
                    this.Garnelia_WMI_Command = copydata.dwData;
					int num = this.cc_WParam, command = this.Garnelia_WMI_Command;
					Thread thread = new Thread(delegate() { this.ExecMessageCommand(array, num, command); });
					thread.Start();
				}
			}
			catch (Exception ex)
			{
				CC.other_Class.GarneliaLog.Write("Fail WndProc: " + wParam.ToString());
				throw ex;
			}
			return IntPtr.Zero;
		}

		public void ExecMessageCommand(object a, int wParam, int command)
		{
			byte[] array = (byte[])a;
			int num = wParam;
			if (num == 2)
			{
				if (array.Length >= 5)
				{
					this.ExecPackage(array);
				}
				else if (array.Length >= 4)
				{
					this.Get_Hotkey_Info(command, array);
				}
			}
		}

		public void ExecPackage(object a)
		{
			base.Dispatcher.BeginInvoke(new Action(delegate()
			{
				byte[] array = (byte[])a;
				int i = 0;
				while (i < array.Length)
				{
					i++;
				}
			}), new object[0]);
		}

		private void Get_Hotkey_Info(int FuncNumber, object FuncData)
		{
			byte[] array = (byte[])FuncData;
			this.Update_Event((FuncNumber << 8) | array[0], array[1], array[2], array[3]);
		}

		private void Update_Event(int case_index, byte value1, byte value2, byte value3)
		{
			// From Get_Hotkey_Info (Called from ExecMessageCommand())
			base.Dispatcher.BeginInvoke(new Action(delegate()
			{
				
				int num = case_index;
                if (num == 515)
                {
                    page_led_device.UpdateBrightnessStatus(value1);
                    return;
                }
                if (num == 516)
                {
                    page_led_device.UpdateBrightnessStatus(value1);
                    return;
                }
                if (num == 517)
                {
                    page_led_device.UpdateKbStatus(value1);
                    return;
                }
                if (num != 518)
                {
					return;
                }
                page_led_device.UpdateBrightnessStatus(value1);
			}), new object[0]);
		}

		private void Init_Main_UI()
		{
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}

		private void BTN_close_Click(object sender, RoutedEventArgs e)
		{
			this.page_led_device.Close_UI();
			base.Close();
		}

		private void BTN_min_Click(object sender, RoutedEventArgs e)
		{
			base.WindowState = WindowState.Minimized;
		}

		private void Check_FullSrceen_Click(object sender, RoutedEventArgs e)
		{
			// if check_fullscreen is checked
            if (this.Check_FullSrceen.IsChecked == true)
			{
				this.WindowFullSrceen();
			}
			else
			{
				this.WindowFitSize();
			}
		}

		private void Load_windowStyle()
		{
			double primaryScreenWidth = SystemParameters.PrimaryScreenWidth;
			double primaryScreenHeight = SystemParameters.PrimaryScreenHeight;
			float num = 2560f / (float)primaryScreenWidth;
			float num2 = 1440f / (float)primaryScreenHeight;
			this.maxW = Math.Round(this._dbRawWidth / (double)num, 0);
			this.maxH = Math.Round(this._dbRawHeight / (double)num2, 0);
			this.MaxWidth = this.maxW;
			this.MaxHeight = this.maxH;
			this.VB_main.Width = this.MaxWidth;
			this.VB_main.Height = this.MaxHeight;
			bool flag = Global.RW_REG.window_Width == 0;
			if (flag)
			{
				this.Width = this.MaxWidth;
				this.Height = this.MaxHeight;
				Global.RW_REG.window_Width = (int)this.Width;
				Global.RW_REG.window_Height = (int)this.Height;
			}
			else
			{
				this.Width = (double)Global.RW_REG.window_Width;
				this.Height = (double)Global.RW_REG.window_Height;
			}
			this.VB_Style.Width = (double)(500f / num);
			this.VB_Style.Height = (double)(77f / num2);
			this.MinWidth = this.VB_Style.Width;
			this.MinHeight = this.VB_Style.Height + 200.0;
			this.Check_FullSrceen.IsChecked = new bool?(false);
			bool flag2 = Global.RW_REG.window_FullSrceen == 1;
			if (flag2)
			{
				this.MaxWidth = double.PositiveInfinity;
				this.MaxHeight = double.PositiveInfinity;
				this.Width = double.NaN;
				this.Height = double.NaN;
				base.WindowState = WindowState.Maximized;
				this.Check_FullSrceen.IsChecked = new bool?(true);
				this.VB_main.Width = this.Width;
				this.VB_main.Height = this.Height;
			}
			this.window.Left = (primaryScreenWidth - this.Width) / 2.0;
			this.window.Top = (primaryScreenHeight - this.Height) / 2.0;
			bool flag3 = this.window.Left < 0.0;
			if (flag3)
			{
				this.window.Left = 0.0;
			}
			bool flag4 = this.window.Top < 0.0;
			if (flag4)
			{
				this.window.Top = 0.0;
			}
		}

		private void WindowFitSize()
		{
			double primaryScreenWidth = SystemParameters.PrimaryScreenWidth;
			double primaryScreenHeight = SystemParameters.PrimaryScreenHeight;
			float num = 2560f / (float)primaryScreenWidth;
			float num2 = 1440f / (float)primaryScreenHeight;
			base.WindowState = WindowState.Normal;
			this.MaxWidth = this.maxW;
			this.MaxHeight = this.maxH;
			this.VB_main.Width = this.MaxWidth;
			this.VB_main.Height = this.MaxHeight;
			this.Width = (double)Global.RW_REG.window_Width;
			this.Height = (double)Global.RW_REG.window_Height;
			this.VB_Style.Width = (double)(500f / num);
			this.VB_Style.Height = (double)(77f / num2);
			this.MinWidth = this.VB_Style.Width;
			this.MinHeight = this.VB_Style.Height + 200.0;
			bool flag = this.window.Left < 0.0;
			if (flag)
			{
				this.window.Left = 0.0;
			}
			bool flag2 = this.window.Top < 0.0;
			if (flag2)
			{
				this.window.Top = 0.0;
			}
			this.Check_FullSrceen.IsChecked = new bool?(false);
			Global.RW_REG.window_FullSrceen = 0;
			base.Topmost = false;
		}

		private void WindowFullSrceen()
		{
			this.Visibility = Visibility.Hidden;
			base.WindowState = WindowState.Normal;
            this.MaxWidth = double.PositiveInfinity;
            this.MaxHeight = double.PositiveInfinity;
			base.WindowState = WindowState.Maximized;

			this.Visibility = Visibility.Visible;
			this.VB_main.Width = this.Width;
			this.VB_main.Height = this.Height;
			this.Check_FullSrceen.IsChecked = new bool?(true);
			Global.RW_REG.window_FullSrceen = 1;
		}

		private void window_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			bool? isChecked = this.Check_FullSrceen.IsChecked;
			bool flag2 = true;
			bool flag = !(isChecked.GetValueOrDefault() == flag2 && isChecked != null);
			if (flag)
			{
				bool flag3 = base.WindowState == WindowState.Maximized;
				if (flag3)
				{
					this.WindowFullSrceen();
				}
				else if (base.IsLoaded)
				{
					Global.RW_REG.window_Width = (int)this.Width;
					Global.RW_REG.window_Height = (int)this.Height;
				}
			}
		}

		private void window_StateChanged(object sender, EventArgs e)
		{
			bool flag = base.WindowState == WindowState.Maximized;
			if (flag)
			{
				Global.RW_REG.window_FullSrceen = 1;
			}
			else
			{
				Global.RW_REG.window_FullSrceen = 0;
			}
		}

		private void title_move_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			bool flag = this.Width >= this.maxW - 1.0;
			if (flag)
			{
				this.Width -= 0.5;
				this.Height -= 0.5;
			}
			base.DragMove();
		}

		private void title_move_MouseMove(object sender, MouseEventArgs e)
		{
			bool flag = e.LeftButton == MouseButtonState.Pressed && base.WindowState == WindowState.Maximized;
			if (flag)
			{
				this.WindowFitSize();
			}
		}

		private loading loadingWindwos = new loading();

		private double _dbRawWidth = 1920.0;

		private double _dbRawHeight = 1080.0;

		private double maxW = 1920.0;

		private double maxH = 1080.0;

		private int cc_WParam;

		private int Garnelia_WMI_Command;
		
		private string CC_Path = "";

		private void window_Closed(object sender, EventArgs e)
		{
			this.page_led_device.Close_UI();
			base.Dispatcher.InvokeShutdown();
		}
	}
}
