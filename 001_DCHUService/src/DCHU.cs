/*
 * Connects a Windows service to platform firmware in two ways: static wrappers around a native
 * DCHU library that read and write WMI commands and fixed byte offsets of app-settings pages, and
 * a per-instance background loop that listens for ACPI notifications. Constructing DCHU
 * immediately starts a BackgroundWorker. The worker opens the ACPI device, writes 1 to page 1
 * offset 12, registers an event with the device and then blocks on that event indefinitely. Each
 * signal yields a 64-bit notify value, which is logged and passed to RaiseCustomEvent subscribers
 * as a decimal string.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Management;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;
using Microsoft.Win32;
using System.Text;
using System.Security.Permissions;

namespace DCHUService
{
	/// <summary>
	/// Class for Legacy BIOS method hook and acpi wait event loop
	/// </summary>
	public class DCHU
	{
		/// <summary>
		/// Subscribers receive notify values as strings. The handler runs on the BackgroundWorker's
		/// thread-pool thread, so UI subscribers must marshal to their own thread.
		/// </summary>
		public event EventHandler<CustomEventArgs> RaiseCustomEvent;
		public virtual void OnRaiseCustomEvent(CustomEventArgs e)
		{
			// Copying the delegate to a local keeps the null check and the call on the same
			// invocation list, even if another thread unsubscribes in between.
			EventHandler<CustomEventArgs> handler = RaiseCustomEvent;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Started by the constructor. Its DoWork handler never returns normally, so the worker
		/// stays busy until the device loop throws.
		/// </summary>
		public readonly BackgroundWorker backgroundWorker1 = new BackgroundWorker();

		private static Guid DEVINTERFACE_ACPI_BRIDGE = new Guid("{86994c74-ad43-4812-b7e7-0c420b5c5fd7}");
		private static Guid ACPIBIOS_READ = new Guid("{93F224E4-FBDC-4BBF-ADD6-DB71BDC0AFAD}");
		private static Guid ACPIBIOS_WRITE = new Guid("{0B6D7934-1EB5-453E-5825-D945072A45AA}");
		private static Guid ACPIBIOS_EVENT = new Guid("{6076EF27-160E-4686-35E5-924A50B4DEAA}");
		private const uint CTLCODE = 0xdaf52480;
		private const uint IOCTL_ACPIBIOS_READ_METHOD = 0x322400;
		private const uint IOCTL_ACPIBIOS_WAIT_EVENT = 0x322404;
		private const uint IOCTL_ACPIBIOS_GET_NOTIFY_VALUE = 0x322408;
		private const uint INFINITE = 0xffffffff;
		private const uint WAIT_ABANDONED = 0x00000080;
		private const uint WAIT_OBJECT_0 = 0x00000000;
		private const uint WAIT_TIMEOUT = 0x00000102;
		/// <summary>
		/// DoEventWork resets Waiting, HsaEvent and NotifyValue on this struct before its wait loop
		/// starts.
		/// </summary>
		private DEVICE_DATA deviceData;

		/// <summary>
		/// Holds the manual-reset event handle that DoEventWork hands to the device and then waits
		/// on. The handle is closed in that method's finally block.
		/// </summary>
		private ACPI_HSA_WAIT_EVENT HsaWaitEvent;

		public DCHU()
		{
			// The handler is attached before RunWorkerAsync so the worker has work to run.
			// Notifications raised before a caller subscribes to RaiseCustomEvent reach no one.
			backgroundWorker1.DoWork += new DoWorkEventHandler(backgroundWorker1_DoWork);
			backgroundWorker1.RunWorkerAsync();
		}

		public class CustomEventArgs : EventArgs
		{
			private string message;
			public string Message
			{
				get { return message; }
				set { message = value; }
			}
			public CustomEventArgs(string s)
			{
				message = s;
			}
		}
	
		/// <summary>
		/// Struct for ACPI bios wait event
		/// </summary>
		private struct ACPI_HSA_WAIT_EVENT
		{
			/// <summary>
			/// Passed by reference as the whole input buffer of the wait-event IOCTL, so its
			/// Marshal.SizeOf is the size of one pointer.
			/// </summary>
			public IntPtr HsaEvent;
		}

		/// <summary>
		/// Struct for device data of PowerBios
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 1)]
		struct DEVICE_DATA
		{
			public bool HandlesOpen;                        // WriteHandle/ReadHandle are opened.
			public int DeviceHandle;                        // Handle to device.
			public char DevicePath;					// WCHAR array of device path.
			public IntPtr HsaEvent;                         // Event handle of wait event.
			public bool Waiting;                            // TRUE if waiting for event or value.
			public int NotifyValue;						// Notify value from method 00 execution.
		}

		/// <summary>
		/// Struct for acpi method construction
		/// </summary>
		[StructLayout(LayoutKind.Explicit)]
		public struct ACPI_METHOD_ARGUMENT_V1
		{
			/// <summary>
			/// The explicit offsets leave gaps: Type is at 0, DataLength at 4, length at 8 and data
			/// at 16.
			/// </summary>
			[FieldOffset(0)]
			public ushort Type;
			
			/// <summary>
			/// Data Length
			/// </summary>
			[FieldOffset(4)]
			public ushort DataLength;
			
			[FieldOffset(8)]
			public long length;
			[FieldOffset(16)]
			public byte[] data;
		}
		
		private struct ACPI_HSA_INPUT
		{
			public Guid MethodGuid;
			public ulong MethodRevision;
			public ulong MethodNameAsUlong;
			public ulong FunctionIndex;
			public ulong FunctionParameter;
		} 

		//-----dll-import-------------------------------//
		[DllImport("InsydeDCHU.dll")]
		private static extern int GetDCHU_Data_Integer(int command, ref int data);
		[DllImport("InsydeDCHU.dll")]
		public static extern int SetDCHU_Data(int command, byte[] buffer, int length);
		[DllImport("InsydeDCHU.dll")]
		public static extern int GetDCHU_Data_Buffer(int command, ref byte buffer);		
		[DllImport("InsydeDCHU.dll")]
		public static extern int ReadAppSettings(int page, int offset, int length, ref byte buffer);
		[DllImport("InsydeDCHU.dll")]
		public static extern int WriteAppSettings(int page, int offset, int length, ref byte buffer);

		/// <summary>
		/// Returns INVALID_HANDLE_VALUE (-1) on failure. SetLastError lets a parameterless
		/// Win32Exception pick up the error code.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		static extern IntPtr CreateFile(string filename, FileAccess access, FileShare sharing,
		IntPtr SecurityAttributes, FileMode mode, FileOptions options,
		IntPtr template);
		/// <summary>
		/// DeviceIoControl overload whose input is the wait-event struct and whose output is a byte
		/// array. It is used only to register the event.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "DeviceIoControl", SetLastError = true)]
		static extern Int32 DeviceIoControl1(IntPtr hDevice,
		uint dwIoControlCode,
		ref ACPI_HSA_WAIT_EVENT _HSA_WAIT_EVENT,
		Int32 nInBufferSize,
		[Out] byte[] lpOutbuffer,
		uint nOutBufferSize,
		ref uint lpByteReturned,
		IntPtr lpOverlapped);
		/// <summary>
		/// Second overload of the same entry point, taking an integer input and a 64-bit output. It
		/// is used to fetch the notify value.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "DeviceIoControl", SetLastError = true)]
		static extern System.Int32 DeviceIoControl2(IntPtr hDevice,
		uint dwIoControlCode,
		int lpInBuffer,
		Int32 nInBufferSize,
		ref long lpOutbuffer, uint nOutBufferSize,
		ref uint lpByteReturned,
		IntPtr lpOverlapped);
		[DllImport("kernel32.dll", SetLastError = true)] private static extern uint WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds);
		[DllImport("kernel32.dll")][return: MarshalAs(UnmanagedType.Bool)] public static extern bool ResetEvent(IntPtr hEvent);
		[DllImport("kernel32.dll")]static extern void CloseHandle(IntPtr hdl);
		[DllImport("kernel32.dll")][return: MarshalAs(UnmanagedType.Bool)] static extern bool GetHandleInformation(IntPtr hdl, ref System.Int32 lpdwFlags);
		[DllImport("kernel32.dll")]static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

		//--------------------------------------------//

		public static int SetWMI(int command, uint data)
		{
			// This 256-byte array is replaced by the 4 bytes of data, so the native call always
			// gets length 4. A native result of 0, or any exception, returns 0; otherwise the
			// command is logged and 1 is returned.
			byte[] buffer = new byte[256];
			try
			{
				buffer = BitConverter.GetBytes(data);
				if (SetDCHU_Data(command, buffer, buffer.Length) == 0)
					return 0;
				DebugLog.WriteDbgLog2Outlog("DCHU Service, Set WMI=" + command.ToString() + "  Data=" + data.ToString());
			}
			catch
			{
				return 0;
			}
			return 1;
		}

		public static Int32 GetDCHU_Data(Int32 command, ref Int32 data)
		{
			return GetDCHU_Data_Integer(command, ref data);
		}
		public static Int32 SetDCHU_Data(string strData)
		{
			// The parsed number is sent both as the command and as the first four bytes of a
			// 256-byte buffer, with length 4. For "7" the call is SetDCHU_Data(7, {7,0,0,0,...},
			// 4). A non-numeric string throws FormatException to the caller.
			Int32 Command = Convert.ToInt32(strData);
			byte[] DataBuf = new byte[256];
			BitConverter.GetBytes(Command).CopyTo(DataBuf, 0);
			return SetDCHU_Data(Command, DataBuf, sizeof(Int32));
		}
		/// <summary>
		/// Passes buffer by reference, so the native code writes from that byte onward. Callers
		/// must supply enough space, as GetWMIPackage does with 256 bytes.
		/// </summary>
		public static Int32 GetDCHU_Data(Int32 command, ref byte buffer)
		{
			return GetDCHU_Data_Buffer(command, ref buffer);
		}
		// wrap helper functions
		public static Int32 WriteAppSettings(int page, int offset, int length, byte[] buffer)
		{
			// Returns the native status, or 0 when the call throws. That includes a null or empty
			// buffer, where buffer[0] fails.
			Int32 status = 0;
			try
			{
				status = WriteAppSettings(page, offset, length, ref buffer[0]);
			}
			catch
			{
				return 0;
			}
			return status;
		}

		public static byte[] ReadAppSettings(int page, int offset, int length)
		{
			// A length of 0 makes buffer[0] throw; the catch swallows it and an empty array is
			// returned. The native status is discarded, so callers cannot tell a failed read from
			// zero-valued bytes.
			byte[] buffer = new byte[length];
			try
			{
				ReadAppSettings(page, offset, length, ref buffer[0]);
			}
			catch
			{
			}
			return buffer;
		}

		/// <summary>
		/// Page 6 holds tuning values at fixed byte offsets, named by their accessors: 32 saved
		/// flag, 33 PL1, 37 PL2, 41 PL time (float), 49 VR limit, 53-60 and 75-76 core ratios, 61
		/// core voltage, 65 override (float), 69 graphics voltage, 73 voltage mode and 74 VR auto.
		/// </summary>
		public static Int32 GetPowerLimit1CurrentValue()
		{
			byte[] data = new byte[4];
			ReadAppSettings(6, 33, 4, ref data[0]);
			Int32 PL = BitConverter.ToInt32(data, 0);
			return PL;
		}
		public static float GetPowerLimitTimeValue()
		{
			byte[] data = new byte[4];
			ReadAppSettings(6, 41, 4, ref data[0]);
			float PL_Time = BitConverter.ToSingle(data, 0);
			return PL_Time;
		}
		public static Int32 GetPowerLimit2CurrentValue()
		{
			byte[] data = new byte[4];
			ReadAppSettings(6, 37, 4, ref data[0]);
			Int32 PL2 = BitConverter.ToInt32(data, 0);
			return PL2;
		}
		public static Int32 GetCPUVRAuto()
		{
			byte[] data = new byte[4];
			// Only one byte is read into a zeroed 4-byte array, so ToInt32 yields that byte's
			// value, from 0 to 255.
			ReadAppSettings(6, 74, 1, ref data[0]);
			Int32 auto = BitConverter.ToInt32(data, 0);
			return auto;
		}
		public static Int32 GetCPUVRCurrentValue()
		{
			byte[] data = new byte[4];
			ReadAppSettings(6, 49, 4, ref data[0]);
			Int32 VR_Limit = BitConverter.ToInt32(data, 0);
			return VR_Limit;
		}
		public static Int32 GetCPUVoltageOffset()
		{
			byte[] data = new byte[4];
			ReadAppSettings(6, 61, 4, ref data[0]);
			Int32 voltage = BitConverter.ToInt32(data, 0);
			return voltage;
		}
		public static Int32 GetGraphicsVoltage()
		{
			byte[] data = new byte[4];
			ReadAppSettings(6, 69, 4, ref data[0]);
			Int32 voltage = BitConverter.ToInt32(data, 0);
			return voltage;
		}
		public static float GetOverrideCurrentValue()
		{
			byte[] data = new byte[4];
			ReadAppSettings(6, 65, 4, ref data[0]);
			float OF_value = BitConverter.ToSingle(data, 0);
			return OF_value;
		}
		public static Int32 GetCPUCoreRatioCurrentValue(int core)
		{
			byte[] data = new byte[4];
			// Cores 1 to 8 map to offsets 53 to 60, and cores 9 and 10 map to 75 and 76. Any other
			// core skips the read and returns 0.
			switch (core)
			{
				case 1:
					ReadAppSettings(6, 53, 1, ref data[0]);
					break;
				case 2:
					ReadAppSettings(6, 54, 1, ref data[0]);
					break;
				case 3:
					ReadAppSettings(6, 55, 1, ref data[0]);
					break;
				case 4:
					ReadAppSettings(6, 56, 1, ref data[0]);
					break;
				case 5:
					ReadAppSettings(6, 57, 1, ref data[0]);
					break;
				case 6:
					ReadAppSettings(6, 58, 1, ref data[0]);
					break;
				case 7:
					ReadAppSettings(6, 59, 1, ref data[0]);
					break;
				case 8:
					ReadAppSettings(6, 60, 1, ref data[0]);
					break;
				case 9:
					ReadAppSettings(6, 75, 1, ref data[0]);
					break;
				case 10:
					ReadAppSettings(6, 76, 1, ref data[0]);
					break;
			}
			Int32 ratio = BitConverter.ToInt32(data, 0);
			return ratio;
		}
		public static Int32 GetCPUVoltageMode()
		{
			byte[] data = new byte[4];
			ReadAppSettings(6, 73, 1, ref data[0]);
			Int32 mode = BitConverter.ToInt32(data, 0);
			return mode;
		}
		public static void SetCPUVoltageMode(int mode)
		{
			// Only the low byte of mode is written. On little-endian Windows, a mode of 258
			// (0x102) stores 2.
			byte[] data = BitConverter.GetBytes(mode);
			WriteAppSettings(6, 73, 1, ref data[0]);
		}

		public static void SetCoreRatio(int core, int ratio)
		{
			byte[] data = BitConverter.GetBytes(ratio);

			// Uses the same core-to-offset mapping as the getter, and an out-of-range core writes
			// nothing. Only the low byte is stored, so a ratio of 300 (0x12C) becomes 44.
			switch (core)
			{
				case 1:
					WriteAppSettings(6, 53, 1, ref data[0]);
					break;
				case 2:
					WriteAppSettings(6, 54, 1, ref data[0]);
					break;
				case 3:
					WriteAppSettings(6, 55, 1, ref data[0]);
					break;
				case 4:
					WriteAppSettings(6, 56, 1, ref data[0]);
					break;
				case 5:
					WriteAppSettings(6, 57, 1, ref data[0]);
					break;
				case 6:
					WriteAppSettings(6, 58, 1, ref data[0]);
					break;
				case 7:
					WriteAppSettings(6, 59, 1, ref data[0]);
					break;
				case 8:
					WriteAppSettings(6, 60, 1, ref data[0]);
					break;
				case 9:
					WriteAppSettings(6, 75, 1, ref data[0]);
					break;
				case 10:
					WriteAppSettings(6, 76, 1, ref data[0]);
					break;
			}
		}
		public static void SetIsSavedFlag(int v)
		{
			byte[] data = BitConverter.GetBytes(v);
			// Writes the low byte of v at page 6 offset 32, just before the four PL1 bytes at 33.
			WriteAppSettings(6, 32, 1, ref data[0]);
		}
		public static void SetPowerLimit1CurrentValue(int PL1)
		{
			byte[] data = BitConverter.GetBytes(PL1);
			WriteAppSettings(6, 33, 4, ref data[0]);
		}
		public static void SetPowerLimitTimeCurrentValue(float PL_Time)
		{
			// Stores the IEEE single-precision bytes, which GetPowerLimitTimeValue reads back from
			// the same offset 41.
			byte[] data = BitConverter.GetBytes(PL_Time);
			WriteAppSettings(6, 41, 4, ref data[0]);
		}
		public static void SetPowerLimit2CurrentValue(int PL2)
		{
			byte[] data = BitConverter.GetBytes(PL2);
			WriteAppSettings(6, 37, 4, ref data[0]);
		}
		public static void SetCPUVR(int VR_Limit)
		{
			byte[] data = BitConverter.GetBytes(VR_Limit);
			WriteAppSettings(6, 49, 4, ref data[0]);
		}
		public static void SetCoreVoltage(int voltage)
		{
			byte[] data = BitConverter.GetBytes(voltage);
			WriteAppSettings(6, 61, 4, ref data[0]);
		}
		public static void SetGraphicsVoltage(int voltage)
		{
			byte[] data = BitConverter.GetBytes(voltage);
			WriteAppSettings(6, 69, 4, ref data[0]);
		}

		/// <summary>
		/// Get WMI package
		/// </summary>
		/// <param name="command">WMI command</param> 
		/// <returns>Result of GetWMI</returns>
		public static byte[] GetWMIPackage(int command)
		{
			// The native call fills from buffer[0] onward with no length argument, so the array's
			// 256 bytes are all the room it gets. Exceptions are swallowed and the buffer is
			// returned as is.
			byte[] buffer = new byte[256];
			try
			{
				GetDCHU_Data_Buffer(command, ref buffer[0]);
			}
			catch
			{
			}
			return buffer;
		}

		/// <summary>
		/// Setting BackgroundWorker behavior 
		/// Do 'DoEventWork' while service running
		/// </summary>
		private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
		{
			// Sets e.Cancel when cancellation was already requested at start. DoEventWork is
			// entered either way.
			if (backgroundWorker1.CancellationPending)
				e.Cancel = true;
			BackgroundWorker worker = sender as BackgroundWorker;
			DoEventWork(worker, e);
		}

		/// <summary>
		/// Wait for ACPI BIOS events and raise each notify value
		/// </summary>
		private void DoEventWork(BackgroundWorker worker, DoWorkEventArgs e)
		{
			UInt32 RetLen = 0;
			UInt32 ByteReturned = 0;
			// Opens the ACPI bridge device by a fixed interface path, read-write and without
			// sharing. A failure throws before the try block, so the finally block does not run
			// and no status byte is written.
			IntPtr Handle = CreateFile(@"\\?\ACPI#CLV0001#1#{86994c74-ad43-4812-b7e7-0c420b5c5fd7}", FileAccess.ReadWrite, FileShare.None, IntPtr.Zero, FileMode.Open, FileOptions.None, IntPtr.Zero);
			if (Handle == ((IntPtr)(-1))) throw new System.ComponentModel.Win32Exception();
			try
			{
				// Writes 1 to page 1 offset 12 before waiting; the finally block writes 0 when the
				// loop ends.
				SetArg001_bySendStatus(1);

				//---Wait event to trigger=====================================================
				deviceData = new DEVICE_DATA();
				deviceData.Waiting = false;
				deviceData.HsaEvent = (IntPtr)0;
				deviceData.NotifyValue = 0;
				// The event is manual-reset, initially unsignalled and unnamed. It stays signalled
				// until ResetEvent, which is why the loop resets it after every wake.
				HsaWaitEvent.HsaEvent = CreateEvent((IntPtr)0, true, false, null);

				// Set Wait Event
				Int32 status = DeviceIoControl1(Handle, IOCTL_ACPIBIOS_WAIT_EVENT, ref HsaWaitEvent, Marshal.SizeOf(typeof(ACPI_HSA_WAIT_EVENT)), null, RetLen, ref ByteReturned, IntPtr.Zero);
				// The event is registered once with the device. A zero return from DeviceIoControl
				// means failure and ends the worker through the finally block.
				if (status == 0) throw new System.ComponentModel.Win32Exception();

				// The loop has no exit condition. It ends only when an exception propagates, which
				// then runs the finally cleanup.
				while (true)
				{
					WaitForSingleObject(HsaWaitEvent.HsaEvent, INFINITE);
					// Without this reset, the manual-reset event would stay signalled and the next
					// wait would return at once, repeating the same notification.
					ResetEvent(HsaWaitEvent.HsaEvent);

					Int64 Arg001 = 0;
					// Asks the device for the pending notify value into an 8-byte Int64, with no
					// input buffer. The value goes to the console, to the event log as "Arg001^"
					// plus the number, and to every subscriber.
					status = DeviceIoControl2(Handle, IOCTL_ACPIBIOS_GET_NOTIFY_VALUE, 0, 0, ref Arg001, 8, ref ByteReturned, IntPtr.Zero);
					Console.WriteLine(Arg001);
					DebugLog.WriteDbgLog2Outlog("Arg001^" + Arg001.ToString());
					OnRaiseCustomEvent(new CustomEventArgs(Arg001.ToString()));
				}
			}
			finally
			{
				// Cleanup order: the event handle, then the device handle, then the status byte is
				// cleared to 0.
				CloseHandle(HsaWaitEvent.HsaEvent);
				CloseHandle(Handle);
				SetArg001_bySendStatus(0);
			}
		}

		public void SetArg001_bySendStatus(int status)
		{
			byte[] data = BitConverter.GetBytes(status);
			// Writes the low byte of status at page 1 offset 12. It logs "dchu^110" for 1 and
			// "dchu^111" for any other value.
			DCHU.WriteAppSettings(1, 12, 1, ref data[0]);
			if (status == 1)
			DebugLog.WriteDbgLog2Outlog("dchu^110");
			else
				DebugLog.WriteDbgLog2Outlog("dchu^111");
		}
	}

	/// <summary>
	/// Helpers that check for, and write to, the service's custom event logs.
	/// </summary>
	class DebugLog
	{
		public static bool IsOutLogSourceExist()
		{
			return EventLog.Exists("OutLog");
		}
		public static bool IsPowerBiosServerLogSourceExist()
		{
			return EventLog.Exists("PowerBiosServerLog");
		}
		public static bool WriteDbgLog2Outlog(string log)
		{
			// Writes only when both the OutLog and PowerBiosServerLog logs exist, and returns
			// false otherwise. The entry goes into OutLog under the PowerBIOSServer_Out source.
			if (!EventLog.Exists("OutLog") || !EventLog.Exists("PowerBiosServerLog"))
			{
				return false;
			}
			else
			{
				using (EventLog eventLog = new System.Diagnostics.EventLog())
				{
					eventLog.Source = "PowerBIOSServer_Out";
					eventLog.Log = "OutLog";
					eventLog.WriteEntry(log);
				}
				return true;
			}
		}

	}
}
