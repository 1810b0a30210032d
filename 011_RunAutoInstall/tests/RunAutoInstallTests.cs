using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RunAutoInstall.Tests
{
	// The install steps run in MainWindow's constructor, which ends the process: these run its steps as it joins them.
	public class RunAutoInstallTests
	{
		static readonly string store = Path.Combine(Path.GetTempPath(), "runautoinstall-" + Guid.NewGuid().ToString("N") + ".bin");

		static RunAutoInstallTests()
		{
			Environment.SetEnvironmentVariable("INSYDEDCHU_STORE", store);
		}

		static object Step(string name, params object[] args)
		{
			return typeof(MainWindow).GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, args);
		}

		// WMI 16 bits 0, 5 and 7 (CC3.0, GPU, Fan): only those apps' batch files, found by name below the folder, are run.
		[Fact]
		public void TheAppsWmi16SupportsHaveTheirBatchFilesRun()
		{
			string dir = Path.Combine(Path.GetTempPath(), "runautoinstall-" + Guid.NewGuid().ToString("N"));
			foreach (string app in new[] { "CC3.0", "Flexikey", "GPU", "CPU", "Fan" })
			{
				Directory.CreateDirectory(Path.Combine(dir, app));
				string bat = Path.Combine(dir, app, "Install" + app + ".bat");
				File.WriteAllText(bat, "#!/bin/sh\ntouch " + Path.Combine(dir, app + ".ran") + "\n");
				System.Diagnostics.Process.Start("chmod", "+x " + bat).WaitForExit();
			}
			typeof(MainWindow).GetField("filePaths", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Directory.GetFiles(dir, "*.bat", SearchOption.AllDirectories));
			var support = (ArrayList)typeof(MainWindow).GetField("SupportArray", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			support.Clear();

			Step("GetWMIFlag", 16, 0xA1);
			for (int i = 0; i < support.Count; i++)
				if (support[i].Equals(1))
					MainWindow.LaunchFile(MainWindow.GetBatchPath(MainWindow.GetAppName(i)));

			Assert.Equal(new[] { true, false, true, false, true }, Array.ConvertAll(new[] { "CC3.0", "Flexikey", "GPU", "CPU", "Fan" }, app => File.Exists(Path.Combine(dir, app + ".ran"))));
			Assert.Equal(0xA1, File.ReadAllBytes(store)[0xfc]);
		}

		// A batch file writing more than a pipe holds, on its output and its error, still runs to its end.
		[Fact]
		public void ABatchFileWithMuchOutputIsRunToItsEnd()
		{
			string bat = Path.Combine(Path.GetTempPath(), "runautoinstall-" + Guid.NewGuid().ToString("N") + ".bat");
			File.WriteAllText(bat, "#!/bin/sh\nyes out-line | head -c 100000\nyes err-line | head -c 100000 >&2\ntouch " + bat + ".ran\n");
			System.Diagnostics.Process.Start("chmod", "+x " + bat).WaitForExit();

			Assert.True(System.Threading.Tasks.Task.Run(() => MainWindow.LaunchFile(bat)).Wait(20000));
			Assert.True(File.Exists(bat + ".ran"));
		}
	}
}
