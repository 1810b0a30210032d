using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CPUOC_Launcher;
using Intel.Overclocking.SDK.Tuning;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CPUOC_Background.Tests
{
	// the app started on a machine with CPU OC, whose undervolting the control center sets
	public class StartedApp : IDisposable
	{
		internal static readonly string dir = Path.Combine(Path.GetTempPath(), "cpuoc-background-" + Guid.NewGuid().ToString("N"));
		readonly MainWindow app;

		public StartedApp()
		{
			Directory.CreateDirectory(dir);
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + dir);
			Environment.SetEnvironmentVariable("INSYDEDCHU_STORE", Path.Combine(dir, "InsydeDCHU.bin"));
			EventLog.CreateEventSource("PowerBIOSServer_Out", "OutLog");
			EventLog.CreateEventSource("PowerBIOSServerSource", "PowerBiosServerLog");
			EventLog.CreateEventSource("PowerBIOSServer", "PowerBiosServerLog");
			CPUOCBackgroundTests.SetFirmwareData(16, new byte[] { 0x40 });
			CPUOCBackgroundTests.SetFirmwareData(122, BitConverter.GetBytes(0x00800000));
			// the BIOS defaults: PL1 45 W and PL2 90 W (in mW), time window 28 s, VR 140 A
			byte[] package18 = new byte[256];
			BitConverter.GetBytes(45000).CopyTo(package18, 8);
			BitConverter.GetBytes(90000).CopyTo(package18, 12);
			BitConverter.GetBytes((short)28).CopyTo(package18, 0xDB);
			BitConverter.GetBytes(140).CopyTo(package18, 0xDD);
			CPUOCBackgroundTests.SetFirmwareData(18, package18);
			app = new MainWindow();
		}

		// the event log the window listens to: Mono fails when it is left to the finalizer
		internal static EventLog InLog(MainWindow window)
		{
			return (EventLog)typeof(MainWindow).GetField("inlog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
		}

		public void Dispose()
		{
			InLog(app).Dispose();
		}
	}

	public class CPUOCBackgroundTests : IClassFixture<StartedApp>
	{
		static readonly string dir = StartedApp.dir;

		// the firmware's data for a command: 256 bytes after the 256 app settings pages (see stubs/InsydeDCHU)
		internal static void SetFirmwareData(int command, byte[] data)
		{
			using (var store = new FileStream(Environment.GetEnvironmentVariable("INSYDEDCHU_STORE"), FileMode.OpenOrCreate))
			{
				store.Position = 256 * 256 + command * 256;
				store.Write(data, 0, data.Length);
			}
		}

		static void SetSaved(int offset, byte[] value)
		{
			DCHU.WriteAppSettings(6, offset, value.Length, value);
		}

		static decimal Active(XTU_tuning_control_id id)
		{
			return new CPU_DRAM_OC.Model.TuningInfo().GetAvailableControls().Find(x => x.Id == (uint)id).ActiveValue;
		}

		static string[] OutLog()
		{
			// an entry may be read while it is written: then read again
			for (int i = 0; ; i++)
				try { return new EventLog("OutLog").Entries.Cast<EventLogEntry>().Select(e => e.Message).ToArray(); }
				catch (NullReferenceException) when (i < 10) { Thread.Sleep(50); }
		}

		static bool WaitFor(Func<bool> done)
		{
			for (int i = 0; i < 200 && !done(); i++) Thread.Sleep(100);
			return done();
		}

		// another app asks through the event log; the window logs to OutLog what it did
		static void Ask(string request, string done)
		{
			int seen = OutLog().Length;
			EventLog.WriteEntry("PowerBIOSServer", request);
			Assert.True(WaitFor(() => OutLog().Skip(seen).Any(m => m.Contains(done))), request);
		}

		[Theory]
		[InlineData(0x00800000, "IsSupportCPUOC=True")]
		[InlineData(0, "IsSupportCPUOC=False")]
		public void AtStartTheAppReadsFromTheFirmwareWhetherCPUOCIsSupported(int wmi122, string logged)
		{
			SetFirmwareData(122, BitConverter.GetBytes(wmi122));
			int seen = OutLog().Length;
			StartedApp.InLog(new MainWindow()).Dispose();
			SetFirmwareData(122, BitConverter.GetBytes(0x00800000));
			Assert.Contains(OutLog().Skip(seen), m => m.EndsWith(logged));
		}

		[Fact]
		public void TheSavedSettingsAreAppliedThroughXtu()
		{
			SetSaved(33, BitConverter.GetBytes(65));
			SetSaved(37, BitConverter.GetBytes(115));
			SetSaved(41, BitConverter.GetBytes(56f));
			SetSaved(74, new byte[] { 0 });
			SetSaved(49, BitConverter.GetBytes(150));
			SetSaved(53, new byte[] { 50 });
			SetSaved(76, new byte[] { 40 });
			SetSaved(61, BitConverter.GetBytes(-50));
			SetSaved(65, BitConverter.GetBytes(1.25f));
			Ask("cpuoc_bg_106", "CPUOC_BG, SetXTU PL1=65");
			Assert.Equal(new decimal[] { 65, 115, 56, 150, 50, 40, -50, 1.25m }, new[] {
				XTU_tuning_control_id.power_limit_1, XTU_tuning_control_id.power_limit_2, XTU_tuning_control_id.power_limit_time_window,
				XTU_tuning_control_id.cpu_vr_voltage_limit, XTU_tuning_control_id.p_core_0_1_ratio_limit, XTU_tuning_control_id.e_core_2_ratio_limit,
				XTU_tuning_control_id.offset_voltage_offset, XTU_tuning_control_id.offset_voltage_override }.Select(Active));
		}

		// a setting that XTU applies only at a restart is applied too, from the app and from the Fn key
		[Theory]
		[InlineData("cpuoc_bg_106")]
		[InlineData("cpuoc_bg_108")]
		public void TheSavedSettingsAreAppliedWhereXtuAsksForARestart(string request)
		{
			var pl1 = new CPU_DRAM_OC.Model.TuningInfo().GetAvailableControls().Find(x => x.Id == (uint)XTU_tuning_control_id.power_limit_1);
			TuningLibrary.Instance.Tune(pl1.Id, 30, false);
			pl1.RequiresReboot = true;
			try
			{
				SetSaved(33, BitConverter.GetBytes(70));
				Ask(request, "CPUOC_BG, SetXTU PL1=70");
				Assert.Equal(70, pl1.ActiveValue);
			}
			finally { pl1.RequiresReboot = false; }
		}

		// an ini file named without a folder is made where it is named
		[Fact]
		public void AnIniFileNamedWithoutAFolderIsMade()
		{
			string file = Path.Combine(dir, "CPUOC.ini");
			new CPUOC.IniFile(file);
			Assert.True(File.Exists(file));
		}

		// in performance mode (2) a reset sets the saved settings only when they were saved, else the BIOS
		// defaults; in another mode it sets XTU's defaults and leaves the power limits
		[Theory]
		[InlineData(2, 1, 65, 50)]
		[InlineData(2, 0, 45, 46)]
		[InlineData(0, 1, 30, 46)]
		public void AResetSetsWhatThePowerModeAndTheSavedFlagAskFor(byte powerMode, byte saved, int pl1, int ratio)
		{
			TuningLibrary.Instance.Tune((uint)XTU_tuning_control_id.power_limit_1, 30, false);
			DCHU.WriteAppSettings(1, 1, 1, new[] { powerMode });
			SetSaved(32, new[] { saved });
			SetSaved(33, BitConverter.GetBytes(65));
			SetSaved(53, new byte[] { 50 });
			Ask("cpuoc_bg_107", "Ratio 10=");
			Assert.Equal(pl1, Active(XTU_tuning_control_id.power_limit_1));
			Assert.Equal(ratio, Active(XTU_tuning_control_id.p_core_0_1_ratio_limit));
		}

		[Fact]
		public void TheOCOffsetRaisesEachRatioAboveItsDefaultAndIsSaved()
		{
			SetSaved(32, new byte[] { 0 });
			SetSaved(0xfc, new byte[] { 2 });
			Ask("cpuoc_bg_10b", "SetCPU_OC_Default_Offset Ratio 10=");
			Assert.Equal(48, Active(XTU_tuning_control_id.p_core_0_1_ratio_limit));
			Assert.Equal(37, Active(XTU_tuning_control_id.e_core_2_ratio_limit));
			Assert.Equal(48, DCHU.GetCPUCoreRatioCurrentValue(1));
			Assert.Equal(1, DCHU.ReadAppSettings(6, 32, 1)[0]);
		}

		[Fact]
		public void WhileTheCPUOCAppIsOpenTheReadingsAreSavedEachSecond()
		{
			SetSaved(0x9, new byte[4]);
			Ask("cpuoc_bg_104", "Update Per Secnod Start");
			Assert.Equal(1, DCHU.ReadAppSettings(6, 0xfe, 1)[0]);
			// the core speed in MHz: the stand-in's multiplier 46 at 100 MHz
			Assert.True(WaitFor(() => BitConverter.ToInt32(DCHU.ReadAppSettings(6, 0x9, 4), 0) == 4600));
			Ask("cpuoc_bg_105", "Update Per Secnod Stop");
			Assert.Equal(0, DCHU.ReadAppSettings(6, 0xfe, 1)[0]);
		}
	}
}
