/*
 * Wraps a native settings library and an ACPI device driver. Static helpers move fixed-size values
 * into and out of numbered settings pages through ReadAppSettings and WriteAppSettings, converting
 * them with BitConverter, and each value's getter and setter share one page and offset. Creating
 * an instance starts a background worker that opens the ACPI device, registers an event with it,
 * then loops waiting for notifications and raises RaiseCustomEvent with each notify value. While
 * that loop runs, byte 12 of page 1 holds 1, and it is written back to 0 when the loop exits.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace InstallRyzenMasterSDK
{
    public class DCHU
    {
        /// <summary>
        /// Raised on the background worker's thread, not the subscriber's, once per driver
        /// notification; Message holds the notify value in decimal.
        /// </summary>
        public event EventHandler<CustomEventArgs> RaiseCustomEvent;

        public virtual void OnRaiseCustomEvent(CustomEventArgs e)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot turn the call into a null dereference.
            EventHandler<CustomEventArgs> handler = RaiseCustomEvent;

            // Event will be null if there are no subscribers
            if (handler != null)
            {
                // Use the () operator to raise the event.
                handler(this, e);
            }

        }

        private const uint CTLCODE = 0xDAF52480;

        /// <summary>
        /// Started by the constructor; its DoWork handler runs the notification loop until a call
        /// inside that loop throws.
        /// </summary>
        public readonly BackgroundWorker backgroundWorker1 = new BackgroundWorker();

        [DllImport("InsydeDCHU.dll")]
        static extern int GetDCHU_Data_Integer(int command, ref int data);

        [DllImport("InsydeDCHU.dll")]
        public static extern int SetDCHU_Data(int command, byte[] buffer, int length);

        [DllImport("InsydeDCHU.dll")]
        public static extern int GetDCHU_Data_Buffer(int command, ref byte buffer);

        /// <summary>
        /// The native calls take a ref to the first byte of a buffer; the wrappers below pass
        /// element 0 of a managed array, so the library reads or writes length bytes starting there
        /// and the array must be at least that long.
        /// </summary>
        [DllImport("InsydeDCHU.dll")]
        public static extern int ReadAppSettings(int page, int offset, int length, ref byte buffer);

        [DllImport("InsydeDCHU.dll")]
        public static extern int WriteAppSettings(int page, int offset, int length, ref byte buffer);

        private DEVICE_DATA deviceData;
        /// <summary>
        /// Holds the event handle given to the driver; DoEventWork creates it and closes it in its
        /// finally block.
        /// </summary>
        private ACPI_HSA_WAIT_EVENT HsaWaitEvent;
        /// <summary>
        /// Control codes passed to DeviceIoControl in DoEventWork: WAIT_EVENT registers the event
        /// handle and GET_NOTIFY_VALUE reads the pending value.
        /// </summary>
        private const uint IOCTL_ACPIBIOS_READ_METHOD = 0x00322400;
        private const uint IOCTL_ACPIBIOS_WAIT_EVENT = 0x00322404;
        private const uint IOCTL_ACPIBIOS_GET_NOTIFY_VALUE = 0x00322408;
        /// <summary>
        /// Passed to WaitForSingleObject so the wait has no timeout.
        /// </summary>
        private const uint INFINITE = 0xffffffff;

        private const uint WAIT_ABANDONED = 0x00000080;
        private const uint WAIT_OBJECT_0 = 0x00000000;
        private const uint WAIT_TIMEOUT = 0x00000102;

        /// <summary>
        /// Same GUID as the interface class embedded in the device path opened in DoEventWork.
        /// </summary>
        private static Guid DEVINTERFACE_ACPI_BRIDGE = new Guid("86994c74-ad43-4812-b7e7-0c420b5c5fd7");

        static Guid ACPIBIOS_READ = new Guid("93F224E4-FBDC-4BBF-ADD6-DB71BDC0AFAD");

        static Guid ACPIBIOS_WRITE = new Guid("0B6D7934-1EB5-453E-5825-D945072A45AA");

        // ACPI BIOS event.
        static Guid ACPIBIOS_EVENT = new Guid("6076EF27-160E-4686-35E5-924A50B4DEAA");

        private struct ACPI_HSA_INPUT
        {
            public Guid MethodGuid;
            public ulong MethodRevision;
            public ulong MethodNameAsUlong;
            public ulong FunctionIndex;
            public ulong FunctionParameter;
        }
        /// <summary>
        /// Input buffer for IOCTL_ACPIBIOS_WAIT_EVENT; its marshaled size is sent as nInBufferSize,
        /// and it carries only the event handle that the driver signals.
        /// </summary>
        private struct ACPI_HSA_WAIT_EVENT
        {
            public IntPtr HsaEvent;
        }

        [StructLayout(LayoutKind.Explicit)]
        public struct ACPI_METHOD_ARGUMENT_V1
        {
            [FieldOffset(0)]
            public UInt16 Type;
            [FieldOffset(4)]
            public UInt16 DataLength;
            [FieldOffset(8)]
            public Int64 length;
            [FieldOffset(16)]
            public byte[] data;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Auto)]
        private struct DEVICE_DATA
        {
             public bool HandlesOpen;
             public Int32 DeviceHandle;
             public Char DevicePath;
             public IntPtr HsaEvent;
             public Boolean Waiting;
             public Int32 NotifyValue;
         }

        /// <summary>
        /// Carries one string; DoEventWork fills it with the notify value formatted by
        /// Int64.ToString.
        /// </summary>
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

        #region Proxy
        [DllImport("kernel32.dll", SetLastError = true, CharSet  = CharSet.Auto)]
        static extern IntPtr CreateFile(
            [MarshalAs(UnmanagedType.LPTStr)] 
            string filename,
            [MarshalAs(UnmanagedType.U4)] 
            FileAccess access,
            [MarshalAs(UnmanagedType.U4)] 
            FileShare sharing,
            IntPtr SecurityAttributes,
            [MarshalAs(UnmanagedType.U4)] 
            FileMode mode,
            [MarshalAs(UnmanagedType.U4)] 
            FileOptions options,
            IntPtr template);

        /// <summary>
        /// DeviceIoControl bound with the wait-event struct as input, used to register the event;
        /// the output buffer is passed as null with size 0.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "DeviceIoControl", SetLastError = true)]
        static extern int DeviceIoControl1(
            IntPtr hDevice,
            UInt32 dwIoControlCode,
            ref ACPI_HSA_WAIT_EVENT _HSA_WAIT_EVENT,
            Int32 nInBufferSize,
            byte[] lpOutbuffer,
            uint nOutBufferSize,
            ref uint lpByteReturned,
            IntPtr lpOverlapped);


        /// <summary>
        /// DeviceIoControl bound with no input (0 and size 0) and an Int64 output, used to read an
        /// 8-byte notify value.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "DeviceIoControl", SetLastError = true)]
        static extern Int32 DeviceIoControl2(
            IntPtr hDevice,
            UInt32 dwIoControlCode,
            Int32 lpInBuffer,
            Int32 nInBufferSize,
            ref Int64 lpOutbuffer,
            uint nOutBufferSize,
            ref uint lpByteReturned,
            IntPtr lpOverlapped);


        // HANDLE hHandle,
        // DWORD dwMilliseconds
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern UInt32 WaitForSingleObject(
            IntPtr hHandle,
            UInt32 dwMilliseconds);

        // HANDLE hEvent
        [DllImport("kernel32.dll")]
        public static extern bool ResetEvent(
            IntPtr hEvent);

        // HANDLE hdl
        [DllImport("kernel32.dll")]
        static extern void CloseHandle(IntPtr hdl);

        // HANDLE hdl
        // LPDWORD lpdwFlags
        [DllImport("kernel32.dll")]
        static extern bool GetHandleInformation(IntPtr hdl,
           ref Int32 lpdwFlags);

        // LPSECURITY_ATTRIBUTES lpEventAttributes
        // BOOL bManualReset
        // BOOL bInitialState
        // LPCWSTR lpName
        [DllImport("kernel32.dll")]
        static extern IntPtr CreateEvent(
            IntPtr lpEventAttributes,
            bool bManualReset,
            bool bInitialState,
            string lpName);
        #endregion

        /// <summary>
        /// Starts the background loop immediately, so handlers added to RaiseCustomEvent after
        /// construction can miss notifications that arrive first.
        /// </summary>
        public DCHU()
        {
            backgroundWorker1.DoWork += new DoWorkEventHandler(backgroundWorker1_DoWork);
            backgroundWorker1.RunWorkerAsync();

        }

        /// <summary>
        /// Sends data as its four machine-order bytes under command. Returns 0 when the native call
        /// reports 0 or any exception is thrown, such as the library failing to load, and 1 after
        /// logging otherwise; for example SetWMI(5, 1) sends bytes 01 00 00 00 on a little-endian
        /// machine.
        /// </summary>
        public static int SetWMI(int command, UInt32 data)
        {
            Byte[] byteData = new byte[256];
            try
            {
                // The 256-byte array is replaced here, so the length sent is always 4.
                byteData = BitConverter.GetBytes(data);
                if (SetDCHU_Data(command, byteData, byteData.Length) == 0)
                    return 0;
                DebugLog.WriteDbgLog2Outlog("DCHU Service, Set WMI=" + command.ToString() + "  Data=" + data.ToString());
            }
            catch
            {
                return 0;
            }
            return 1;
        }

        public static int GetDCHU_Data(int command, ref int data)
        {
            return GetDCHU_Data_Integer(command, ref data);
        }

        /// <summary>
        /// Parses strData as a decimal integer and uses it both as the command and as the payload's
        /// first four bytes; for example "7" sends command 7 with bytes 07 00 00 00 and length 4. A
        /// non-numeric string throws FormatException, which is not caught.
        /// </summary>
        public static int SetDCHU_Data(string strData)
        {
            Int32 command = Convert.ToInt32(strData);
            byte[] data = new byte[256];
            BitConverter.GetBytes(command).CopyTo(data, 0);
            return SetDCHU_Data(command, data, sizeof(Int32));
        }

        public static int GetDCHU_Data(int command, ref byte buffer)
        {
            return GetDCHU_Data_Buffer(command, ref buffer);
        }

        /// <summary>
        /// Any exception, including IndexOutOfRangeException from an empty buffer, returns 0;
        /// otherwise the native status is returned. The caller must supply at least length bytes.
        /// </summary>
        public static int WriteAppSettings(int page, int offset, int length, byte[] buffer)
        {
            int status;
            try
            {

                status = WriteAppSettings(page, offset, length, ref buffer[0]);
            }
            catch
            { return 0; }
            return status;
        }

        /// <summary>
        /// Returns a new array of length bytes. The native status is ignored and exceptions are
        /// swallowed, so a failed read returns zeros that look the same as stored zeros; length 0
        /// makes ret[0] throw, and an empty array comes back.
        /// </summary>
        public static byte[] ReadAppSettings(int page, int offset, int length)
        {
            byte[] ret = new byte[length];
            try
            {
                ReadAppSettings(page, offset, length, ref ret[0]);

            }
            catch
            {
            }
            return ret;
        }

        /// <summary>
        /// The getters below call the native ReadAppSettings directly rather than the wrapper, so a
        /// load failure reaches the caller and the native status is ignored. Page 6 layout used by
        /// this class: 32 one byte, 33, 37, 41, 49, 61, 65 and 69 four bytes each, 53 to 60 and 75
        /// to 76 one byte per core, 73 and 74 one byte each.
        /// </summary>
        public static int GetPowerLimit1CurrentValue()
        {
            byte[] ret = new byte[4];
            ReadAppSettings(6, 33, 4, ref ret[0]);
            int value = BitConverter.ToInt32(ret, 0);
            return value;
        }

        /// <summary>
        /// Reads the four bytes at 41 that SetPowerLimitTimeCurrentValue writes, decoded as an IEEE
        /// single.
        /// </summary>
        public static float GetPowerLimitTimeValue()
        {
            byte[] ret = new byte[4];
            ReadAppSettings(6, 41, 4, ref ret[0]);
            float value = BitConverter.ToSingle(ret, 0);
            return value;
        }

        public static int GetPowerLimit2CurrentValue()
        {
            byte[] ret = new byte[4];
            ReadAppSettings(6, 37, 4, ref ret[0]);
            int value = BitConverter.ToInt32(ret, 0);
            return value;
        }

        /// <summary>
        /// Only one byte is read into a zeroed 4-byte buffer, so on a little-endian machine the
        /// result is that byte's value, 0 to 255.
        /// </summary>
        public static int GetCPUVRAuto()
        {
            byte[] ret = new byte[4];
            ReadAppSettings(6, 74, 1, ref ret[0]);
            int value = BitConverter.ToInt32(ret, 0);
            return value;
        }

        public static int GetCPUVRCurrentValue()
        {
            byte[] ret = new byte[4];
            ReadAppSettings(6, 49, 4, ref ret[0]);
            int value = BitConverter.ToInt32(ret, 0);
            return value;
        }

        public static int GetCPUVoltageOffset()
        {
            byte[] ret = new byte[4];
            ReadAppSettings(6, 61, 4, ref ret[0]);
            int value = BitConverter.ToInt32(ret, 0);
            return value;
        }

        public static int GetGraphicsVoltage()
        {
            byte[] ret = new byte[4];
            ReadAppSettings(6, 69, 4, ref ret[0]);
            int value = BitConverter.ToInt32(ret, 0);
            return value;
        }

        public static float GetOverrideCurrentValue()
        {
            byte[] ret = new byte[4];
            ReadAppSettings(6, 65, 4, ref ret[0]);
            float value = BitConverter.ToSingle(ret, 0);
            return value;
        }



        /// <summary>
        /// Cores 1 to 8 map to offsets 53 to 60, and cores 9 and 10 map to 75 and 76; for example
        /// core 9 reads offset 75. Any other core number reads nothing and returns 0. As in
        /// GetCPUVRAuto, one byte is read, so the result is 0 to 255.
        /// </summary>
        public static int GetCPUCoreRatioCurrentValue(int core)
        {
            byte[] ret = new byte[4];

            switch (core)
            {
                case 1:
                    ReadAppSettings(6, 53, 1, ref ret[0]);
                    break;
                case 2:
                    ReadAppSettings(6, 54, 1, ref ret[0]);
                    break;
                case 3:
                    ReadAppSettings(6, 55, 1, ref ret[0]);
                    break;
                case 4:
                    ReadAppSettings(6, 56, 1, ref ret[0]);
                    break;
                case 5:
                    ReadAppSettings(6, 57, 1, ref ret[0]);
                    break;
                case 6:
                    ReadAppSettings(6, 58, 1, ref ret[0]);
                    break;
                case 7:
                    ReadAppSettings(6, 59, 1, ref ret[0]);
                    break;
                case 8:
                    ReadAppSettings(6, 60, 1, ref ret[0]);
                    break;
                case 9:
                    ReadAppSettings(6, 75, 1, ref ret[0]);
                    break;
                case 10:
                    ReadAppSettings(6, 76, 1, ref ret[0]);
                    break;

               
            }

            int value = BitConverter.ToInt32(ret, 0);
            return value;
        }

        /// <summary>
        /// Single byte at offset 73, shared with SetCPUVoltageMode; the result is 0 to 255.
        /// </summary>
        public static int GetCPUVoltageMode()
        {
            byte[] ret = new byte[4];
            ReadAppSettings(6, 73, 1, ref ret[0]);
            int value = BitConverter.ToInt32(ret, 0);
            return value;
        }

        /// <summary>
        /// The setters below call the native WriteAppSettings directly, ignore its status, and pass
        /// the first bytes of BitConverter.GetBytes, which on a little-endian machine are the
        /// low-order bytes. One-byte fields keep only the low byte, so mode 256 is stored as 0.
        /// </summary>
        public static void SetCPUVoltageMode(int mode)
        {
            byte[] byteData;
            byteData = BitConverter.GetBytes(mode);
            WriteAppSettings(6, 73, 1, ref byteData[0]);
            return;
        }

        /// <summary>
        /// Uses the same core-to-offset mapping as GetCPUCoreRatioCurrentValue; a core outside 1 to
        /// 10 writes nothing. Only the low byte of ratio is stored, so 300 (0x12C) becomes 44
        /// (0x2C).
        /// </summary>
        public static void SetCoreRatio(int core, int ratio)
        {
            byte[] byteData;
            byteData = BitConverter.GetBytes(ratio);

            switch (core)
            {
                case 1:
                    WriteAppSettings(6, 53, 1, ref byteData[0]);
                    break;
                case 2:
                    WriteAppSettings(6, 54, 1, ref byteData[0]);
                    break;
                case 3:
                    WriteAppSettings(6, 55, 1, ref byteData[0]);
                    break;
                case 4:
                    WriteAppSettings(6, 56, 1, ref byteData[0]);
                    break;
                case 5:
                    WriteAppSettings(6, 57, 1, ref byteData[0]);
                    break;
                case 6:
                    WriteAppSettings(6, 58, 1, ref byteData[0]);
                    break;
                case 7:
                    WriteAppSettings(6, 59, 1, ref byteData[0]);
                    break;
                case 8:
                    WriteAppSettings(6, 60, 1, ref byteData[0]);
                    break;
                case 9:
                    WriteAppSettings(6, 75, 1, ref byteData[0]);
                    break;
                case 10:
                    WriteAppSettings(6, 76, 1, ref byteData[0]);
                    break;




            }

            return;
        }

        /// <summary>
        /// Writes one byte at offset 32, just before the four-byte field that starts at 33.
        /// </summary>
        public static void SetIsSavedFlag(int v)
        {
            byte[] byteData;
            byteData = BitConverter.GetBytes(v);
            WriteAppSettings(6, 32, 1, ref byteData[0]);

            return;
        }

        /// <summary>
        /// Writes all four bytes at offsets 33 to 36, the range GetPowerLimit1CurrentValue reads;
        /// the next field starts at 37.
        /// </summary>
        public static void SetPowerLimit1CurrentValue(int PL1)
        {
            byte[] byteData;
            byteData = BitConverter.GetBytes(PL1);

            WriteAppSettings(6, 33, 4, ref byteData[0]);


            return;
        }

        /// <summary>
        /// Stores the float's IEEE bits at 41 to 44 for GetPowerLimitTimeValue to decode; for
        /// example 28.0f is stored as bytes 00 00 E0 41.
        /// </summary>
        public static void SetPowerLimitTimeCurrentValue(float PL_Time)
        {
            byte[] byteData;
            byteData = BitConverter.GetBytes(PL_Time);
            WriteAppSettings(6, 41, 4, ref byteData[0]);

            return;
        }

        public static void SetPowerLimit2CurrentValue(int PL2)
        {
            byte[] byteData;
            byteData = BitConverter.GetBytes(PL2);
            WriteAppSettings(6, 37, 4, ref byteData[0]);


            return;
        }

        public static void SetCPUVR(int VR_Limit)
        {
            byte[] byteData;
            byteData = BitConverter.GetBytes(VR_Limit);
            WriteAppSettings(6, 49, 4, ref byteData[0]);


            return;
        }

        /// <summary>
        /// Writes offset 61, which GetCPUVoltageOffset reads back as a signed 32-bit integer, so a
        /// negative value round-trips.
        /// </summary>
        public static void SetCoreVoltage(int voltage)
        {
            byte[] byteData;
            byteData = BitConverter.GetBytes(voltage);
            WriteAppSettings(6, 61, 4, ref byteData[0]);


            return;
        }

        /// <summary>
        /// Writes the four bytes at 69 that GetGraphicsVoltage reads.
        /// </summary>
        public static void SetGraphicsVoltage(int voltage)
        {
            byte[] byteData;
            byteData = BitConverter.GetBytes(voltage);
            WriteAppSettings(6, 69, 4, ref byteData[0]);

            return;
        }

        /// <summary>
        /// Returns a 256-byte array whether or not the call succeeds; the native status is ignored
        /// and exceptions are swallowed, so a failed call yields zeros. The native side may write
        /// at most 256 bytes into it.
        /// </summary>
        public static byte[] GetWMIPackage(int command)
        {
            byte[] buffer = new byte[256];
            try
            {
                GetDCHU_Data_Buffer(command, ref buffer[0]);
            }
            catch
            { }
            return buffer;
        }


        /// <summary>
        /// The cancellation check happens once, before the loop starts; DoEventWork never looks at
        /// CancellationPending, so cancelling later does not stop it.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (backgroundWorker1.CancellationPending) e.Cancel = true;

            BackgroundWorker worker = (BackgroundWorker)sender;
            DoEventWork(worker, e);

        }



        /// <summary>
        /// Opens the ACPI device, marks the session active in page 1, registers a manual-reset
        /// event with the driver, then blocks on it, reading and publishing one 8-byte notify value
        /// per signal. It leaves only through an exception; the finally block then closes both
        /// handles and writes 0 back.
        /// </summary>
        private void DoEventWork(BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e)
        {
            UInt32 ret_size = 0;
            uint BytesReturned = 0;


            // The path joins the device instance with the same interface GUID as
            // DEVINTERFACE_ACPI_BRIDGE.
            IntPtr hHandle = CreateFile("\\\\?\\ACPI#CLV0001#1#{86994c74-ad43-4812-b7e7-0c420b5c5fd7}",
                FileAccess.ReadWrite,
                FileShare.None,
                IntPtr.Zero,
                FileMode.Open,
                FileOptions.None,
                IntPtr.Zero);

            // Throws before the try block, so on this path no handles need closing and the page 1
            // status is never set.
            if (hHandle == new IntPtr(-1)) // INVALID_HANDLE_VALUE is -1
                throw new Win32Exception();

            try
            {
                // Written before the driver wait is registered; the finally block writes 0, so the
                // byte reads 1 only while this method is inside its try block.
                SetArg001_bySendStatus(1);

                deviceData = new DEVICE_DATA();
                deviceData.Waiting = false;
                deviceData.HsaEvent = IntPtr.Zero;
                deviceData.NotifyValue = 0;

                // Manual-reset and initially unsignaled: once the driver sets it, it stays set
                // until ResetEvent clears it.
                HsaWaitEvent.HsaEvent = CreateEvent(IntPtr.Zero, true, false, null);

                // Hands the event handle to the driver; a zero return throws, which still runs the
                // finally block.
                if (DeviceIoControl1(hHandle, IOCTL_ACPIBIOS_WAIT_EVENT, ref HsaWaitEvent,
                                    Marshal.SizeOf(typeof(ACPI_HSA_WAIT_EVENT)), null,
                                   ret_size, ref BytesReturned, IntPtr.Zero) == 0)
                    throw new Win32Exception();

                // There is no exit condition; the loop ends only when a call inside throws,
                // including a subscriber's handler, since handlers run on this thread.
                while (true)
                {
                    // Blocks without a timeout until the driver signals. The reset that follows is
                    // needed because a manual-reset event stays signaled, and without it every
                    // later wait would return at once.
                    WaitForSingleObject(HsaWaitEvent.HsaEvent, INFINITE);
                    // 直到接收到資料再往下執行
                    ResetEvent(HsaWaitEvent.HsaEvent);

                    // GET_NOTIFY_VALUE 回應判斷

                    Int64 Arg001 = 0;
                    // Reads the 8-byte notify value into Arg001; the return code is not checked,
                    // so Arg001 stays 0 if the call writes nothing.
                    int ret = DeviceIoControl2(hHandle, IOCTL_ACPIBIOS_GET_NOTIFY_VALUE, 0, 0,
                                              ref Arg001,
                                              8, ref BytesReturned, IntPtr.Zero);
                    Console.WriteLine(Arg001);
                    DebugLog.WriteDbgLog2Outlog("Arg001^" + Arg001.ToString());
                    // Subscribers run synchronously on this worker thread, and the next wait
                    // begins only after they return.
                    OnRaiseCustomEvent(new CustomEventArgs(Arg001.ToString()));

                }
            }
            finally {
                // make sure HANDLE is always closed
               CloseHandle(HsaWaitEvent.HsaEvent);
               CloseHandle(hHandle);
               // Runs after both handles are closed, whichever call made the loop throw.
               SetArg001_bySendStatus(0);
           }
        }


        /// <summary>
        /// Writes the low byte of status to page 1 offset 12 without checking the native result,
        /// then logs one fixed marker for status 1 and another for any other value.
        /// </summary>
        public void SetArg001_bySendStatus(int status)
        {
            byte[] byteData;
            byteData = BitConverter.GetBytes(status);
            WriteAppSettings(1, 12, 1, ref byteData[0]);

            if(status == 1)
              DebugLog.WriteDbgLog2Outlog("dchu^110");
            else
              DebugLog.WriteDbgLog2Outlog("dchu^111");

        }
    }
}
