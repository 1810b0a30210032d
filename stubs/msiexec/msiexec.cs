// Stand-in for MsiExec.exe, the Windows Installer, with only what KillerLU runs: "/X{PRODUCT-CODE}"
// (uninstall; /qn, /norestart and other switches change nothing here). Uninstalling a product removes
// its entry HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{PRODUCT-CODE} from the registry
// (Mono's, under $MONO_REGISTRY_PATH). Exit codes as msiexec's: 0, 1605 unknown product, 1639 bad command line.
using System;
using System.Linq;
using Microsoft.Win32;

static class MsiExec
{
    const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

    static int Main(string[] args)
    {
        string product = args.Where(a => a.StartsWith("/X", StringComparison.OrdinalIgnoreCase)).Select(a => a.Substring(2)).FirstOrDefault();
        if (string.IsNullOrEmpty(product))
            return 1639;
        using (RegistryKey products = Registry.LocalMachine.OpenSubKey(Uninstall, true))
        {
            if (products == null || products.OpenSubKey(product) == null)
                return 1605;
            products.DeleteSubKeyTree(product);
            return 0;
        }
    }
}
