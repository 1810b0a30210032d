/*
 * The keyboard's LED settings: keeps them in a 64-byte record in page 2 of the firmware application
 * settings, starting at offset 0 (the light bar's record follows at 108), and hands the record to the
 * firmware's keyboard LED function (WMI 103) after each change. Per-key keys get their colours
 * through the per-key LED library and keep them in the registry (LED\PKB). What the machine has is
 * read from the firmware: WMI 13 byte 0x0F (keyboard type) and byte 0x10 (feature bits), WMI 17
 * (custom id at 2, skin colour at 3, ten palette colours at 6, per-key default colour at 36) and
 * the WMI 122 flags the main window keeps in the registry at start (light bar bit 12, logo bit 18).
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Media;
using Microsoft.Win32;

namespace CC
{
	/// <summary>
	/// Every property and getter reads or changes only the in-memory ledRecord. The firmware is
	/// touched only by Init, the UpdateCurrent methods and each method that ends in
	/// SaveAndSendRecord. For example, SetRGBAllColor followed by SetMode stores and sends the new
	/// colour, but SetRGBAllColor on its own does neither.
	/// </summary>
	public class KBModule
	{
		private const int LED_RECORD_PAGE = 2;
		private const int LED_RECORD_LENGTH = 64;
		private const int WMI_KB_LED = 103;
		private const int WMI_KB_INFO = 13;
		private const int WMI_CUSTOM_INFO = 17;
		private const int WMI_PACKAGE_SIZE = 256;
		/// <summary>
		/// The path is under HKEY_CURRENT_USER. Each value name is a key code as two hex digits,
		/// and each value is a DWORD holding 0xRRGGBB.
		/// </summary>
		private const string PERKEY_COLOR_KEY = "Software\\ControlCenter2.0\\LED\\PKB";

		// Record layout by offset: 0 mode, 1 on/off status, 2 brightness, 3 speed, 4 sleep timer on,
		// 5-7 sleep timer in seconds, 8 per-key static status, 9 override boot effect, 10 three-part
		// status, 11 whole keyboard RGB, 14 left, 17 mid, 20 right, 23 logo, 26 light bar, then for each
		// per-key effect its status and RGB: 29 breath, 33 blink, 37 ripple (status 0-1 ripple,
		// 2-3 reactive), 41 wave, 45 scan (a second RGB at 49), 52 random, 56 snake, 60 Fn.
		private const int MODE = 0;
		private const int STATUS = 1;
		private const int BRIGHTNESS = 2;
		private const int SPEED = 3;
		private const int SLEEP_TIMER_TRIGGER = 4;
		private const int SLEEP_TIMER = 5;
		private const int STATIC_STATUS = 8;
		private const int OVERRIDE_BOOT_EFFECT = 9;
		private const int RGB_3PART_STATUS = 10;
		private const int RGB_ALL = 11;
		private const int RGB_LEFT = 14;
		private const int RGB_MID = 17;
		private const int RGB_RIGHT = 20;
		private const int RGB_LOGO = 23;
		private const int RGB_LIGHTBAR = 26;
		private const int PERKEY_BREATH = 29;
		private const int PERKEY_BLINK = 33;
		private const int PERKEY_RIPPLE = 37;
		private const int PERKEY_WAVE = 41;
		private const int PERKEY_SCAN = 45;
		private const int PERKEY_SCAN_COLOR2 = 49;
		private const int PERKEY_RANDOM = 52;
		private const int PERKEY_SNAKE = 56;
		private const int PERKEY_FN = 60;

		/// <summary>
		/// This is the one copy of the record. It is all zeros until Init or FirstRun fills it, so
		/// getters called before then return 0 and black.
		/// </summary>
		private readonly byte[] ledRecord = new byte[LED_RECORD_LENGTH];

		public event EventHandler UpdateBrightness;
		public event EventHandler UpdateUILanguage;
		public event EventHandler CloseUI;

		/// <summary>
		/// The buffer is passed by reference to one element, and length bytes are read into the
		/// array from that element on. For example, UpdateCurrentBrightness passes ledRecord[2]
		/// with length 1.
		/// </summary>
		[DllImport("InsydeDCHU.dll", EntryPoint = "ReadAppSettings")]
		public static extern int ReadAppSettings(int page, int offset, int length, ref byte buffer);

		[DllImport("InsydeDCHU.dll", EntryPoint = "WriteAppSettings")]
		public static extern int WriteAppSettings(int page, int offset, int length, ref byte buffer);

		/// <summary>
		/// The native side fills the array starting at the element passed. GetWMIPackage always
		/// gives it a 256-byte array.
		/// </summary>
		[DllImport("InsydeDCHU.dll", EntryPoint = "GetDCHU_Data_Buffer")]
		public static extern int GetDCHU_Data_Buffer(int command, ref byte buffer);

		[DllImport("InsydeDCHU.dll", EntryPoint = "SetDCHU_Data")]
		public static extern int SetDCHU_Data(int command, byte[] buffer, int length);

		/// <summary>
		/// SetPerkeyStaticColor calls it with cmd 1, then the key code and the R, G and B values.
		/// </summary>
		[DllImport("perkey_api.dll", EntryPoint = "SetLEDStatus", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SetLEDStatus(byte cmd, byte data0, byte data1, byte data2, byte data3);

		/// <summary>
		/// The setter keeps only the low byte, so 300 is stored as 44. Nothing is saved until
		/// SetMode or another saving call.
		/// </summary>
		public int Mode
		{
			get
			{
				return ledRecord[MODE];
			}
			set
			{
				ledRecord[MODE] = (byte)value;
			}
		}

		public int Status
		{
			get
			{
				return ledRecord[STATUS];
			}
			set
			{
				ledRecord[STATUS] = (byte)value;
			}
		}

		public int Speed
		{
			get
			{
				return ledRecord[SPEED];
			}
			set
			{
				ledRecord[SPEED] = (byte)value;
			}
		}

		public int SleepTimerTrigger
		{
			get
			{
				return ledRecord[SLEEP_TIMER_TRIGGER];
			}
			set
			{
				ledRecord[SLEEP_TIMER_TRIGGER] = (byte)value;
			}
		}

		public int SleepTimer
		{
			get
			{
				// Seconds are stored as a 24-bit little-endian value. For example, 70000
				// (0x011170) is stored as 0x70, 0x11, 0x01. Any bits above 0xFFFFFF are dropped.
				return ledRecord[SLEEP_TIMER] | ledRecord[SLEEP_TIMER + 1] << 8 | ledRecord[SLEEP_TIMER + 2] << 16;
			}
			set
			{
				ledRecord[SLEEP_TIMER] = (byte)value;
				ledRecord[SLEEP_TIMER + 1] = (byte)(value >> 8);
				ledRecord[SLEEP_TIMER + 2] = (byte)(value >> 16);
			}
		}

		public int StaticStatus
		{
			get
			{
				return ledRecord[STATIC_STATUS];
			}
			set
			{
				ledRecord[STATIC_STATUS] = (byte)value;
			}
		}

		/// <summary>
		/// This property has no setter; SetOverrideBootEffect changes the value and saves the
		/// record.
		/// </summary>
		public int OverrideBootEffect
		{
			get
			{
				return ledRecord[OVERRIDE_BOOT_EFFECT];
			}
		}

		// A firmware WMI function's 256-byte data, read through DCHU.
		internal static byte[] GetWMIPackage(int command)
		{
			byte[] package = new byte[WMI_PACKAGE_SIZE];
			// Every call asks the firmware again, and nothing is cached. So each Support method
			// and IsFeatureBitSet makes its own read.
			GetDCHU_Data_Buffer(command, ref package[0]);
			return package;
		}

		private static Color ReadColor(byte[] data, int offset)
		{
			return Color.FromRgb(data[offset], data[offset + 1], data[offset + 2]);
		}

		private void WriteRecordColor(int offset, Color color)
		{
			ledRecord[offset] = color.R;
			ledRecord[offset + 1] = color.G;
			ledRecord[offset + 2] = color.B;
		}

		private void SaveAndSendRecord()
		{
			// The whole 64-byte record is stored first and then sent as WMI 103, so both get the
			// same bytes.
			WriteAppSettings(LED_RECORD_PAGE, 0, LED_RECORD_LENGTH, ref ledRecord[0]);
			SetDCHU_Data(WMI_KB_LED, ledRecord, LED_RECORD_LENGTH);
		}

		public int GetKBType()
		{
			// Only the low four bits are kept. For example, 0x23 gives 3, which matches
			// Type.KB_Perkey.
			return GetWMIPackage(WMI_KB_INFO)[0x0F] & 0xF;
		}

		public int CustomID()
		{
			return GetWMIPackage(WMI_CUSTOM_INFO)[2];
		}

		public Color CustomMainSkin()
		{
			return ReadColor(GetWMIPackage(WMI_CUSTOM_INFO), 3);
		}

		public void GetPalette(ref Color[] palette)
		{
			byte[] customInfo = GetWMIPackage(WMI_CUSTOM_INFO);
			// A palette shorter than ten gets only its own length of colours. The ten colours take
			// bytes 6 to 35, which end just before the per-key default colour at 36.
			for (int i = 0; i < palette.Length && i < 10; i++)
			{
				palette[i] = ReadColor(customInfo, 6 + i * 3);
			}
		}

		private bool IsFeatureBitSet(int bit)
		{
			// For example, a feature byte of 0x14 has bits 2 and 4 set, so
			// SupportPerkeyCustomStatic and SupportLightbar_x170 return true and the rest return
			// false.
			return (GetWMIPackage(WMI_KB_INFO)[0x10] >> bit & 1) == 1;
		}

		public bool SupportPerkeyNewEffect()
		{
			return IsFeatureBitSet(0);
		}

		public bool SupportWhiteKB6Level()
		{
			return IsFeatureBitSet(1);
		}

		public bool SupportPerkeyCustomStatic()
		{
			return IsFeatureBitSet(2);
		}

		public bool SupportOverrideBootEffect()
		{
			return IsFeatureBitSet(3);
		}

		public bool SupportLightbar_x170()
		{
			return IsFeatureBitSet(4);
		}

		public bool IsCustom3ColKB()
		{
			return IsFeatureBitSet(5);
		}

		public bool SupportLightbar()
		{
			// Bit 12 is tested, so a value of 0x1000 gives true and 0x800 gives false.
			return (Global.RW_REG.WMI_122() >> 12 & 1) == 1;
		}

		public bool SupportLogo()
		{
			return (Global.RW_REG.WMI_122() >> 18 & 1) == 1;
		}

		// The version the control center app wrote at page 0, offsets 4-7.
		public string GetCurrentAppVersion()
		{
			byte[] version = new byte[4];
			ReadAppSettings(0, 4, 4, ref version[0]);
			return string.Join(".", version);
		}

		// A first run stores the defaults: on, brightness 2, speed 2, sleep timer off at 30 s, white
		// colours with every effect on random colours.
		public void FirstRun()
		{
			// Clearing first leaves mode, override boot effect, three-part status, static status
			// and the sleep-timer trigger at 0. Only the fields set below differ from zero.
			Array.Clear(ledRecord, 0, LED_RECORD_LENGTH);
			Status = 1;
			ledRecord[BRIGHTNESS] = 2;
			Speed = 2;
			SleepTimer = 30;
			// This loop writes white at offsets 11, 14, 17, 20, 23 and 26: the whole keyboard,
			// left, mid, right, logo and light bar. It stops before the first per-key effect at
			// 29.
			for (int offset = RGB_ALL; offset < PERKEY_BREATH; offset += 3)
			{
				WriteRecordColor(offset, Colors.White);
			}
			foreach (int effect in new[] { PERKEY_BREATH, PERKEY_BLINK, PERKEY_RIPPLE, PERKEY_WAVE, PERKEY_SCAN, PERKEY_RANDOM, PERKEY_SNAKE, PERKEY_FN })
			{
				// Only the colour after each status byte is written. The status bytes stay 0,
				// which means random colours.
				WriteRecordColor(effect + 1, Colors.White);
			}
			WriteRecordColor(PERKEY_SCAN_COLOR2, Colors.White);
			SaveAndSendRecord();
		}

		// Loads the stored settings and sends them to the keyboard.
		public void Init()
		{
			// The stored record replaces whatever was in memory and is then sent unchanged to the
			// keyboard.
			ReadAppSettings(LED_RECORD_PAGE, 0, LED_RECORD_LENGTH, ref ledRecord[0]);
			SetDCHU_Data(WMI_KB_LED, ledRecord, LED_RECORD_LENGTH);
		}

		public void Closing()
		{
			// Stores and sends the record as it is in memory, which includes any colour changes
			// not yet saved.
			SaveAndSendRecord();
		}

		public void WriteLog(string log, string source)
		{
			CPUOC_Background.DebugLog.WriteDbgLog2Outlog(source + ", " + log);
		}

		public int GetBrightness()
		{
			return ledRecord[BRIGHTNESS];
		}

		public void SetBrightnessLevel(int level)
		{
			ledRecord[BRIGHTNESS] = (byte)level;
			SaveAndSendRecord();
		}

		// The brightness and status the keyboard has now (a hotkey may have changed them).
		public int UpdateCurrentBrightness()
		{
			// Only the brightness byte is read back into its place, so other unsaved changes in
			// the record are kept.
			ReadAppSettings(LED_RECORD_PAGE, BRIGHTNESS, 1, ref ledRecord[BRIGHTNESS]);
			return ledRecord[BRIGHTNESS];
		}

		public void UpdateCurrentStatus()
		{
			// Refreshes only the status byte; the Status property returns the new value
			// afterwards.
			ReadAppSettings(LED_RECORD_PAGE, STATUS, 1, ref ledRecord[STATUS]);
		}

		/// <summary>
		/// Callers set Status first; this call stores and sends the whole record, and SetMode works
		/// the same way for Mode.
		/// </summary>
		public void SetStatus()
		{
			SaveAndSendRecord();
		}

		public void SetMode()
		{
			SaveAndSendRecord();
		}

		public void SetRGB3ParStatusOn()
		{
			ledRecord[RGB_3PART_STATUS] = 1;
			SaveAndSendRecord();
		}

		public void SetOverrideBootEffect(int value)
		{
			ledRecord[OVERRIDE_BOOT_EFFECT] = (byte)value;
			SaveAndSendRecord();
		}

		public void SetSleepTimerTrigger(int seconds)
		{
			SleepTimerTrigger = 1;
			SleepTimer = seconds;
			SaveAndSendRecord();
		}

		public void SetSleepTimerTriggerOff()
		{
			SleepTimerTrigger = 0;
			SaveAndSendRecord();
		}

		public Color GetRGBAllColor()
		{
			return ReadColor(ledRecord, RGB_ALL);
		}

		public Color GetRGBLeftColor()
		{
			return ReadColor(ledRecord, RGB_LEFT);
		}

		public Color GetRGBMidColor()
		{
			return ReadColor(ledRecord, RGB_MID);
		}

		public Color GetRGBRightColor()
		{
			return ReadColor(ledRecord, RGB_RIGHT);
		}

		public Color GetRGBLogoColor()
		{
			return ReadColor(ledRecord, RGB_LOGO);
		}

		public Color GetRGBLightBarColor()
		{
			return ReadColor(ledRecord, RGB_LIGHTBAR);
		}

		public void SetRGBAllColor(Color c)
		{
			// These colour setters change memory only. A later saving call such as SetMode or
			// SetStatus stores and sends them.
			WriteRecordColor(RGB_ALL, c);
		}

		public void SetRGBLeftColor(Color c)
		{
			WriteRecordColor(RGB_LEFT, c);
		}

		public void SetRGBMidColor(Color c)
		{
			WriteRecordColor(RGB_MID, c);
		}

		public void SetRGBRightColor(Color c)
		{
			WriteRecordColor(RGB_RIGHT, c);
		}

		public void SetRGBLogoColor(Color c)
		{
			WriteRecordColor(RGB_LOGO, c);
		}

		public void SetRGBLightBarColor(Color c)
		{
			WriteRecordColor(RGB_LIGHTBAR, c);
		}

		public int GetPerkeyBreathStatus()
		{
			return ledRecord[PERKEY_BREATH];
		}

		public int GetPerkeyBlinkStatus()
		{
			return ledRecord[PERKEY_BLINK];
		}

		public int GetPerkeyRippleStatus()
		{
			return ledRecord[PERKEY_RIPPLE];
		}

		public int GetPerkeyWaveStatus()
		{
			return ledRecord[PERKEY_WAVE];
		}

		public int GetPerkeyScanStatus()
		{
			return ledRecord[PERKEY_SCAN];
		}

		public int GetPerkeyRandomStatus()
		{
			return ledRecord[PERKEY_RANDOM];
		}

		public int GetPerkeySnakeStatus()
		{
			return ledRecord[PERKEY_SNAKE];
		}

		public Color GetPerkeyBreathColor()
		{
			return ReadColor(ledRecord, PERKEY_BREATH + 1);
		}

		public Color GetPerkeyBlinkColor()
		{
			return ReadColor(ledRecord, PERKEY_BLINK + 1);
		}

		public Color GetPerkeyRippleColor()
		{
			return ReadColor(ledRecord, PERKEY_RIPPLE + 1);
		}

		public Color GetPerkeyWaveColor()
		{
			return ReadColor(ledRecord, PERKEY_WAVE + 1);
		}

		public Color GetPerkeyScanColor1()
		{
			return ReadColor(ledRecord, PERKEY_SCAN + 1);
		}

		public Color GetPerkeyScanColor2()
		{
			return ReadColor(ledRecord, PERKEY_SCAN_COLOR2);
		}

		public Color GetPerkeyRandomColor()
		{
			return ReadColor(ledRecord, PERKEY_RANDOM + 1);
		}

		public Color GetPerkeySnakeColor()
		{
			return ReadColor(ledRecord, PERKEY_SNAKE + 1);
		}

		public Color GetPerkeyFnColor()
		{
			return ReadColor(ledRecord, PERKEY_FN + 1);
		}

		// An effect's status: 0 random colours, else its own colour (wave and snake also carry the
		// direction: wave 0-7, snake 0-3, plus 8 or 4 with the colour).
		private void SetPerkeyEffectStatus(int effect, int status)
		{
			// The status keeps only its low byte, and the whole record is saved and sent with it.
			ledRecord[effect] = (byte)status;
			SaveAndSendRecord();
		}

		private void SetPerkeyEffectStatus(int effect, int status, Color c)
		{
			// The colour is written before the status, so both go to the firmware in the same
			// save.
			WriteRecordColor(effect + 1, c);
			SetPerkeyEffectStatus(effect, status);
		}

		public void SetPerkeyBreathRandomMode()
		{
			SetPerkeyEffectStatus(PERKEY_BREATH, 0);
		}

		public void SetPerkeyBreathColorMode()
		{
			SetPerkeyEffectStatus(PERKEY_BREATH, 1);
		}

		public void SetPerkeyBreathColorMode(Color c)
		{
			SetPerkeyEffectStatus(PERKEY_BREATH, 1, c);
		}

		public void SetPerkeyBlinkRandomMode()
		{
			SetPerkeyEffectStatus(PERKEY_BLINK, 0);
		}

		public void SetPerkeyBlinkColorMode()
		{
			SetPerkeyEffectStatus(PERKEY_BLINK, 1);
		}

		public void SetPerkeyBlinkColorMode(Color c)
		{
			SetPerkeyEffectStatus(PERKEY_BLINK, 1, c);
		}

		public void SetPerkeyRippleRandomMode()
		{
			SetPerkeyEffectStatus(PERKEY_RIPPLE, 0);
		}

		public void SetPerkeyRippleColorMode(Color c)
		{
			SetPerkeyEffectStatus(PERKEY_RIPPLE, 1, c);
		}

		public void SetPerkeyFIAORandomMode()
		{
			// FIAO uses the ripple status byte. Values 2 and 3 stand for random and own colour,
			// next to ripple's 0 and 1.
			SetPerkeyEffectStatus(PERKEY_RIPPLE, 2);
		}

		public void SetPerkeyFIAOColorMode(Color c)
		{
			SetPerkeyEffectStatus(PERKEY_RIPPLE, 3, c);
		}

		public void SetPerkeyWaveMode()
		{
			SaveAndSendRecord();
		}

		public void SetPerkeyWaveDefaultMode(int dir)
		{
			// This method and SetPerkeyWaveColorMode(int) do the same thing: both store dir as the
			// status and leave the colour as it was. The caller encodes the colour choice in dir.
			SetPerkeyEffectStatus(PERKEY_WAVE, dir);
		}

		public void SetPerkeyWaveColorMode(int dir)
		{
			SetPerkeyEffectStatus(PERKEY_WAVE, dir);
		}

		public void SetPerkeyWaveColorMode(int dir, Color c)
		{
			SetPerkeyEffectStatus(PERKEY_WAVE, dir, c);
		}

		public void SetPerkeySnakeMode()
		{
			SaveAndSendRecord();
		}

		public void SetPerkeySnakeRandomMode(int dir)
		{
			SetPerkeyEffectStatus(PERKEY_SNAKE, dir);
		}

		public void SetPerkeySnakeColorMode(int dir)
		{
			SetPerkeyEffectStatus(PERKEY_SNAKE, dir);
		}

		public void SetPerkeySnakeColorMode(int dir, Color c)
		{
			SetPerkeyEffectStatus(PERKEY_SNAKE, dir, c);
		}

		public void SetPerkeyScanMode()
		{
			SaveAndSendRecord();
		}

		public void SetPerkeyScanRandomMode()
		{
			SetPerkeyEffectStatus(PERKEY_SCAN, 0);
		}

		public void SetPerkeyScanColorMode()
		{
			SetPerkeyEffectStatus(PERKEY_SCAN, 1);
		}

		public void SetPerkeyScanColorMode(Color c1, Color c2)
		{
			// The second colour takes bytes 49 to 51, after the first at 46 to 48. Both are sent
			// in the one save that the status write makes.
			WriteRecordColor(PERKEY_SCAN_COLOR2, c2);
			SetPerkeyEffectStatus(PERKEY_SCAN, 1, c1);
		}

		public void SetPerkeyRandomMode()
		{
			SaveAndSendRecord();
		}

		public void SetPerkeyRandomRandomMode()
		{
			SetPerkeyEffectStatus(PERKEY_RANDOM, 0);
		}

		public void SetPerkeyRandomColorMode()
		{
			SetPerkeyEffectStatus(PERKEY_RANDOM, 1);
		}

		public void SetPerkeyRandomColorMode(Color c)
		{
			SetPerkeyEffectStatus(PERKEY_RANDOM, 1, c);
		}

		public void SetPerkeyFnColorMode(Color c)
		{
			SetPerkeyEffectStatus(PERKEY_FN, 1, c);
		}

		// Per-key static colours: a key's code is its row (top three bits) and column (low five bits).
		public Color PerkeyCustomDefaultStaticColor()
		{
			// The firmware's colour at 36 is used only when feature bit 2 is set; otherwise the
			// default is white.
			if (SupportPerkeyCustomStatic())
			{
				return ReadColor(GetWMIPackage(WMI_CUSTOM_INFO), 36);
			}
			return Colors.White;
		}

		public Color GetPerkeyStaticColor(int row, int column)
		{
			using (RegistryKey perkeyColors = Registry.CurrentUser.OpenSubKey(PERKEY_COLOR_KEY))
			{
				// For example, row 2 and column 5 give (2 << 5) | 5 = 0x45, which is the value
				// name "45". A missing key or a missing value gives the default colour.
				object stored = perkeyColors?.GetValue(((row << 5) | column).ToString("x2"));
				if (stored == null)
				{
					return PerkeyCustomDefaultStaticColor();
				}
				int rgb = (int)stored;
				// The DWORD is unpacked as 0xRRGGBB, the same layout SetPerkeyStaticColorOnlyReg
				// packs.
				return Color.FromRgb((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb);
			}
		}

		public void SetPerkeyStaticColor(byte key, Color c)
		{
			// This sends the colour to the per-key library only; nothing goes to the registry or
			// the LED record.
			SetLEDStatus(1, key, c.R, c.G, c.B);
		}

		public void SetPerkeyStaticColorOnlyReg(byte key, Color c)
		{
			using (RegistryKey perkeyColors = Registry.CurrentUser.CreateSubKey(PERKEY_COLOR_KEY))
			{
				// For example, R 255, G 128, B 0 is stored as 0xFF8000 under the key's two hex
				// digits, the same name GetPerkeyStaticColor looks up.
				perkeyColors.SetValue(key.ToString("x2"), c.R << 16 | c.G << 8 | c.B, RegistryValueKind.DWord);
			}
		}

		public void SetPerkeyStaticColorWithReg(byte key, Color c)
		{
			SetPerkeyStaticColor(key, c);
			SetPerkeyStaticColorOnlyReg(key, c);
		}

		public void PerkeyClearColor()
		{
			// All 256 key codes are turned black on the keyboard only. The registry is not
			// changed, so GetPerkeyStaticColor still returns the stored colours.
			for (int key = 0; key < 256; key++)
			{
				SetPerkeyStaticColor((byte)key, Colors.Black);
			}
		}

		// Forgets the stored key colours, so every key is the default colour again.
		public void PerkeyStaticDefault()
		{
			// Passing false means no exception is thrown when the key does not exist.
			Registry.CurrentUser.DeleteSubKeyTree(PERKEY_COLOR_KEY, false);
			// The default is read once before the loop, so the firmware is asked once instead of
			// 256 times.
			Color defaultColor = PerkeyCustomDefaultStaticColor();
			for (int key = 0; key < 256; key++)
			{
				SetPerkeyStaticColor((byte)key, defaultColor);
			}
		}
	}
}
