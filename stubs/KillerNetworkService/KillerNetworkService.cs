// Stand-in for KillerNetworkService.exe, the network service of the Killer driver package, with only
// what KillerLU runs: "-service" registers it as the service "Killer Network Service", i.e. writes the key
// HKLM\SYSTEM\CurrentControlSet\Services\Killer Network Service (Mono's registry, under $MONO_REGISTRY_PATH)
// with ImagePath = this program, start mode Manual (3) unless one is set, and state Stopped unless it runs.
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;

static class KillerNetworkService
{
    static int Main(string[] args)
    {
        if (!args.Contains("-service"))
            return 1;
        using (RegistryKey service = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\Killer Network Service"))
        {
            service.SetValue("ImagePath", Assembly.GetEntryAssembly().Location);
            service.SetValue("Start", service.GetValue("Start", 3), RegistryValueKind.DWord);
            service.SetValue("State", service.GetValue("State", "Stopped"));
        }
        return 0;
    }
}
