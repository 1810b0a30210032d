/*
 * Runs FAN and InsydeDriver against the store file named by INSYDEDCHU_STORE: a test writes the
 * firmware's data into it, calls the reads and writes, and checks Global.fan. The constructor
 * gives each test a fresh store path and fresh Global objects. Parallel runs are off because the
 * tests share static Global state and the environment variable.
 */
using System;
using System.IO;
using System.Linq;
using FanSpeedSetting.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FanSpeedSetting.Tests
{
	public class FanSpeedSettingTests
	{
		public FanSpeedSettingTests()
		{
			string dir = Path.Combine(Path.GetTempPath(), "fanspeedsetting-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Environment.SetEnvironmentVariable("INSYDEDCHU_STORE", Path.Combine(dir, "InsydeDCHU.bin"));
			// as MainWindow.Window_Loaded
			Global.support_bit = new Support_BIT();
			Global.insyde = new InsydeDriver();
			Global.fan = new FAN();
		}

		// the firmware's data for a command: 256 bytes after the 256 app settings pages (see stubs/InsydeDCHU)
		static void SetFirmwareData(int command, int at, params byte[] data)
		{
			using (var store = new FileStream(Environment.GetEnvironmentVariable("INSYDEDCHU_STORE"), FileMode.OpenOrCreate))
			{
				// The offset skips the 256 pages of 256 bytes, so command 13 at 0x20 lands at
				// 65536 + 3328 + 32 = 68896.
				store.Position = 256 * 256 + command * 256 + at;
				store.Write(data, 0, data.Length);
			}
		}

		// 3 fans with custom tables; the EC's default tables: CPU 40,50,70,100 °C / 30,40,60,100 %, GPU1 and GPU2 others
		static void SetFanInformation()
		{
			SetFirmwareData(13, 0x10, 3, 1);
			SetFirmwareData(13, 0x20, 40, 50, 70, 100, 30, 40, 60, 100, 41, 51, 71, 100, 31, 41, 61, 100, 42, 52, 72, 100, 32, 42, 62, 100);
		}

		[Fact]
		public void TheStartReadsTheSupportAndTheTemperaturesAndFanSpeedsThroughDCHU()
		{
			SetFirmwareData(16, 0, 0x80);
			// CPU fan status: temperature 65, then count bytes 0x34 (low) and 0x12 (high), which
			// ReadSpeed joins into 0x1234, then duty 128.
			SetFirmwareData(15, 0, 65, 0, 0x34, 0x12, 128);
			SetFirmwareData(15, 8, 58, 0, 0x00, 0x02, 255);
			SetFanInformation();

			Global.insyde.Init_WMI();
			Global.fan.Read_FanInfo();
			Global.fan.Read_FanSpeed();

			Assert.True(Global.support_bit.UWP_FanSetting);
			Assert.Equal(3, Global.fan.FanCount);
			Assert.True(Global.fan.SupportCustomFan);
			Assert.Equal(65, Global.fan.Fan_CPU.remote);
			Assert.Equal(0x1234, Global.fan.Fan_CPU.rpm);
			Assert.Equal(128, Global.fan.Fan_CPU.duty);
			Assert.Equal(58, Global.fan.Fan_GPU1.remote);
			Assert.Equal(255, Global.fan.Fan_GPU1.duty);
		}

		[Fact]
		public void AnEditedFanTableIsWrittenToTheECAndReadAtTheNextStart()
		{
			SetFanInformation();
			Global.fan.Read_FanInfo();
			Global.fan.Read_WMI13();

			// as UserControl_FanTable2.Save_FanTable(1) then BTN_SAVE_Fan_Click
			Global.fan.Fan_CPU.D2 = 45;
			Global.fan.Fan_CPU.T2 = 55;
			Global.fan.Write_WMI14();

			// Only the first 8 bytes, the CPU table, are checked: T2 and D2 were changed, and the
			// rest are the defaults that Read_WMI13 copied.
			Assert.Equal(new byte[] { 40, 55, 70, 100, 30, 45, 60, 100 }, Global.insyde.GetWMIPackage(14).Take(8));
			// A fresh FAN reads the tables back from app settings page 4 at offset 16, where
			// Write_WMI14 also stored them.
			Global.fan = new FAN();
			Global.fan.Read_FanInfo();
			Assert.Equal(55, Global.fan.Fan_CPU.T2);
			Assert.Equal(45, Global.fan.Fan_CPU.D2);
			Assert.Equal(52, Global.fan.Fan_GPU2.T2);
			// the reset (Set_defult_FanTable) puts back the EC's default
			Assert.Equal(50, Global.fan.Fan_CPU.T2_Default);
			Assert.Equal(40, Global.fan.Fan_CPU.D2_Default);
		}
	}
}
