/*
 * Holds registry-backed settings and capability flags shared across the app, plus the startup hook
 * that records the requested page. RWReg reads and writes values under the current user's
 * application key and falls back to fixed defaults when a value is absent. Global.RW_REG holds the
 * instance that the window code uses. Support_BIT decodes the WMI_122 bitmask that MainWindow
 * writes to the registry at load, so Init_WMI only sees current data after that write.
 * Check_language turns a firmware language code into a culture tag and sets
 * Global.Flexikey_LED_Language as a side effect.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Markup;

namespace CC
{
	public partial class Page_LED_Device : UserControl, IComponentConnector, IStyleConnector
	{
		/// <summary>
		/// Name plus the four edges of a key's on-screen rectangle.
		/// </summary>
		private struct KeyBoardLocation
		{
			public string Name { get; set; }

			public double LeftPoint { get; set; }

			public double TopPoint { get; set; }

			public double RightPoint { get; set; }

			public double BottomPoint { get; set; }
		}
	}
	public class RWReg
	{
		/// <summary>
		/// Stored as a string; a missing value reads as 1, so a first launch opens in full-screen
		/// mode, because Load_windowStyle maximizes when this is 1.
		/// </summary>
		public int window_FullSrceen
		{
			get
			{
				string text = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\ControlCenter2.0\\UI\\", "window_FullSrceen", "null").ToString();
				int result;
				if (text == "null")
				{
					result = 1;
				}
				else
				{
					result = Convert.ToInt16(text);
				}
				return result;
			}
			set
			{
				Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\Software\\ControlCenter2.0\\UI\\", "window_FullSrceen", value.ToString());
			}
		}

		/// <summary>
		/// Stored as a decimal string; a missing value yields the fixed default below.
		/// </summary>
		public int window_Color
		{
			get
			{
				string text = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\ControlCenter2.0\\UI\\", "window_Color", "null").ToString();
				int result;
				if (text == "null")
				{
					result = 10617087;
				}
				else
				{
					result = Convert.ToInt32(text);
				}
				return result;
			}
			set
			{
				Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\Software\\ControlCenter2.0\\UI\\", "window_Color", value.ToString());
			}
		}

		/// <summary>
		/// A missing value reads as 0, which Load_windowStyle treats as no saved size and replaces
		/// with the computed maximum. Written as a DWORD, unlike the string-valued properties
		/// above.
		/// </summary>
		public int window_Width
		{
			get
			{
				return Convert.ToInt16(Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\ControlCenter2.0\\UI\\", "window_Width", 0).ToString());
			}
			set
			{
				Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\Software\\ControlCenter2.0\\UI\\", "window_Width", value, Microsoft.Win32.RegistryValueKind.DWord);
			}
		}

		/// <summary>
		/// Paired with window_Width and written alongside it; Load_windowStyle reads it only when a
		/// saved width exists.
		/// </summary>
		public int window_Height
		{
			get
			{
				return Convert.ToInt16(Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\ControlCenter2.0\\UI\\", "window_Height", 0).ToString());
			}
			set
			{
				Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\Software\\ControlCenter2.0\\UI\\", "window_Height", value, Microsoft.Win32.RegistryValueKind.DWord);
			}
		}

		/// <summary>
		/// Returns a normalized culture tag and, on every call, also overwrites
		/// Global.Flexikey_LED_Language with the LED layout group for that tag.
		/// </summary>
		public string Check_language()
		{
			string text = "";
			// Code 0 defers to the operating system culture, lowercased so the substring tests
			// below match; codes 1 to 18 give fixed tags, and any other value falls back to en-us.
			switch (CC.other_Class.InsydeAcpiProt.ReadAcpiUILanguage())
			{
				case 0:
					text = global::System.Globalization.CultureInfo.CurrentCulture.Name.ToLower();
					break;
				case 1:
					text = "en-us";
					break;
				case 2:
					text = "en-us";
					break;
				case 3:
					text = "es";
					break;
				case 4:
					text = "de";
					break;
				case 5:
					text = "it";
					break;
				case 6:
					text = "ja";
					break;
				case 7:
					text = "ko";
					break;
				case 8:
					text = "zh-cn";
					break;
				case 9:
					text = "zh-tw";
					break;
				case 10:
					text = "fr-fr";
					break;
				case 11:
					text = "fr-ca";
					break;
				case 12:
					text = "pt-br";
					break;
				case 13:
					text = "pt-pt";
					break;
				case 14:
					text = "tr-tr";
					break;
				case 15:
					text = "th-th";
					break;
				case 16:
					text = "vi-vn";
					break;
				case 17:
					text = "ru";
					break;
				case 18:
					text = "ja-ep";
					break;
				default:
					text = "en-us";
					break;
			}
			// Second pass normalizes by substring tests in this order, so a culture name such as
			// de-de becomes de and the first match wins. Layout 0 covers en-us, ko, Chinese, th,
			// vi and the fallback; 1 covers other English variants and most European tags; 2
			// covers the Japanese tags; 3 covers pt-br.
			if (text.Contains("en"))
			{
				// Any English variant other than en-us, e.g. en-gb, still returns en-us but
				// selects LED layout 1.
				if (text == "en-us")
				{
					Global.Flexikey_LED_Language = 0;
				}
				else
				{
					Global.Flexikey_LED_Language = 1;
				}
				text = "en-us";
			}
			else if (text.Contains("es"))
			{
				text = "es";
				Global.Flexikey_LED_Language = 1;
			}
			else if (text.Contains("de"))
			{
				text = "de";
				Global.Flexikey_LED_Language = 1;
			}
			else if (text.Contains("it"))
			{
				text = "it";
				Global.Flexikey_LED_Language = 1;
			}
			else if (text.Contains("ja-ep"))
			{
				// ja-ep is tested before ja because the plain ja test would also match it.
				text = "ja-ep";
				Global.Flexikey_LED_Language = 2;
			}
			else if (text.Contains("ja"))
			{
				text = "ja";
				Global.Flexikey_LED_Language = 2;
			}
			else if (text.Contains("ko"))
			{
				text = "ko";
				Global.Flexikey_LED_Language = 0;
			}
			else if (text.Contains("zh-cn"))
			{
				text = "zh-cn";
				Global.Flexikey_LED_Language = 0;
			}
			else if (text.Contains("zh-tw"))
			{
				text = "zh-tw";
				Global.Flexikey_LED_Language = 0;
			}
			else if (text.Contains("fr-fr") || text.Contains("zh-fr"))
			{
				text = "fr-fr";
				Global.Flexikey_LED_Language = 1;
			}
			else if (text.Contains("fr-ca") || text.Contains("zh-ca"))
			{
				text = "fr-ca";
				Global.Flexikey_LED_Language = 1;
			}
			else if (text.Contains("pt-br") || text.Contains("zh-br"))
			{
				text = "pt-br";
				Global.Flexikey_LED_Language = 3;
			}
			else if (text.Contains("pt-pt") || text.Contains("zh-pt"))
			{
				text = "pt-pt";
				Global.Flexikey_LED_Language = 1;
			}
			else if (text.Contains("tr-tr") || text.Contains("zh-tr"))
			{
				text = "tr-tr";
				Global.Flexikey_LED_Language = 1;
			}
			else if (text.Contains("th-th") || text.Contains("zh-th"))
			{
				text = "th-th";
				Global.Flexikey_LED_Language = 0;
			}
			else if (text.Contains("vi-vn") || text.Contains("zh-vn"))
			{
				text = "vi-vn";
				Global.Flexikey_LED_Language = 0;
			}
			else if (text.Contains("ru"))
			{
				text = "ru";
				Global.Flexikey_LED_Language = 1;
			}
			else
			{
				text = "en-us";
				Global.Flexikey_LED_Language = 0;
			}
			return text;
		}

		public int KB_language()
		{
			// Reads as 0 when the value is absent.
			return Convert.ToInt32(Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\ControlCenter2.0\\UI\\", "KB_language", "0"));
		}

		private void WriteLanguage(string strLang)
		{
			Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\Software\\ControlCenter2.0\\UI\\", "language", strLang);
		}

		public int WMI_122()
		{
			// Reads the capability mask cached by MainWindow.Window_Loaded; 0 when it has not been
			// written yet.
			return Convert.ToInt32(Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\ControlCenter2.0\\WMI\\", "WMI_122", "0").ToString());
		}

		public int IsFirstRun
		{
			get
			{
				// A missing value reads as 1, so a first run is reported until something stores 0.
				return Convert.ToInt16(Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\ControlCenter2.0\\LED", "FirstRun", "1"));
			}
			set
			{
				Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\Software\\ControlCenter2.0\\LED", "FirstRun", value, Microsoft.Win32.RegistryValueKind.DWord);
			}
		}
	}

	/// <summary>
	/// Capability flags decoded from the WMI_122 mask by Init_WMI; each one is false until set.
	/// </summary>
	public class Support_BIT
	{
		public bool OC_CPU;

		public bool OC_MEM;

		public bool OC_GPU;

		public bool _3DHP;

		public bool ESS;

		public bool Switch_MSHybrid_DGPU;

		public bool LightBar;

		public bool LOGO;

		/// <summary>
		/// Only _3DHP is ever cleared; the other flags are only set, so a later call with fewer
		/// bits keeps earlier true values.
		/// </summary>
		public void Init_WMI()
		{
			int wmi122 = Global.RW_REG.WMI_122();
			// Bit 2 sets or clears _3DHP, but bit 19 below can still turn it on; e.g. mask 0x80000
			// (bit 19 alone) yields _3DHP true.
			if ((wmi122 & 4) == 4)
			{
				this._3DHP = true;
			}
			else
			{
				this._3DHP = false;
			}
			if ((wmi122 >> 12 & 1) == 1)
			{
				this.LightBar = true;
			}
			if ((wmi122 >> 18 & 1) == 1)
			{
				this.LOGO = true;
			}
			if ((wmi122 >> 19 & 1) == 1)
			{
				this._3DHP = true;
			}
			if ((wmi122 >> 20 & 1) == 1)
			{
				this.Switch_MSHybrid_DGPU = true;
			}
			// 4194304 is 1 << 22, so this tests bit 22.
			if ((wmi122 & 4194304) == 4194304)
			{
				this.ESS = true;
			}
			if ((wmi122 >> 23 & 1) == 1)
			{
				this.OC_CPU = true;
			}
			if ((wmi122 >> 24 & 1) == 1)
			{
				this.OC_MEM = true;
			}
			if ((wmi122 >> 26 & 1) == 1)
			{
				this.OC_GPU = true;
			}
		}
	}

	/// <summary>
	/// MainApp
	/// </summary>
	public partial class App : System.Windows.Application {
		/// <summary>
		/// Stores the first command-line argument as a string under StartUpPage, or the integer 0
		/// when there are none, so readers must handle both types.
		/// </summary>
		protected override void OnStartup(System.Windows.StartupEventArgs e)
		{
			if (e.Args != null && e.Args.Length > 0)
			{
				this.Properties["StartUpPage"] = e.Args[0];
			}
			else
			{
				this.Properties["StartUpPage"] = 0;
			}

			base.OnStartup(e);
		}
	}
}
