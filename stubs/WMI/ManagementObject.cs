// Stand-in for System.Management's ManagementObject (WMI; Mono's System.Management throws
// NotImplementedException), with only the members KillerLU calls, for the class Win32_Service:
// new ManagementObject("Win32_Service.Name=\"NAME\""), InvokeMethod("ChangeStartMode", {mode}),
// InvokeMethod("StartService", null), Dispose(). The service is the registry key
// HKLM\SYSTEM\CurrentControlSet\Services\NAME (Mono's registry): ChangeStartMode writes its "Start"
// (Boot 0 .. Disabled 4), StartService its "State". A missing service throws ManagementException
// "Not found" as WMI does; the methods return WMI's codes (0 done, 10 already running, 14 disabled, 21 bad mode).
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
            string prefix = "Win32_Service.Name=\"";
            if (!path.StartsWith(prefix) || !path.EndsWith("\""))
                throw new ManagementException("Invalid object path ");
            string name = path.Substring(prefix.Length, path.Length - prefix.Length - 1);
            using (RegistryKey service = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + name, true))
            {
                if (service == null)
                    throw new ManagementException("Not found ");
                if (methodName == "ChangeStartMode")
                {
                    int mode = Array.IndexOf(StartModes, args[0]);
                    if (mode < 0)
                        return 21u;
                    service.SetValue("Start", mode, RegistryValueKind.DWord);
                    return 0u;
                }
                if (methodName == "StartService")
                {
                    if ((int)service.GetValue("Start", 3) == 4)
                        return 14u;
                    if ((string)service.GetValue("State", "Stopped") == "Running")
                        return 10u;
                    service.SetValue("State", "Running");
                    return 0u;
                }
                throw new ManagementException("Invalid method ");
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
