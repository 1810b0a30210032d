// Stand-in for sc.exe, the Windows service control tool, with only the commands KillerLU runs:
// "stop NAME" and "delete NAME". A service is its key HKLM\SYSTEM\CurrentControlSet\Services\NAME
// in the registry (Mono's, under $MONO_REGISTRY_PATH), its state the key's value "State".
// Like sc.exe it prints its result on standard output and exits with the Windows error code.
using System;
using Microsoft.Win32;

static class Sc
{
    const string Services = @"SYSTEM\CurrentControlSet\Services";

    static int Main(string[] args)
    {
        if (args.Length != 2 || (args[0] != "stop" && args[0] != "delete"))
        {
            Console.WriteLine("[SC] Unknown command: {0}", string.Join(" ", args));
            return 1;
        }
        using (RegistryKey services = Registry.LocalMachine.CreateSubKey(Services))
        using (RegistryKey service = services.OpenSubKey(args[1], true))
        {
            if (service == null)
                return Fail("OpenService", 1060, "The specified service does not exist as an installed service.");
            if (args[0] == "delete")
            {
                services.DeleteSubKeyTree(args[1]);
                Console.WriteLine("[SC] DeleteService SUCCESS");
                return 0;
            }
            if ((string)service.GetValue("State", "Stopped") != "Running")
                return Fail("ControlService", 1062, "The service has not been started.");
            service.SetValue("State", "Stopped");
            Console.WriteLine();
            Console.WriteLine("SERVICE_NAME: {0}", args[1]);
            Console.WriteLine("        STATE              : 1  STOPPED");
            return 0;
        }
    }

    static int Fail(string call, int code, string message)
    {
        Console.WriteLine("[SC] {0} FAILED {1}:", call, code);
        Console.WriteLine();
        Console.WriteLine(message);
        return code;
    }
}
