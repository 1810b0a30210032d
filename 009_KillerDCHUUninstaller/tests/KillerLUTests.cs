/*
 * Drives KillerLU.exe under mono against Mono's registry, kept in a temp folder for the whole run.
 * The static constructor points MONO_REGISTRY_PATH there and copies sc.exe, MsiExec.exe and
 * KillerNetworkService.exe into a Windows tree. Each test's constructor resets the Uninstall and
 * Services keys to four installs and a running rfecosvc. Run starts the program and returns its
 * exit code and output. Parallel runs are off because every test shares that registry and the
 * process environment.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KillerLU.Tests
{
	// KillerLU.exe run as the README starts it: mono, with $WINDIR a folder whose system32 holds the sc.exe and
	// MsiExec.exe stand-ins and is on the PATH, and the KillerNetworkService.exe stand-in under drivers\CalviVel\Killer.
	public class KillerLUTests
	{
		const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
		const string Services = @"SYSTEM\CurrentControlSet\Services";
		/// <summary>
		/// Of the four installs, the tests expect only this one to be listed by -s and removed by
		/// -u.
		/// </summary>
		const string OldKiller = "{0A1B2C3D-0000-4000-8000-000000000001}";
		static readonly string dir = Path.Combine(Path.GetTempPath(), "killerlu-" + Guid.NewGuid().ToString("N"));
		static readonly string system32 = Path.Combine(dir, "Windows", "system32");

		static KillerLUTests()
		{
			// Set in the test process before any registry use, so Registry.LocalMachine here and
			// each child Run starts, which inherits the environment, share one store.
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(dir, "registry"));
			string killer = Path.Combine(system32, "drivers", "CalviVel", "Killer");
			Directory.CreateDirectory(killer);
			File.Copy("sc.exe", Path.Combine(system32, "sc.exe"));
			File.Copy("MsiExec.exe", Path.Combine(system32, "MsiExec.exe"));
			File.Copy("KillerNetworkService.exe", Path.Combine(killer, "KillerNetworkService.exe"));
		}

		public KillerLUTests()
		{
			// xUnit builds a new instance per test, so this reset runs before each one; false
			// keeps a missing tree from throwing on the first run.
			Registry.LocalMachine.DeleteSubKeyTree(Uninstall, false);
			Registry.LocalMachine.DeleteSubKeyTree(Services, false);
			Install(OldKiller, "Killer Network Manager", "1.1.56.1120");
			Install("{0A1B2C3D-0000-4000-8000-000000000002}", "Killer Performance Suite", "2.1.1");
			Install("{0A1B2C3D-0000-4000-8000-000000000003}", "Other Network Manager", "1.0.0");
			Install("{0A1B2C3D-0000-4000-8000-000000000004}", "Killer Wireless-AC Drivers", "1.10.0");
			using (RegistryKey rfe = Registry.LocalMachine.CreateSubKey(Services + @"\rfecosvc"))
				rfe.SetValue("State", "Running");
		}

		static void Install(string product, string name, string version)
		{
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Uninstall + @"\" + product))
			{
				key.SetValue("DisplayName", name);
				key.SetValue("DisplayVersion", version);
				// The scan test expects this /I form to come back as " /qn /X" + product + "
				// /norestart".
				key.SetValue("UninstallString", "MsiExec.exe /I" + product);
			}
		}

		static bool Exists(string key)
		{
			using (RegistryKey k = Registry.LocalMachine.OpenSubKey(key))
				return k != null;
		}

		static int Run(string args, out string output)
		{
			var start = new ProcessStartInfo("mono", Path.GetFullPath("KillerLU.exe") + " " + args)
			{ UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = dir };
			start.EnvironmentVariables["WINDIR"] = Path.Combine(dir, "Windows");
			// system32 goes first, joined with Unix's ':' separator, so the copied sc.exe and
			// MsiExec.exe are found before any others.
			start.EnvironmentVariables["PATH"] = system32 + ":" + Environment.GetEnvironmentVariable("PATH");
			using (Process p = Process.Start(start))
			{
				// All output is read before WaitForExit so a full pipe can't stall the child.
				output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				return p.ExitCode;
			}
		}

		static void AssertNetworkServiceStarted()
		{
			using (RegistryKey kns = Registry.LocalMachine.OpenSubKey(Services + @"\Killer Network Service"))
			{
				// Backslashes become slashes so the suffix matches either separator; Start 2 is
				// Automatic in the order Boot 0 to Disabled 4.
				Assert.EndsWith("/drivers/CalviVel/Killer/KillerNetworkService.exe", ((string)kns.GetValue("ImagePath")).Replace('\\', '/'));
				Assert.Equal(2, kns.GetValue("Start"));
				Assert.Equal("Running", kns.GetValue("State"));
			}
		}

		[Fact]
		public void ScanListsOnlyKillerInstallsOlderThan170WithTheirUninstallArguments()
		{
			Assert.Equal(0, Run("-s", out string output));
			Assert.Equal("Installs Present: \n Killer Network Manager\nUninstall Arg:  /qn /X" + OldKiller + " /norestart\n", output);
			Assert.True(Exists(Uninstall + @"\" + OldKiller));
		}

		[Fact]
		public void UninstallRemovesTheRfeServiceAndTheOldInstallThenStartsTheNetworkService()
		{
			Assert.Equal(0, Run("-u", out string output));
			Assert.Contains("Detected \"Killer Network Manager\" is installed. Cleanup will be performed", output);
			Assert.False(Exists(Services + @"\rfecosvc"));
			Assert.False(Exists(Uninstall + @"\" + OldKiller));
			Assert.True(Exists(Uninstall + @"\{0A1B2C3D-0000-4000-8000-000000000002}"));
			Assert.True(Exists(Uninstall + @"\{0A1B2C3D-0000-4000-8000-000000000004}"));
			AssertNetworkServiceStarted();
		}

		[Fact]
		public void UninstallWithNothingOldLeavesTheNetworkServiceUnregistered()
		{
			// With the old install gone, -u still removes rfecosvc but never writes the network
			// service key.
			Registry.LocalMachine.DeleteSubKeyTree(Uninstall + @"\" + OldKiller);
			Assert.Equal(0, Run("-u", out string output));
			Assert.False(Exists(Services + @"\rfecosvc"));
			Assert.False(Exists(Services + @"\Killer Network Service"));
		}

		[Fact]
		public void FixRegistersAndStartsTheNetworkServiceOnly()
		{
			Assert.Equal(0, Run("-f", out string output));
			AssertNetworkServiceStarted();
			Assert.True(Exists(Services + @"\rfecosvc"));
			Assert.True(Exists(Uninstall + @"\" + OldKiller));
		}

		// PnpUtil (nothing calls it yet) runs $WINDIR\sysnative\pnputil.exe; here a script that takes 6 s to add a driver.
		[Fact]
		public void PnpUtilWaitsForASlowInstallAndReportsAToolThatFailsToStartAsFailed()
		{
			string pnputil = Path.Combine(dir, "Windows", "sysnative", "pnputil.exe");
			Directory.CreateDirectory(Path.GetDirectoryName(pnputil));
			// /enum-drivers prints one driver block with CRLF line ends; any other argument, such
			// as an install, sleeps 6 s.
			File.WriteAllText(pnputil, "#!/bin/sh\ncase \"$1\" in /enum-drivers) printf 'Microsoft PnP Utility\\r\\n\\r\\nPublished Name: oem1.inf\\r\\n"
				+ "Original Name: a.inf\\r\\nProvider Name: P\\r\\nClass Name: Net\\r\\nClass GUID: {G}\\r\\nDriver Version: 1.0\\r\\n' ;; *) sleep 6 ;; esac\n");
			Process.Start("chmod", "+x " + pnputil).WaitForExit();
			Environment.SetEnvironmentVariable("WINDIR", Path.Combine(dir, "Windows"));
			// The class is found by name in the assembly holding IDriver and driven through
			// reflection; Single fails unless exactly one driver is parsed.
			Type type = typeof(KillerDCHUUninstaller.PnpUtil.IDriver).Assembly.GetType("KillerDCHUUninstaller.PnpUtil.PnpUtil");
			object pnp = Activator.CreateInstance(type);
			var driver = ((System.Collections.Generic.IEnumerable<KillerDCHUUninstaller.PnpUtil.IDriver>)type.GetProperty("Drivers").GetValue(pnp)).Single();
			// True means InstallDriver waited out the 6 s sleep; after the file is deleted the
			// tool can't start, and RemoveDriver must return false.
			Assert.True((bool)type.GetMethod("InstallDriver").Invoke(pnp, new object[] { "a.inf" }));
			File.Delete(pnputil);
			Assert.False((bool)type.GetMethod("RemoveDriver").Invoke(pnp, new object[] { driver }));
		}

		[Theory]
		[InlineData("")]
		[InlineData("-x")]
		[InlineData("-s -u")]
		public void AMissingWrongOrSecondArgumentExitsWith1AndDoesNothing(string args)
		{
			// Empty, unknown or two flags must print nothing and leave both services as the
			// constructor set them.
			Assert.Equal(1, Run(args, out string output));
			Assert.Equal("", output);
			Assert.True(Exists(Services + @"\rfecosvc"));
			Assert.False(Exists(Services + @"\Killer Network Service"));
		}
	}
}
