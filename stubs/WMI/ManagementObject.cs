// Stand-in for System.Management's ManagementObject (WMI; Mono's System.Management throws
// NotImplementedException), with only the members KillerLU calls, for the class Win32_Service:
// new ManagementObject("Win32_Service.Name=\"NAME\""), InvokeMethod("ChangeStartMode", {mode}),
// InvokeMethod("StartService", null), Dispose(). The service is the registry key
// HKLM\SYSTEM\CurrentControlSet\Services\NAME (Mono's registry): ChangeStartMode writes its "Start"
// (Boot 0 .. Disabled 4), StartService its "State". A missing service throws ManagementException
// "Not found" as WMI does; the methods return 0, done.
using System;
using Microsoft.Win32;

namespace System.Management
{
    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message) { }
    }

    public class ManagementObject : IDisposable
    {
        static readonly string[] StartModes = { "Boot", "System", "Automatic", "Manual", "Disabled" };
        readonly string path;

        public ManagementObject(string path)
        {
            this.path = path;
        }

        public object InvokeMethod(string methodName, object[] args)
        {
            string name = path.Substring("Win32_Service.Name=\"".Length).TrimEnd('"');
            using (RegistryKey service = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + name, true))
            {
                if (service == null)
                    throw new ManagementException("Not found ");
                if (methodName == "ChangeStartMode")
                    service.SetValue("Start", Array.IndexOf(StartModes, args[0]), RegistryValueKind.DWord);
                if (methodName == "StartService")
                    service.SetValue("State", "Running");
                return 0u;
            }
        }

        // A registry write starts Mono's save timer; a program that ends while the timer's thread is still
        // sorting its list crashes (a Mono runtime race), so the timer is given a moment to settle first.
        public void Dispose()
        {
            System.Threading.Thread.Sleep(50);
        }
    }
}
