// Stand-in for System.ServiceProcess.ServiceController (Mono's throws NotImplementedException off Windows),
// with only the members InstallRyzenMasterSDK calls. As on Windows, a service or driver is the registry key
// HKLM\SYSTEM\CurrentControlSet\Services\NAME (here Mono's registry, under $MONO_REGISTRY_PATH); its value
// "Type" tells a driver (1 kernel, 2 file system, 8 recognizer) from a service, and its state is the value
// "State" ("Running", "Stopped", ...; Stopped when missing), as stubs/sc keeps it.
using System.Linq;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus { Stopped = 1, StartPending, StopPending, Running, ContinuePending, PausePending, Paused }

    public class ServiceController
    {
        const string Services = @"SYSTEM\CurrentControlSet\Services";
        const int SERVICE_DRIVER = 0x0B;

        public string ServiceName { get; }
        public ServiceControllerStatus Status { get; }

        ServiceController(string name, ServiceControllerStatus status)
        {
            ServiceName = name;
            Status = status;
        }

        public static ServiceController[] GetDevices()
        {
            using (RegistryKey services = Registry.LocalMachine.OpenSubKey(Services))
            {
                if (services == null)
                    return new ServiceController[0];
                return services.GetSubKeyNames().Select(name =>
                {
                    using (RegistryKey service = services.OpenSubKey(name))
                        return (Convert.ToInt32(service.GetValue("Type", 0)) & SERVICE_DRIVER) == 0 ? null
                            : new ServiceController(name, (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), (string)service.GetValue("State", "Stopped")));
                }).Where(s => s != null).ToArray();
            }
        }
    }
}
