using System;
using System.IO;
using System.Windows.Media;
using CC;
using CC.Device;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CC.Tests
{
	// The app's own classes as its window and LED page join them, on the InsydeDCHU and per-key stand-ins.
	public class CCTests
	{
		/// <summary>
		/// One temp folder for the class, created once; each test gets its own file names inside
		/// it.
		/// </summary>
		static readonly string dir = Path.Combine(Path.GetTempPath(), "cc-" + Guid.NewGuid().ToString("N"));

		public CCTests()
		{
			Directory.CreateDirectory(dir);
			string run = Guid.NewGuid().ToString("N");
			// A new GUID per test, so the test starts on empty stores.
			Environment.SetEnvironmentVariable("INSYDEDCHU_STORE", Path.Combine(dir, run + ".bin"));
			Environment.SetEnvironmentVariable("PERKEY_STORE", Path.Combine(dir, run + ".perkey"));
			// false: no exception when the key does not exist yet.
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\ControlCenter2.0", false);
			// Made after the key is cleared, so language.Update_lang and the other readers see no
			// leftover settings.
			Global.RW_REG = new RWReg();
		}

		/// <summary>
		/// Builds a zeroed 256-byte packet with only the listed bytes set and stores it as the
		/// command's firmware data.
		/// </summary>
		static void Firmware(int command, params (int at, byte value)[] bytes)
		{
			byte[] data = new byte[256];
			foreach (var b in bytes) data[b.at] = b.value;
			KBModule.SetDCHU_Data(command, data, data.Length);
		}

		static byte[] AppSettings(int page, int offset, int length)
		{
			byte[] data = new byte[length];
			// The native call fills length bytes from data[0] on, so length must be at least 1.
			KBModule.ReadAppSettings(page, offset, length, ref data[0]);
			return data;
		}

		[Fact]
		public void TheWindowFindsTheKeyboardItsSkinAndLanguage()
		{
			// The assertion on GetKBType below expects this byte to make the keyboard report
			// KB_Perkey.
			Firmware(13, (0x0F, 0x23));
			// Bytes 3 to 5 of command 17 come back as the custom skin's R, G and B.
			Firmware(17, (3, 10), (4, 20), (5, 30));
			byte es = 3;
			// Language byte 3 is read through Check_language and selects the [es] section.
			CC.other_Class.InsydeAcpiProt.WriteAppSettings(1, 0, 1, ref es);
			File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language.ini"), "[es]\r\n_Brightness=Brillo\r\n");

			Global.MultiLang = new language();
			KBModule kbmodule = new KBModule();

			Assert.Equal((int)CC.Device.Type.KB_Perkey, kbmodule.GetKBType());
			Assert.Equal(Color.FromRgb(10, 20, 30), kbmodule.CustomMainSkin());
			Assert.Equal("Brillo", Global.MultiLang.Translation("_Brightness"));
			// A key missing from the section falls back to the key without its leading '_'.
			Assert.Equal("KeyboardAll", Global.MultiLang.Translation("_KeyboardAll"));
		}

		// The page on first run: FirstRun, Init, then a whole-keyboard colour and a brightness as its handlers set them.
		[Fact]
		public void TheLedPageStoresAndSendsAColourAndBrightnessThatANewStartReadsBack()
		{
			KBModule kb = new KBModule();
			Assert.Equal("0.0.0.0", kb.GetCurrentAppVersion());
			kb.FirstRun();
			kb.Init();
			Assert.Equal(1, kb.Status);
			Assert.Equal(Colors.White, kb.GetRGBAllColor());

			kb.Mode = 8;
			kb.SetRGBAllColor(Color.FromRgb(1, 2, 3));
			kb.SetRGB3ParStatusOn();
			kb.SetMode();
			kb.SetBrightnessLevel(4);

			byte[] sent = new byte[256];
			KBModule.GetDCHU_Data_Buffer(103, ref sent[0]);
			// What was sent with command 103 must equal the 64-byte record stored at page 2,
			// offset 0.
			Assert.Equal(AppSettings(2, 0, 64), new ArraySegment<byte>(sent, 0, 64));
			KBModule again = new KBModule();
			again.Init();
			Assert.Equal(8, again.Mode);
			Assert.Equal(4, again.GetBrightness());
			Assert.Equal(Color.FromRgb(1, 2, 3), again.GetRGBAllColor());
		}

		// A key never set has the default colour; a set one is kept in the registry and sent to the key; a restore forgets it.
		[Fact]
		public void PerkeyStaticColoursAreKeptSentAndRestored()
		{
			KBModule kb = new KBModule();
			Assert.Equal(Colors.White, kb.GetPerkeyStaticColor(3, 15));

			// Key code 0x6f is the key that GetPerkeyStaticColor reads at row 3, column 15.
			kb.SetPerkeyStaticColorWithReg(0x6f, Color.FromRgb(5, 6, 7));
			Assert.Equal(Color.FromRgb(5, 6, 7), kb.GetPerkeyStaticColor(3, 15));
			byte[] key = new byte[4];
			Assert.Equal(1, GetLedData(1, 0x6f, key, 4));
			// The key receives its code followed by R, G and B.
			Assert.Equal(new byte[] { 0x6f, 5, 6, 7 }, key);

			Firmware(13, (0x10, 4));
			// Bytes 36 to 38 of command 17 supply the colour that PerkeyStaticDefault restores.
			Firmware(17, (36, 0x80), (37, 0x40), (38, 0x20));
			kb.PerkeyStaticDefault();
			Assert.Equal(Color.FromRgb(0x80, 0x40, 0x20), kb.GetPerkeyStaticColor(3, 15));
			GetLedData(1, 0x6f, key, 4);
			Assert.Equal(new byte[] { 0x6f, 0x80, 0x40, 0x20 }, key);
		}

		[System.Runtime.InteropServices.DllImport("perkey_api.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		static extern int GetLedData(byte cmd, byte type, byte[] arr, byte size);

		// The light bar seeds an unsaved record from its defaults, then keeps a custom colour at its offsets.
		[Fact]
		public void TheLightBarSeedsItsRecordThenKeepsACustomColour()
		{
			LightBar_X170 bar = new LightBar_X170();
			Assert.True(bar.Init());
			// Init seeds the record when none is stored; 0xb5 is the byte it stores at offset 108.
			Assert.Equal(0xb5, AppSettings(2, 108, 1)[0]);

			bar.Set_CustomRGB(0xb2, 1, 2, 3);
			// A new instance reads the custom mode, breath mode and RGB back from the store.
			LightBar_X170 again = new LightBar_X170();
			again.Init();
			Assert.Equal(0xb2, again.Mode);
			Assert.Equal(1, again.BreathMode);
			Assert.Equal(new byte[] { 1, 2, 3 }, new[] { again.Breath_R, again.Breath_G, again.Breath_B });
		}
	}
}
