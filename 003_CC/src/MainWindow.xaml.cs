/*
 * Runs the main window and its link to the keyboard service through window messages. The
 * constructor exits at once if another copy of the process is running. Otherwise it starts a
 * loading window on its own STA thread, which Window_Loaded closes once registry keys, the WMI 122
 * capability mask and the keyboard type are set up. window_ContentRendered then sizes the window
 * from the screen and the sizes saved through RWReg. The WndProc hook copies each WM_COPYDATA
 * payload and hands it to a worker thread. That thread turns four-byte payloads into status
 * updates on page_led_device, back on the UI thread. The size and state handlers keep the saved
 * size and the full-screen flag in step with the window.
 */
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
		/// <summary>
		/// Managed view of the WM_COPYDATA descriptor read from lParam in WndProc: dwData carries
		/// the command number and lpData the address of cbData payload bytes.
		/// </summary>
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

		/// <summary>
		/// Queues creation of the loading window on this thread's own dispatcher, then
		/// Dispatcher.Run pumps messages so that window stays responsive while the main thread
		/// loads.
		/// </summary>
		private void ThreadStartingPoint()
		{
			Dispatcher.CurrentDispatcher.BeginInvoke(new Action(delegate()
			{
				this.loadingWindow = new loading();
				this.loadingWindow.Show();
			}), new object[0]);
			Dispatcher.Run();
		}

		/// <summary>
		/// The loading window belongs to the background thread, so closing it from the UI thread
		/// must go through that window's dispatcher; Invoke waits until the close has run.
		/// </summary>
		private void CloseWindowSafe(Window w)
		{
            if (w.Dispatcher.CheckAccess())
			{
				w.Close();
				return;
			}
			w.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(w.Close));
		}

		/// <summary>
		/// The instance check runs before the loading thread starts, so a second copy exits without
		/// showing a splash. IsBackground lets the process end even though that thread's dispatcher
		/// keeps running.
		/// </summary>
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
			// GetUpperBound(0) is the count minus one, so this exits when two or more processes
			// share this executable's name, this one included.
			if (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).GetUpperBound(0) > 0)
			{
				Environment.Exit(Environment.ExitCode);
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
            // Keeps the window hidden until window_ContentRendered has applied the saved size and
            // position.
            this.Visibility = Visibility.Hidden;
            Global.RW_REG = new RWReg();
			// The keys are created before any RWReg property reads them.
			Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\ControlCenter2.0\\UI");
			Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\ControlCenter2.0\\LED\\PKB");
			// Caches the 32-bit capability mask from WMI package 122 so that RWReg.WMI_122 and
			// Support_BIT.Init_WMI can read it later.
			Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\Software\\ControlCenter2.0\\WMI\\", "WMI_122", BitConverter.ToInt32(KBModule.GetWMIPackage(122), 0), Microsoft.Win32.RegistryValueKind.DWord);
			this.CC_Path = System.Windows.Forms.Application.StartupPath;
			Global.MultiLang = new language();
			KBModule kbmodule = new KBModule();
			// A keyboard type of 0 is treated as unsupported and shuts the application down.
			if (kbmodule.GetKBType() == 0)
			{
				MessageBox.Show("No support this module!!!");
				Application.Current.Shutdown();
				return;
			}
			// Pure black from CustomMainSkin counts as no custom skin, and the title icon keeps
			// its default fill.
			Color color = kbmodule.CustomMainSkin();
            // if Color R G B isnt empty
            if (color.R != 0 || color.G != 0 || color.B != 0)
			{
				this.title_icon.Fill = new SolidColorBrush(Color.FromArgb(byte.MaxValue, color.R, color.G, color.B));
			}
			// Queued on the main dispatcher, so the loading window closes after this handler
			// returns.
			base.Dispatcher.BeginInvoke(new Action(delegate()
			{
				this.CloseWindowSafe(this.loadingWindow);
			}), new object[0]);
		}

		private void window_ContentRendered(object sender, EventArgs e)
		{
			// Sizing runs before the window becomes visible, so it appears at its final size.
			this.Load_windowStyle();
			this.Visibility = Visibility.Visible;
			this.Init_Main_UI();
			base.Topmost = false;
		}

		private void LoadCustomIcon()
		{
			string text = this.CC_Path + "\\image\\logo.png";
			if (File.Exists(text))
			{
				BitmapImage bitmapImage = new BitmapImage();
				bitmapImage.BeginInit();
				bitmapImage.UriSource = new Uri(text, UriKind.RelativeOrAbsolute);
				bitmapImage.EndInit();
				this.Image_logo.Source = bitmapImage;
			}
			text = this.CC_Path + "\\image\\title.png";
			if (File.Exists(text))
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
			// The hook can only be attached here, once the window has a Win32 handle.
			HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
			hwndSource.AddHook(new HwndSourceHook(this.WndProc));
		}

		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			try
			{
				// cc_WParam is stored for every message; a wParam that does not fit in an int ends
				// processing of that message here.
				if (!int.TryParse(wParam.ToString(), out this.cc_WParam))
				{
					return IntPtr.Zero;
				}
				else if (msg == 74)
				{
					// Only message 74, WM_COPYDATA, is acted on, and handled stays false, so every
					// message still reaches default processing.
					CC.MainWindow.COPYDATASTRUCT copydata = (CC.MainWindow.COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(CC.MainWindow.COPYDATASTRUCT));
					// Rejects a negative length, or a non-empty payload with a null address,
					// before anything is copied.
					if (copydata.cbData < 0 || (copydata.cbData > 0 && copydata.lpData == 0U))
					{
						return IntPtr.Zero;
					}
					byte[] array = new byte[copydata.cbData];
                    // The payload is copied now because the sender's buffer is only valid while
                    // the message is being handled; e.g. cbData 4 copies four bytes into array.
                    MainWindow.RtlMoveMemory(array, copydata.lpData, copydata.cbData);
                    this.Garnelia_WMI_Command = copydata.dwData;
					// The values are copied into locals so that a later message overwriting the
					// fields cannot change what this worker thread receives.
					int message_wParam = this.cc_WParam, command = this.Garnelia_WMI_Command;
					Thread thread = new Thread(delegate() { this.ExecMessageCommand(array, message_wParam, command); });
					thread.Start();
				}
			}
			catch (Exception ex)
			{
				CC.other_Class.GarneliaLog.Write("Fail WndProc: " + wParam.ToString());
				// Logs the wParam and passes the exception on to the caller.
				throw ex;
			}
			return IntPtr.Zero;
		}

		public void ExecMessageCommand(object a, int wParam, int command)
		{
			byte[] array = (byte[])a;
			// Only wParam 2 is handled: payloads of five or more bytes go to ExecPackage, exactly
			// four bytes go to Get_Hotkey_Info, and shorter ones are dropped.
			if (wParam == 2)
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
			// Packs the command number into the high byte and the first payload byte into the low
			// byte, e.g. command 2 with first byte 3 gives 515; the next three bytes pass through.
			this.Update_Event((FuncNumber << 8) | array[0], array[1], array[2], array[3]);
		}

		/// <summary>
		/// Marshals to the UI thread with BeginInvoke because it is reached from the worker thread
		/// and page_led_device is a WPF control; only value1 is used.
		/// </summary>
		private void Update_Event(int case_index, byte value1, byte value2, byte value3)
		{
			// From Get_Hotkey_Info (Called from ExecMessageCommand())
			base.Dispatcher.BeginInvoke(new Action(delegate()
			{
                // With command 2, first bytes 3, 4 and 6 (515, 516, 518) refresh brightness, 5
                // (517) refreshes keyboard status, and any other code is ignored.
                if (case_index == 515)
                {
                    page_led_device.UpdateBrightnessStatus(value1);
                    return;
                }
                if (case_index == 516)
                {
                    page_led_device.UpdateBrightnessStatus(value1);
                    return;
                }
                if (case_index == 517)
                {
                    page_led_device.UpdateKbStatus(value1);
                    return;
                }
                if (case_index != 518)
                {
					return;
                }
                page_led_device.UpdateBrightnessStatus(value1);
			}), new object[0]);
		}

		private void Init_Main_UI()
		{
			// Forces a full collection and waits for finalizers once the main window has been
			// shown.
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}

		private void BTN_close_Click(object sender, RoutedEventArgs e)
		{
			// Lets the LED page run its close logic before the window closes.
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

		/// <summary>
		/// Scales a 1920x1080 design size from a 2560x1440 reference to the primary screen. E.g. on
		/// a 1920x1080 screen both scales are 1.333, so maxW is 1440, maxH is 810, VB_Style is 375
		/// by 57.75 and MinHeight is 257.75.
		/// </summary>
		private void Load_windowStyle()
		{
			double primaryScreenWidth = SystemParameters.PrimaryScreenWidth;
			double primaryScreenHeight = SystemParameters.PrimaryScreenHeight;
			float widthScale = 2560f / (float)primaryScreenWidth;
			float heightScale = 1440f / (float)primaryScreenHeight;
			this.maxW = Math.Round(this._dbRawWidth / widthScale, 0);
			this.maxH = Math.Round(this._dbRawHeight / heightScale, 0);
			this.MaxWidth = this.maxW;
			this.MaxHeight = this.maxH;
			this.VB_main.Width = this.MaxWidth;
			this.VB_main.Height = this.MaxHeight;
			// A saved width of 0 means no size was stored yet, so the computed maximum is used and
			// saved.
			if (Global.RW_REG.window_Width == 0)
			{
				this.Width = this.MaxWidth;
				this.Height = this.MaxHeight;
				Global.RW_REG.window_Width = (int)this.Width;
				Global.RW_REG.window_Height = (int)this.Height;
			}
			else
			{
				this.Width = Global.RW_REG.window_Width;
				this.Height = Global.RW_REG.window_Height;
			}
			this.VB_Style.Width = 500f / widthScale;
			this.VB_Style.Height = 77f / heightScale;
			this.MinWidth = this.VB_Style.Width;
			this.MinHeight = this.VB_Style.Height + 200.0;
			this.Check_FullSrceen.IsChecked = false;
			// Full-screen mode lifts the size limits and sets Width and Height to NaN, so the
			// maximized window is not held to the saved size.
			if (Global.RW_REG.window_FullSrceen == 1)
			{
				this.MaxWidth = double.PositiveInfinity;
				this.MaxHeight = double.PositiveInfinity;
				this.Width = double.NaN;
				this.Height = double.NaN;
				base.WindowState = WindowState.Maximized;
				this.Check_FullSrceen.IsChecked = true;
				this.VB_main.Width = this.Width;
				this.VB_main.Height = this.Height;
			}
			// Centres the window on the primary screen and clamps it to the top-left if it is
			// larger than the screen.
			this.window.Left = (primaryScreenWidth - this.Width) / 2.0;
			this.window.Top = (primaryScreenHeight - this.Height) / 2.0;
			if (this.window.Left < 0.0)
			{
				this.window.Left = 0.0;
			}
			if (this.window.Top < 0.0)
			{
				this.window.Top = 0.0;
			}
		}

		private void WindowFitSize()
		{
			// Leaves full-screen mode: restores the scaled limits and the saved size, keeps the
			// current position apart from clamping it on-screen, and records the mode as 0.
			double primaryScreenWidth = SystemParameters.PrimaryScreenWidth;
			double primaryScreenHeight = SystemParameters.PrimaryScreenHeight;
			float widthScale = 2560f / (float)primaryScreenWidth;
			float heightScale = 1440f / (float)primaryScreenHeight;
			base.WindowState = WindowState.Normal;
			this.MaxWidth = this.maxW;
			this.MaxHeight = this.maxH;
			this.VB_main.Width = this.MaxWidth;
			this.VB_main.Height = this.MaxHeight;
			this.Width = Global.RW_REG.window_Width;
			this.Height = Global.RW_REG.window_Height;
			this.VB_Style.Width = 500f / widthScale;
			this.VB_Style.Height = 77f / heightScale;
			this.MinWidth = this.VB_Style.Width;
			this.MinHeight = this.VB_Style.Height + 200.0;
			if (this.window.Left < 0.0)
			{
				this.window.Left = 0.0;
			}
			if (this.window.Top < 0.0)
			{
				this.window.Top = 0.0;
			}
			this.Check_FullSrceen.IsChecked = false;
			Global.RW_REG.window_FullSrceen = 0;
			base.Topmost = false;
		}

		private void WindowFullSrceen()
		{
			// The window is hidden during the switch. The limits are cleared while Normal and
			// before maximizing, because WPF holds a maximized window to MaxWidth and MaxHeight.
			this.Visibility = Visibility.Hidden;
			base.WindowState = WindowState.Normal;
            this.MaxWidth = double.PositiveInfinity;
            this.MaxHeight = double.PositiveInfinity;
			base.WindowState = WindowState.Maximized;

			this.Visibility = Visibility.Visible;
			this.VB_main.Width = this.Width;
			this.VB_main.Height = this.Height;
			this.Check_FullSrceen.IsChecked = true;
			Global.RW_REG.window_FullSrceen = 1;
		}

		private void window_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Outside full-screen mode, a maximize from any source goes through WindowFullSrceen.
			// Other resizes after the Loaded event are saved as the normal size.
			if (this.Check_FullSrceen.IsChecked != true)
			{
				if (base.WindowState == WindowState.Maximized)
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
			// Any state other than Maximized, minimized included, records 0.
			if (base.WindowState == WindowState.Maximized)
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
			// When the width is within one unit of maxW, it shrinks by half a unit before DragMove
			// starts the system drag, which blocks until the button is released.
			if (this.Width >= this.maxW - 1.0)
			{
				this.Width -= 0.5;
				this.Height -= 0.5;
			}
			base.DragMove();
		}

		private void title_move_MouseMove(object sender, MouseEventArgs e)
		{
			// Dragging the title bar while maximized leaves full-screen mode first.
			if (e.LeftButton == MouseButtonState.Pressed && base.WindowState == WindowState.Maximized)
			{
				this.WindowFitSize();
			}
		}

		/// <summary>
		/// ThreadStartingPoint replaces this with a window created on the loading thread;
		/// CloseWindowSafe closes whichever instance is held here at that time.
		/// </summary>
		private loading loadingWindow = new loading();

		/// <summary>
		/// Design size that Load_windowStyle scales to the screen.
		/// </summary>
		private double _dbRawWidth = 1920.0;

		private double _dbRawHeight = 1080.0;

		/// <summary>
		/// Scaled maximum size; these values hold only until Load_windowStyle runs.
		/// </summary>
		private double maxW = 1920.0;

		private double maxH = 1080.0;

		/// <summary>
		/// wParam last parsed in WndProc.
		/// </summary>
		private int cc_WParam;

		/// <summary>
		/// dwData of the last WM_COPYDATA message, used as the high byte of the hotkey case index.
		/// </summary>
		private int Garnelia_WMI_Command;
		
		private string CC_Path = "";

		private void window_Closed(object sender, EventArgs e)
		{
			this.page_led_device.Close_UI();
			// Stops the UI thread's dispatcher after the LED page has been closed.
			base.Dispatcher.InvokeShutdown();
		}
	}
}
