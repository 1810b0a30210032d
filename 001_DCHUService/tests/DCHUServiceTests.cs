/*
 * These tests run the DCHU service and call the DCHU class against a temporary directory made
 * fresh for each run. The static constructor points Mono's event log at files in that directory
 * and creates the logs and sources the service writes, so the tests can read entries back through
 * EventLog. Each test sets INSYDEDCHU_STORE, and ACPI_NOTIFY where it is used, to files in that
 * directory before it touches DCHU. WaitFor polls a condition so the service process or the
 * background worker has time to act. Parallel runs are turned off because every test changes
 * environment variables that the whole process shares.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DCHUService.Tests
{
	public class DCHUServiceTests
	{
		/// <summary>
		/// A new GUID in the name keeps each run's logs and store files apart from earlier runs.
		/// </summary>
		static readonly string dir = Path.Combine(Path.GetTempPath(), "dchuservice-" + Guid.NewGuid().ToString("N"));

		static DCHUServiceTests()
		{
			Directory.CreateDirectory(dir);
			// With a "local:" value, Mono keeps each event log as files under the given directory,
			// so the child service and this process read and write the same entries.
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + dir);
			// the event logs and their sources, made as the README's start makes them
			foreach (string source in new[] { "OutLog/PowerBIOSServer_Out", "PowerBiosServerLog/PowerBIOSServerSource", "PowerBiosServerLog/PowerBIOSServer" })
				Directory.CreateDirectory(Path.Combine(dir, source));
		}

		static bool WaitFor(Func<bool> done)
		{
			// Polls up to 100 times at 100 ms, so about 10 seconds. A last check follows, so a
			// condition that turns true on the final sleep still passes.
			for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(100);
			return done();
		}

		// the service may be writing an entry while it is read: a half-written one counts as not yet logged
		static bool Logged(string text)
		{
			try { return new EventLog("OutLog").Entries.Cast<EventLogEntry>().Any(e => e.Message == text); }
			catch (NullReferenceException) { return false; }
		}

		[Fact]
		public void TheServiceStartsSetsItsFlagAndLogsEachNotifyValue()
		{
			string store = Path.Combine(dir, "service.bin"), notify = Path.Combine(dir, "acpi_notify");
			// The notify file starts empty and exists before the service starts; the test appends
			// a value to it later.
			File.WriteAllText(notify, "");
			// --no-daemon keeps the service in this child process, so Kill in the finally block
			// stops it. The lock file sits in the test directory.
			var start = new ProcessStartInfo("mono-service", "--no-daemon -l:" + Path.Combine(dir, "service.lock") + " DCHUService.exe") { UseShellExecute = false };
			start.EnvironmentVariables["INSYDEDCHU_STORE"] = store;
			start.EnvironmentVariables["ACPI_NOTIFY"] = notify;
			using (var service = Process.Start(start))
				try
				{
					// This process needs the same store path as the child, so its own
					// ReadAppSettings reads the file the service writes.
					Environment.SetEnvironmentVariable("INSYDEDCHU_STORE", store);
					Assert.True(WaitFor(() => DCHU.ReadAppSettings(1, 12, 1)[0] == 1));
					Assert.True(WaitFor(() => Logged("dchu^110")));
					// The appended value should come back in the log as "Arg001^5".
					File.AppendAllText(notify, "5\n");
					Assert.True(WaitFor(() => Logged("Arg001^5")));
				}
				finally { service.Kill(); }
		}

		[Fact]
		public void WithoutTheAcpiDeviceTheWorkerStopsBeforeTheFlagIsSet()
		{
			Environment.SetEnvironmentVariable("INSYDEDCHU_STORE", Path.Combine(dir, "nodevice.bin"));
			// The parent directory does not exist, so the notify file cannot be opened.
			Environment.SetEnvironmentVariable("ACPI_NOTIFY", Path.Combine(dir, "missing", "acpi_notify"));
			var dchu = new DCHU();

			Assert.True(WaitFor(() => !dchu.backgroundWorker1.IsBusy));
			Assert.Equal(0, DCHU.ReadAppSettings(1, 12, 1)[0]);
		}

		[Fact]
		public void TheStringFormSetsTheCommandWithItsNumberAsData()
		{
			Environment.SetEnvironmentVariable("INSYDEDCHU_STORE", Path.Combine(dir, "string.bin"));
			Assert.Equal(1, DCHU.SetDCHU_Data("300"));
			Assert.Equal(300, BitConverter.ToInt32(DCHU.GetWMIPackage(300), 0));
		}
	}
}
