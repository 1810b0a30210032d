/*
 * Runs each CC30Workaround mode either in this process through the assembly's entry point (Run) or
 * as a mono child in a chosen folder (Start). Devices are lines of the text file named by
 * DEVICES_STORE, each a class id, a state and hardware ids. A test writes the starting states and
 * compares the file afterwards. Registry values go to Mono's registry, and messages are read back
 * from the OutLog event log. Parallel runs are off since the tests share these files and
 * environment variables.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CC30Workaround.Tests
{
	// Each mode run through the program's Main; the devices are the lines of the setupapi stand-in's store.
	public class CC30WorkaroundTests
	{
		/// <summary>
		/// Device replaces each line's {0} with a state such as "problem 10" or "started 0".
		/// </summary>
		const string CardReader = "{4d36e97b-e325-11ce-bfc1-08002be10318} {0} PCI\\VEN_10EC&DEV_522A&SUBSYS_11111111 PCI\\VEN_10EC&DEV_522A";
		const string Touchpad = "{4d36e96f-e325-11ce-bfc1-08002be10318} {0} ACPI\\VEN_ETD&DEV_0465 ACPI\\ETD0465";
		const string Hda = "{4d36e97d-e325-11ce-bfc1-08002be10318} {0} PCI\\VEN_10DE&DEV_10F9";
		const string Usb = "{36fc9e60-c465-11cf-8056-444553540000} {0} PCI\\VEN_10DE&DEV_1AEC";
		const string Usb31 = "{36fc9e60-c465-11cf-8056-444553540000} {0} PCI\\VEN_10DE&DEV_1ADB";
		static readonly string dir = Path.Combine(Path.GetTempPath(), "cc30workaround-" + Guid.NewGuid().ToString("N"));
		static readonly string store = Path.Combine(dir, "devices.txt");

		static CC30WorkaroundTests()
		{
			Directory.CreateDirectory(dir);
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(dir, "registry"));
			// Set in the test process so Run's in-process calls see them and Start's children
			// inherit them.
			Environment.SetEnvironmentVariable("DEVICES_STORE", store);
		}

		// a new event log for each test: Mono's local event log can't read back an entry holding NULs,
		// which "Fix " + a device's hardware ids (a multi-string) holds
		public CC30WorkaroundTests()
		{
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(dir, "eventlog-" + Guid.NewGuid().ToString("N")));
		}

		static void Run(params string[] args)
		{
			// The args array is wrapped in an object[] so Main gets it as its one string[]
			// parameter, not spread as the argument list.
			Type.GetType("CC30Workaround.Program, CC30Workaround").Assembly.EntryPoint.Invoke(null, new object[] { args });
		}

		// as a user runs it: mono, in the folder given (C:\ is the folder "C:" there)
		static Process Start(string args, string work)
		{
			var start = new ProcessStartInfo("mono", Path.GetFullPath("CC30Workaround.exe") + " " + args)
			{ UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = work };
			start.EnvironmentVariables["MONO_IOMAP"] = "all";
			return Process.Start(start);
		}

		static void Devices(params string[] lines)
		{
			// Overwrites the store, so each test starts from only the devices it lists.
			File.WriteAllLines(store, lines);
		}

		static string Device(string line, string state)
		{
			return line.Replace("{0}", state);
		}

		static string[] Log()
		{
			return new EventLog("OutLog").Entries.Cast<EventLogEntry>().Select(e => e.Message).ToArray();
		}

		static bool Logged(string text)
		{
			return Log().Contains(text);
		}

		[Fact]
		public void UtpTurnsOffTheFingerprintReadersIdlePowerSaving()
		{
			string wdf = @"SYSTEM\CurrentControlSet\Enum\USB\VID_04F3&PID_0C63\5&2698d51a&0&5\Device Parameters\WDF";
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(wdf))
				key.SetValue("IdleInWorkingState", 1);
			Run("utp");
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(wdf))
				Assert.Equal(0, key.GetValue("IdleInWorkingState"));
			Assert.True(Logged("CC30workaround, UncheckFingerPrintReaderSavePower, IdleInWorkingState=0"));
		}

		[Fact]
		public void DlpSetsPowerSavingModeTo0OnlyOnAdaptersThatHaveIt()
		{
			string net = @"SYSTEM\CurrentControlSet\Control\Class\{4d36e972-e325-11ce-bfc1-08002be10318}";
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(net + @"\0000"))
				key.SetValue("DriverDesc", "Wireless");
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(net + @"\0001"))
				key.SetValue("PowerSavingMode", "1");
			Run("dlp");
			// 0000 has no PowerSavingMode and must stay without one; 0001's string "1" must become
			// the string "0".
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(net + @"\0000"))
				Assert.Null(key.GetValue("PowerSavingMode"));
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(net + @"\0001"))
				Assert.Equal("0", key.GetValue("PowerSavingMode"));
			Assert.True(Logged("CC30workaround, Disable Realtek PCIe GBE Family Controller, PowerSavingMode=0"));
		}

		[Fact]
		public void RcRestartsTheCardReaderThenRescansTheDevices()
		{
			Devices(Device(CardReader, "problem 10"), Device(Usb, "removed 0"));
			Run("rc");
			// Both devices end started: the card reader from problem 10, the removed USB
			// controller by the rescan.
			Assert.Equal(new[] { Device(CardReader, "started 0"), Device(Usb, "started 0") }, File.ReadAllLines(store));
			Assert.True(Logged("CC30workaround, CardReader_DisableEnable"));
			Assert.True(Logged("CC30workaround, ScanForHardwareChanges"));
		}

		[Fact]
		public void FhRestartsTheFailedHdaRemovesTheFailedUsbControllerAndRestartsTheUsb31One()
		{
			Devices(Device(Hda, "problem 28"), Device(Usb, "problem 43"), Device(Usb31, "problem 10"));
			Run("fh");
			// HDA problem 28 and USB 3.1 problem 10 are restarted to started 0, while the USB
			// controller with problem 43 is marked removed and keeps its code.
			Assert.Equal(new[] { Device(Hda, "started 0"), Device(Usb, "removed 43"), Device(Usb31, "started 0") }, File.ReadAllLines(store));
		}

		[Fact]
		public void FhLeavesWorkingHdaAndUsbControllersInPlace()
		{
			Devices(Device(Hda, "started 0"), Device(Usb, "started 0"));
			Run("fh");
			Assert.Equal(new[] { Device(Hda, "started 0"), Device(Usb, "started 0") }, File.ReadAllLines(store));
			// The whole log is compared, so working devices must get no fix and no entry beyond
			// this one.
			Assert.Equal(new[] { "CC30workaround, Fix HDA" }, Log());
		}

		[Fact]
		public void FpmRestartsTheTouchpadThenRescansTheDevices()
		{
			Devices(Device(CardReader, "removed 0"), Device(Touchpad, "problem 43"));
			Run("fpm");
			Assert.Equal(new[] { Device(CardReader, "started 0"), Device(Touchpad, "started 0") }, File.ReadAllLines(store));
			Assert.True(Logged("CC30workaround, fix PS2 Mouse"));
		}

		[Fact]
		public void CpuLoadKeepsWritingItsTwoFilesUntilStopped()
		{
			string work = Path.Combine(dir, "cpu_load"), folder = Path.Combine(work, "C:", "Program Files (x86)", "ControlCenter");
			Directory.CreateDirectory(folder);
			using (Process p = Start("cpu_load", work))
				try
				{
					Assert.StartsWith("ccwk, ", p.StandardOutput.ReadLine());
					Assert.StartsWith("ccwk, SetCPULoading, ", Written(Path.Combine(folder, "words.txt")));
					Assert.StartsWith("ccwk, MyBackgroundTask1, ", Written(Path.Combine(folder, "words1.txt")));
					// The mode never ends by itself, so the process must still be running, and it
					// is killed in finally even when an assertion fails.
					Assert.False(p.HasExited);
				}
				finally { p.Kill(); }
		}

		// the text of a file the program rewrites over and over: read again while caught between its truncating and writing
		static string Written(string file)
		{
			// Retries every 20 ms up to 100 times, about 2 s, while the file is missing, locked or
			// empty; returns "" if it never holds text, which fails the StartsWith above.
			string text = "";
			for (int i = 0; i < 100 && text == ""; i++, Thread.Sleep(20))
				try { text = File.ReadAllText(file); } catch (IOException) { }
			return text;
		}

		[Theory]
		[InlineData("xyz")]
		[InlineData("")]
		public void AnUnknownOrMissingModeIsOnlyLogged(string args)
		{
			Devices(Device(CardReader, "problem 10"));
			using (Process p = Start(args, dir))
				p.WaitForExit();
			// For the empty case the logged text ends right after the '='; the store line must
			// keep problem 10, so the card reader is never touched.
			Assert.Equal(new[] { "CC30workaround, Unknown function=" + args }, Log());
			Assert.Equal(new[] { Device(CardReader, "problem 10") }, File.ReadAllLines(store));
		}
	}
}
