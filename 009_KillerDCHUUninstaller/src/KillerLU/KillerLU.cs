/*
 * Finds older Killer and Qualcomm Atheros network software registered under the machine's
 * Uninstall registry key, removes it, and then registers and starts the Killer Network Service.
 * Main accepts exactly one switch. -s only prints the matching entries. -u stops and deletes the
 * rfecosvc service and runs the matching uninstallers. -f goes straight to service registration.
 * UninstallWith sets a shared static flag whenever it launches an uninstaller, and Main reads that
 * flag afterwards to decide whether -u also registers the service. An entry matches when its
 * DisplayName contains a listed name and its DisplayVersion is older than 1.7.0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using System.Management;
using System.Diagnostics;

using KillerDCHUUninstaller.PnpUtil;
using Microsoft.Win32;

namespace KillerLU 
{
    class KillerLU
    {
        private const string IS_INSTALLED_REGISTRY_BASE = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string IS_INSTALLED_DISPLAY_NAME = @"DisplayName";
        private const string IS_INSTALLED_DISPLAY_VERSION = @"DisplayVersion";
        /// <summary>
        /// Entries at or above this version are left alone; see IsOlderThanMaximum.
        /// </summary>
        private const string IS_INSTALLED_DISPLAY_VERSION_MAXIMUM = @"1.7.0";
        private const string IS_INSTALLED_UNINSTALL = @"UninstallString";
        /// <summary>
        /// Each entry is matched as a substring of DisplayName, so "Killer Performance" also
        /// matches any longer name that contains it.
        /// </summary>
        static string[] DISPLAY_NAMES_TO_CHECK = new string[] {
            "Qualcomm Atheros 11AC Drivers",
            "Qualcomm Atheros Bandwidth Control Filter Driver",
            "Qualcomm Atheros Killer E220x Drivers",
            "Qualcomm Atheros Killer Network Manager",
            "Qualcomm Atheros Killer Wireless-N Drivers",
            "Killer Wireless-AC Drivers",
            "Killer Wireless-AC 1535 Drivers",
            "Killer Bandwidth Control Filter Driver",
            "Killer E220x Drivers",
            "Killer E240x Drivers",
            "Killer Ethernet Drivers",
            "Killer Network Manager",
            "Killer Wireless-N Drivers",
            "Killer Software Driver Suite",
            "Killer Ethernet Performance",
            "Killer Performance",
            "Killer Wireless Driver"
        };


        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool FreeConsole();

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool AllocConsole();

        private static int Main(string[] args)
        {
            // Anything other than a single -u, -s or -f returns 1 and does nothing. For example,
            // "-u -s" and "-x" are both rejected.
            if ((args.Length == 0 || args.Length > 1) ||
                !((args.Contains("-u") || (args.Contains("-s")) || args.Contains("-f"))))
            {
                return 1;
            }
            if (args[0] == "-s")
            {
                scanInstalls();
            }
            if (args[0] == "-u")
            {
                deleteRFE();
                removeInstalls();
            }
            // After -u this runs only if an uninstaller was launched; after -f it always runs;
            // after -s the flag is still false, so it does not run.
            if (bKillerUninstalled || args[0] == "-f")
            {
                RegisterKNS();
                // The WMI object is bound by service name, so both method calls need a service
                // registered under exactly this name.
                String WmiPathStr = String.Format("Win32_Service.Name=\"{0}\"", "Killer Network Service");
                using (ManagementObject service = new ManagementObject(WmiPathStr))
                {
                    // The start mode is set to Automatic before the service is started; the return
                    // codes of both InvokeMethod calls are not checked.
                    service.InvokeMethod("ChangeStartMode", new object[] { "Automatic" });
                    service.InvokeMethod("StartService", null);
                }
            }

            return 0;
        }

        /// <summary>
        /// Unlike PnpUtil, this uses System32 directly, which WOW64 redirects for a 32-bit process
        /// on 64-bit Windows.
        /// </summary>
        private static string system32Root = Path.GetFullPath(String.Format("{0}\\{1}", Environment.GetEnvironmentVariable("WINDIR"), "system32"));
        private static string sc_exe = Path.GetFullPath(String.Format("{0}\\sc.exe", system32Root));

        //A different path for KNS to make sure that we don't register one of the installs laying around
        private static string KillerDirectory = Path.GetFullPath(String.Format("{0}\\drivers\\CalviVel\\Killer", system32Root));
        private static string KNS = Path.GetFullPath(String.Format("{0}\\KillerNetworkService.exe", KillerDirectory));


        private static void RegisterKNS()
        {
            Process process = new Process
            {
                StartInfo =
                {
                    FileName = KNS,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = false,
                    RedirectStandardError = false,
                    WorkingDirectory = system32Root,
                    Arguments = "-service"
                }
            };
            // A missing executable makes Start throw, and Main does not catch it.
            process.Start();
            process.WaitForExit();
        }

        /// <summary>
        /// sc delete is launched only if sc stop writes output. It reuses the same Process object
        /// with new arguments, and neither command's exit is awaited.
        /// </summary>
        private static void deleteRFE()
        {
            Process process = new Process();
            process.StartInfo.FileName = sc_exe;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = false;
            process.StartInfo.WorkingDirectory = system32Root;
            process.StartInfo.Arguments = "stop rfecosvc";
            process.Start();
            while (!process.StandardOutput.EndOfStream)
            {
                process.StartInfo.Arguments = "delete rfecosvc";
                process.Start();
                while (!process.StandardOutput.EndOfStream)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Set by UninstallWith and read by Main once the uninstall passes are done.
        /// </summary>
        private static bool bKillerUninstalled = false;
        private static void removeInstalls()
        {
            // The first pass uses the native registry view with msiexec-style commands. On 32-bit
            // Windows the 32-bit view is therefore processed twice: once this way and once through
            // cmd after the pause.
            if (!Environment.Is64BitOperatingSystem)
            {
                UninstallWith(RegistryView.Registry32, false);
            }
            else
            {
                UninstallWith(RegistryView.Registry64, false);
            }
            //Wait 4 secs before doing the other view.  this is a half baked fix to try and mitigate a race condition with uninstalls
            Thread.Sleep(4000);
            // The second pass always uses the 32-bit view and runs each full UninstallString
            // through cmd.
            UninstallWith(RegistryView.Registry32, true);
        }
        private static void scanInstalls()
        {
            String output = "";
            // Only the native view is scanned, so on 64-bit Windows entries that exist only in the
            // 32-bit view are not listed here.
            if (!Environment.Is64BitOperatingSystem)
            {
                output += ScanForUninstalls(RegistryView.Registry32);
            }
            else
            {
                output += ScanForUninstalls(RegistryView.Registry64);
            }

            Console.WriteLine("Installs Present: \n {0}", output);
        }
        
        // versions compare by their numbers (1.10 is newer than 1.7); one that is no version, as text
        private static bool IsOlderThanMaximum(string version)
        {
            // "1.6.5" gives true and "1.7.0" gives false. "1.7" parses with no build number, which
            // Version orders below 1.7.0, so it counts as older.
            return Version.TryParse(version, out Version v) ? v < new Version(IS_INSTALLED_DISPLAY_VERSION_MAXIMUM) : version.CompareTo(IS_INSTALLED_DISPLAY_VERSION_MAXIMUM) < 0;
        }

        private static void UninstallWith(RegistryView view, bool removeSuite)
        {
            List<string> listOfDisplayNamesToCheck = new List<string>(DISPLAY_NAMES_TO_CHECK);
            listOfDisplayNamesToCheck.Sort();

            RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
            // Each subkey of Uninstall is one registered product; all keys are opened read-only.
            key = key.OpenSubKey(IS_INSTALLED_REGISTRY_BASE);

            foreach (String subKeyName in key.GetSubKeyNames())
            {
                RegistryKey newKey = key.OpenSubKey(subKeyName);
                if (newKey.GetValueNames().Contains(IS_INSTALLED_DISPLAY_NAME))
                {
                    String displayName = newKey.GetValue(IS_INSTALLED_DISPLAY_NAME).ToString();
                    if (newKey.GetValueNames().Contains(IS_INSTALLED_DISPLAY_VERSION))
                    {
                        String version = newKey.GetValue(IS_INSTALLED_DISPLAY_VERSION).ToString();
                        // String.Contains is ordinal and case-sensitive, so "killer network
                        // manager" does not match.
                        if (listOfDisplayNamesToCheck.Any(l => displayName.Contains(l)) &&
                            IsOlderThanMaximum(version))
                        {
                            Console.WriteLine("Detected \"{0}\" is installed. Cleanup will be performed", displayName);
                            String uninstallKey = newKey.GetValue(IS_INSTALLED_UNINSTALL).ToString();
                            Process process = new Process();
                            ProcessStartInfo startInfo = new ProcessStartInfo();
                            // The "runas" verb with UseShellExecute requests an elevated start.
                            startInfo.Verb = "runas";
                            startInfo.UseShellExecute = true;
                            startInfo.RedirectStandardOutput = false;
                            Console.WriteLine(startInfo.FileName + startInfo.Arguments);
                            if (!removeSuite)
                            {
                                //Too Complicated to try and get proper parsing with strings with quotation marks and spaces
                                //Just grab the GUID (Guess is always the frist one in array)
                                //Process path IS NOT quoted, so we don't need them.
                                startInfo.FileName = uninstallKey.Split(' ')[0];
                                // Replace changes every "/I" in the token to "/X", and any tokens
                                // after the second are dropped.
                                startInfo.Arguments = "/qn " + uninstallKey.Split(' ')[1].Replace("/I", "/X") + " /norestart";
                            }
                            else
                            {
                                startInfo.FileName = "CMD.exe";
                                // The whole UninstallString, with /silent appended, goes to cmd /c
                                // as one quoted argument, so its own quoting and spaces are kept
                                // as written.
                                startInfo.Arguments = "/c \"" + uninstallKey + " /silent \"";
                            }
                            process.StartInfo = startInfo;
                            process.Start();

                            //the msi process spawns a new process before fully exiting, so track it down, only a problem with GUID
                            if (!removeSuite)
                            {
                                process.WaitForInputIdle();
                            }
                            // Set as soon as an uninstaller is started, whatever its exit code
                            // turns out to be.
                            bKillerUninstalled = true;
                            // Each uninstaller is waited on before the next subkey is examined, so
                            // they run one at a time.
                            process.WaitForExit();
                        }
                    }
                }
                newKey.Close();
            }
            key.Close();
        }

        /// <summary>
        /// Matches exactly as UninstallWith does, but only reports. Each hit adds its display name
        /// and the msiexec arguments that the first uninstall pass would use.
        /// </summary>
        private static string ScanForUninstalls(RegistryView view)
        {
            string sOut = "";
            List<string> listOfDisplayNamesToCheck = new List<string>(DISPLAY_NAMES_TO_CHECK);
            listOfDisplayNamesToCheck.Sort();

            RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
            key = key.OpenSubKey(IS_INSTALLED_REGISTRY_BASE);

            foreach (String subKeyName in key.GetSubKeyNames())
            {
                RegistryKey newKey = key.OpenSubKey(subKeyName);
                if (newKey.GetValueNames().Contains(IS_INSTALLED_DISPLAY_NAME))
                {
                    String displayName = newKey.GetValue(IS_INSTALLED_DISPLAY_NAME).ToString();
                    if (newKey.GetValueNames().Contains(IS_INSTALLED_DISPLAY_VERSION))
                    {
                        String version = newKey.GetValue(IS_INSTALLED_DISPLAY_VERSION).ToString();
                        if (listOfDisplayNamesToCheck.Any(l => displayName.Contains(l)) &&
                            IsOlderThanMaximum(version))
                        {
                            string sOutName = newKey.GetValue(IS_INSTALLED_DISPLAY_NAME).ToString();
                            string sOutArgs = newKey.GetValue(IS_INSTALLED_UNINSTALL).ToString();
                            sOut += sOutName + "\n";
                            // For "MsiExec.exe /I{ABC}", this appends "Uninstall Arg:  /qn /X{ABC}
                            // /norestart".
                            sOut += "Uninstall Arg:  /qn " + sOutArgs.Split(' ')[1].Replace("/I", "/X") + " /norestart";
                        }
                    }
                }
                newKey.Close();
            }
            key.Close();
            // An empty string means that no matching entry was found.
            return sOut;
        }
    }
}
