/*
 * Runs the built InstallRyzenMasterSDK.exe under mono in its own process for each case, with the
 * event log, registry and InsydeDCHU store pointed into a fresh temporary folder through
 * environment variables, and the product ID passed as PRODUCT_ID_PCI. Each test then checks the
 * target folder, the version in app settings page 0 at offset 40, and the messages the program
 * logged.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InstallRyzenMasterSDK.Tests
{
	public class InstallRyzenMasterSDKTests
	{
		static readonly string[] sdkFiles = { "AMDRyzenMasterDriver.inf", "AMDRyzenMasterDriver.sys", "Device.dll", "Platform.dll", "DriverUtility.bat" };
		readonly string dir = Path.Combine(Path.GetTempPath(), "ryzensdk-" + Guid.NewGuid().ToString("N"));

		public InstallRyzenMasterSDKTests()
		{
			Directory.CreateDirectory(dir);
			// The child process inherits these variables, so its log, registry and settings land
			// in this test's folder.
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(dir, "log"));
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(dir, "registry"));
			Environment.SetEnvironmentVariable("INSYDEDCHU_STORE", Path.Combine(dir, "InsydeDCHU.bin"));
		}

		// the program where it is built, with the SDK files beside it, run as the README starts it in a working folder
		string Run(string productId)
		{
			var start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "InstallRyzenMasterSDK.exe")) { UseShellExecute = false, WorkingDirectory = dir };
			start.EnvironmentVariables["PRODUCT_ID_PCI"] = productId;
			using (var run = Process.Start(start))
			{
				run.WaitForExit();
				Assert.Equal(0, run.ExitCode);
			}
			// The log is read back after the run, and the entries are joined with newlines so that
			// Contains can search all of them at once.
			return string.Join("\n", new EventLog("OutLog").Entries.Cast<EventLogEntry>().Select(e => e.Message));
		}

		// the program's target folder, C:\Program Files (x86)\ControlCenter\DCHU\, is a folder of that name in the working folder
		string Target(string file) => Path.Combine(dir, @"C:\Program Files (x86)\ControlCenter\DCHU\", file);

		static string Version() => string.Join(".", DCHU.ReadAppSettings(0, 40, 4));

		[Fact]
		public void OnTheRyzenMasterMachineTheSdkFilesAreCopiedAndVersion16Recorded()
		{
			Directory.CreateDirectory(Target(""));
			// A file already in the target must stay as it is, while the other SDK files are
			// copied beside it.
			File.WriteAllText(Target("Device.dll"), "kept");

			string log = Run("0x50F0");

			Assert.Equal("kept", File.ReadAllText(Target("Device.dll")));
			foreach (string file in sdkFiles.Where(f => f != "Device.dll"))
				Assert.Equal(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file)), File.ReadAllText(Target(file)));
			Assert.Equal("1.6.0.0", Version());
			Assert.Contains("InstallRyzenMasterSDK, install AMD Ryzen Master Driver done, Version:1.6.0.0", log);
		}

		[Fact]
		public void AnotherProductIsNotSupported()
		{
			Assert.Contains("InstallRyzenMasterSDK, IsSupportRyzenMaster = false.", Run("0x50F1"));
			Assert.False(Directory.Exists(Target("")));
			Assert.Equal("0.0.0.0", Version());
		}

		[Fact]
		public void AnInstalledDriverOrSdkVersionSkipsTheInstall()
		{
			using (RegistryKey driver = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\AMDRyzenMasterDriverV16"))
			{
				driver.SetValue("Type", 1);
				driver.SetValue("State", "Running");
				driver.Flush();
				Assert.Contains("AMD Service AMDRyzenMasterDriverV16 exist. status=Running", Run("0x50F0"));
				Assert.False(Directory.Exists(Target("")));
				Assert.Equal("0.0.0.0", Version());
				driver.SetValue("Type", 0x10);
				driver.Flush();
			}

			DCHU.WriteAppSettings(0, 40, 4, new byte[] { 1, 6, 0, 0 });
			Assert.DoesNotContain("install AMD Ryzen Master Driver done", Run("0x50F0"));
			Assert.False(Directory.Exists(Target("")));
		}
	}
}
