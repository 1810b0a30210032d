using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RunAutoInstall.Tests
{
	// The install steps run in MainWindow's constructor (WPF, not loadable under Mono): these test the DCHU calls they rest on.
	public class RunAutoInstallTests
	{
		static readonly string store = Path.Combine(Path.GetTempPath(), "runautoinstall-" + Guid.NewGuid().ToString("N") + ".bin");

		static RunAutoInstallTests()
		{
			Environment.SetEnvironmentVariable("INSYDEDCHU_STORE", store);
		}

		[Fact]
		public void TheSupportedAppsOfWmi16AreReadAndTheirByteKeptOnPage0()
		{
			// the firmware's data for a command: 256 bytes after the 256 app settings pages (see stubs/InsydeDCHU)
			using (var firmware = new FileStream(store, FileMode.OpenOrCreate))
			{
				firmware.Position = 256 * 256 + 16 * 256;
				firmware.Write(new byte[] { 0x41, 0x02 }, 0, 2);
			}
			Assert.Equal(0x241, DCHU.GetWMI(16));
			Assert.Equal(1, DCHU.WriteAppSettings(0, 0xfc, 1, new byte[] { 0x41 }));
			Assert.Equal(0x41, File.ReadAllBytes(store)[0xfc]);
		}

		[Fact]
		public void WritingAnEmptyBufferFailsWithoutThrowing()
		{
			Assert.Equal(0, DCHU.WriteAppSettings(0, 0xfc, 1, new byte[0]));
		}
	}
}
