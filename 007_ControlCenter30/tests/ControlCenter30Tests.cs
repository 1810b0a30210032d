using System;
using System.IO;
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

		[Fact]
		public void XmlRWReadsTheKeyOfTheLastAppAndReportsAMissingKey()
		{
			string file = Path.Combine(dir, "apps.xml");
			File.WriteAllText(file, "<root><app Name=\"Fan\" Description=\"fan speed\"/><app Name=\"Keyboard\" Description=\"backlight\"/></root>");
			Assert.Equal("backlight", XmlRW.ReadAppDescription(file, "Description"));
			Assert.Equal("Read Error.", XmlRW.ReadAppDescription(file, "Version"));
		}

		// the firmware's data for a command: 256 bytes after the 256 app settings pages (see stubs/InsydeDCHU)
		static void SetFirmwareData(int command, byte[] data)
		{
			using (var store = new FileStream(Environment.GetEnvironmentVariable("INSYDEDCHU_STORE"), FileMode.OpenOrCreate))
			{
				store.Position = 256 * 256 + command * 256;
				store.Write(data, 0, data.Length);
			}
		}

		[Fact]
		public void TheStartupReadsTheFirmwareDataOfACommand()
		{
			SetFirmwareData(17, new byte[] { 0x00, 0x80, 0x05 });
			Assert.Equal(0x058000, DCHU.GetWMI(17));
			Assert.Equal(5, DCHU.GetWMIPackage(17)[2]);
		}

		[Fact]
		public void TheAmdManualSettingsAreKeptApartInTheAppSettings()
		{
			DCHU.SetAMD_Auto_Manual_Mode(1);
			DCHU.WriteAMDFrequency(4200);
			DCHU.WriteAMDVoltage(1.25f);
			Assert.Equal(1, DCHU.ReadAMD_Auto_Manual_Mode());
			Assert.Equal(4200, DCHU.ReadAMDFrequency());
			Assert.Equal(1.25f, DCHU.ReadAMDVoltage());
		}

		[Fact]
		public void TheXtuInfoReadFlagIsRemembered()
		{
			DCHU.SetXTUInfoRead(1);
			Assert.True(DCHU.IsXTUInfoRead());
			DCHU.SetXTUInfoRead(0);
			Assert.False(DCHU.IsXTUInfoRead());
		}

		[Fact]
		public void WritingAnEmptyBufferFailsWithoutThrowing()
		{
			Assert.Equal(0, DCHU.WriteAppSettings(1, 7, 1, new byte[0]));
		}
	}
}
