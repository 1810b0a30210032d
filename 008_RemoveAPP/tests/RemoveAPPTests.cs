/*
 * Runs RemoveAPP.exe under mono in a fresh temp folder that holds an appx tree of installed and
 * provisioned package folders. PSModulePath points pwsh at the Modules folder beside the test. The
 * test then checks the first line printed, the exit code and which package folders remain.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace RemoveAPP.Tests
{
	// RemoveAPP.exe run as a user would: mono, with pwsh finding the Appx stand-in module and its packages in the current folder.
	public class RemoveAPPTests
	{
		[Fact]
		public void RemovesTheControlCentersInstalledAndProvisionedPackagesOnly()
		{
			string dir = Path.Combine(Path.GetTempPath(), "removeapp-" + Guid.NewGuid().ToString("N"));
			string[] packages = { @"installed\GARNELIA.ControlCenter_3.0.0.0_x64__k", @"installed\Other.App_1.0.0.0_x64__k",
				@"provisioned\BELDATRO.ControlCenter_3.0.0.0_neutral_~_k", @"provisioned\Other.App_1.0.0.0_neutral_~_k" };
			// The backslash names become nested folders on the platform's separator, so each
			// package is appx/<kind>/<name>.
			foreach (string package in packages)
				Directory.CreateDirectory(Path.Combine(dir, "appx", package.Replace('\\', Path.DirectorySeparatorChar)));

			var start = new ProcessStartInfo("mono", Path.GetFullPath("RemoveAPP.exe"))
			{ UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = dir };
			start.EnvironmentVariables["PSModulePath"] = Path.GetFullPath("Modules");
			using (Process p = Process.Start(start))
			{
				// The line is read before WaitForExit, so the child never waits on a redirected
				// pipe nobody drains.
				Assert.Equal("Uninstall Control center 3.0 ALL APP", p.StandardOutput.ReadLine());
				p.WaitForExit();
				Assert.Equal(0, p.ExitCode);
			}

			// Checked in the order of packages: the two ControlCenter folders gone, the two
			// Other.App folders kept.
			Assert.Equal(new[] { false, true, false, true }, packages.Select(package => Directory.Exists(Path.Combine(dir, "appx", package.Replace('\\', Path.DirectorySeparatorChar)))));
		}
	}
}
