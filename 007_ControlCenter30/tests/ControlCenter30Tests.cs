using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ControlCenter30.Tests
{
	public class ControlCenter30Tests
	{
		static readonly string dir = Path.Combine(Path.GetTempPath(), "controlcenter30-" + Guid.NewGuid().ToString("N"));

		static ControlCenter30Tests()
		{
			Directory.CreateDirectory(dir);
			Environment.SetEnvironmentVariable("INSYDEDCHU_STORE", Path.Combine(dir, "InsydeDCHU.bin"));
		}

		// the firmware's data for a command: 256 bytes after the 256 app settings pages (see stubs/InsydeDCHU)
		static void SetFirmwareData(int command, params byte[] data)
		{
			using (var store = new FileStream(Environment.GetEnvironmentVariable("INSYDEDCHU_STORE"), FileMode.OpenOrCreate))
			{
				store.Position = 256 * 256 + command * 256;
				store.Write(data, 0, data.Length);
			}
		}

		// App_Startup's reading of what the BIOS supports, in a new process: the BIOS page (7) of version 0 or 1.0 sends it
		// to WMI 122, 16 and 96; the apps' list and count that decide between Page1 and "OSD Only".
		static int[] Start(out int appCount)
		{
			FieldInfo count = typeof(App).GetField("AppCount", BindingFlags.Static | BindingFlags.NonPublic);
			count.SetValue(null, 0);
			Global.SupportBIT = new SupportBit();
			App.Init_WMI();
			appCount = (int)count.GetValue(null);
			return App.SupportArray.Cast<int>().ToArray();
		}

		[Fact]
		public void TheStartListsTheAppsTheBiosSupportsOrIsOsdOnly()
		{
			SetFirmwareData(122, 0x00, 0x00, 0x80);  // bit 23: CPU overclocking
			SetFirmwareData(16, 0x41, 0x02);         // item 1, Advanced BIOS Settings (with CPU OC) and TurboBoost
			Assert.Equal(new[] { 1, 0, 0, 0, 0, 0, 1, 0, 0, 1 }, Start(out int appCount));
			Assert.Equal(3, appCount);

			// Hotkey Settings without the paid FA app installed, Advanced BIOS Settings without CPU OC: OSD only
			SetFirmwareData(122, 0x00, 0x00, 0x00);
			SetFirmwareData(16, 0x44, 0x00);
			Assert.Equal(new int[10], Start(out appCount));
			Assert.Equal(0, appCount);

			// a BIOS page of version 1.0 holds the words itself: WMI 122's at offset 2, WMI 16's at 13
			byte[] page = new byte[17];
			page[0] = 0x01; page[4] = 0x80; page[13] = 0x41; page[14] = 0x02;
			DCHU.WriteAppSettings(7, 0, page.Length, page);
			Assert.Equal(new[] { 1, 0, 0, 0, 0, 0, 1, 0, 0, 1 }, Start(out appCount));
		}
	}
}
