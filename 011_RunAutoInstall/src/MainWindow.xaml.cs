/*
 * Runs a one-shot install sequence entirely inside the window constructor, then ends the process.
 * It reads the product ID to decide on a registry change and reads a feature bitmask through DCHU.
 * It turns the bitmask into SupportArray, ten 0/1 flags whose indexes match GetAppName. It then
 * finds .bat files under the working directory and runs the FnKey one plus each one whose flag is
 * set, waiting for each to exit. Finally it launches a URI and may create an empty ini file.
 * GetWMIFlag must fill SupportArray before the loop, and filePaths must be set before
 * GetBatchPath.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Windows.System;
using System.Reflection;
using System.Management.Automation;
using Microsoft.Win32;

namespace RunAutoInstall
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Every .bat path found recursively from the working directory. It stays null until the
        /// constructor fills it, and GetBatchPath needs it set.
        /// </summary>
        static string[] filePaths = null;
        /// <summary>
        /// Holds boxed ints, so Equals(1) is true only for an int 1. Entries are appended in order,
        /// so an entry's index is its meaning.
        /// </summary>
        static System.Collections.ArrayList SupportArray = new System.Collections.ArrayList();

        [DllImport("GetProductdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetProductID_PCI();

        public MainWindow()
        {
            InitializeComponent();

            string Version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            Console.WriteLine("RunAutoInstall Version=" + Version);

            // Four listed IDs get the registry change. Any other ID is only logged in uppercase
            // hex, e.g. 4660 logs as ProductID=0x1234.
            var ProductID = GetProductID_PCI();
            switch (ProductID)
            {
                case 0x7a11:
                    SetPG_DISABLED();
                    break;
                case 0x7a14:
                    SetPG_DISABLED();
                    break;
                case 0x7a21:
                    SetPG_DISABLED();
                    break;
                case 0x7a24:
                    SetPG_DISABLED();
                    break;
                default:
                    Console.WriteLine("ProductID=0x" + ProductID.ToString("X"));
                    break;
            }

            // Wait 3s to avoid fail when connect to WMI
            System.Threading.Thread.Sleep(3000);

            int WMI_Data = 0;
            DCHU.GetDCHU_Data(70, ref WMI_Data);

            // GetWMI returns the raw bitmask for command 16, and GetWMIFlag decodes it into
            // SupportArray.
            GetWMIFlag(16, DCHU.GetWMI(16));

            // The path is relative, so the search depends on the process's current directory
            // rather than the executable's folder.
            filePaths = Directory.GetFiles(@".\", "*.bat", SearchOption.AllDirectories);

            LaunchFile(GetBatchPath("FnKey"));
            System.Threading.Thread.Sleep(2000);

            // Use for loop to execute bat file according to WMI_Data bit
            for (int i = 0; i < SupportArray.Count; i++)
            {
                if (SupportArray[i].Equals(1))
                {
                    LaunchFile(GetBatchPath(GetAppName(i)));
                    System.Threading.Thread.Sleep(2000);
                }
            }

            LaunchFNKey();

            System.Threading.Thread.Sleep(3000);

            // Index 6 holds bit 0x40, the same flag that ran the CPU batch in the loop.
            if (SupportArray[6].Equals(1))
            {
                Console.WriteLine("Create XTU Ini File.");
                CreateXTUIniFile();
            }
            System.Threading.Thread.Sleep(1000);
            Console.WriteLine("Done");

            System.Threading.Thread.Sleep(3000);
            // Environment.ExitCode is 0 unless set elsewhere, and the process ends before the
            // window is ever shown.
            Environment.Exit(Environment.ExitCode);
        }

        private static void GetWMIFlag(int command, int WMI_Data)
        {
            // Only command 16 is decoded. Any other command leaves SupportArray empty, and the
            // later SupportArray[6] read would then throw.
            if (command != 16)
            {
                return;
            }

            if ((WMI_Data & 0x01) == 0x01)
                SupportArray.Add(1);
            else
                SupportArray.Add(0);
            if ((WMI_Data & 0x02) == 0x02)
                SupportArray.Add(1);
            else
                SupportArray.Add(0);
            // Index 2 is always 0. Indexes 3 and 4 come from one test: index 3 is always 0 and
            // index 4 is 1 when bit 0x08 or 0x10 is set. Both map to Keyboard in GetAppName.
            SupportArray.Add(0);
            if ((WMI_Data & 0x08) == 0x08 || ((WMI_Data & 0x10) == 0x10))
            {
                // WhiteLightSingle
                SupportArray.Add(0);
                // GeneralModel
                SupportArray.Add(1);
            }
            else
            {
                // WhiteLightSingle
                SupportArray.Add(0);
                // GeneralModel
                SupportArray.Add(0);
            }
            if ((WMI_Data & 0x20) == 0x20)
                SupportArray.Add(1);
            else
                SupportArray.Add(0);
            if ((WMI_Data & 0x40) == 0x40)
                SupportArray.Add(1);
            else
                SupportArray.Add(0);
            if ((WMI_Data & 0x80) == 0x80)
                SupportArray.Add(1);
            else
                SupportArray.Add(0);
            if ((WMI_Data & 0x100) == 0x100)
                SupportArray.Add(1);
            else
                SupportArray.Add(0);
            if ((WMI_Data & 0x200) == 0x200)
                SupportArray.Add(1);
            else
                SupportArray.Add(0);

            // The cast keeps only the low 8 bits, so bits 0x100 and 0x200 are not written. For
            // example, 0x261 is stored as 0x61.
            byte data = (byte)WMI_Data;
            DCHU.WriteAppSettings(0, 0xfc, 1, ref data);
        }

        private static void CreateXTUIniFile()
        {
            String folderPath = @"C:\ComboKey";
            String fileName = "XTU.ini";
            String filePath = folderPath + @"\" + fileName;
            // An existing file is left untouched. Otherwise the folder is created if needed, then
            // an empty file, whose stream is disposed at once so no handle stays open.
            if (!System.IO.File.Exists(filePath))
            {
                DirectoryInfo di = new DirectoryInfo(folderPath);

                if (!di.Exists)
                {
                    Directory.CreateDirectory(folderPath);
                }
                System.IO.File.Create(filePath).Dispose();
            }
        }

        public static void LaunchFile(string file, string arguments = null)
        {
            Process scriptProc = new System.Diagnostics.Process();
            try
            {
                Console.WriteLine("Launch " + file + " start.");

                // An empty path from GetBatchPath also fails this check, so a missing batch is
                // logged and skipped rather than thrown. The finally block still runs.
                if (!File.Exists(file))
                {
                    Console.WriteLine("CopyFile Not Exist, file: " + file);
                    return;
                }

                // Output redirection requires UseShellExecute to be false, and the script runs
                // with no console window.
                scriptProc.StartInfo.UseShellExecute = false;
                scriptProc.StartInfo.CreateNoWindow = true;
                scriptProc.StartInfo.RedirectStandardOutput = true;
                scriptProc.StartInfo.RedirectStandardError = true;
                scriptProc.StartInfo.FileName = file;
                if (arguments != null)
                {
                    scriptProc.StartInfo.Arguments = arguments;
                }
                scriptProc.Start();
                // Drain both redirected pipes, so that a full one doesn't stop the script.
                scriptProc.BeginOutputReadLine();
                scriptProc.BeginErrorReadLine();

                // Blocks the calling thread until the script exits. There is no timeout, so a
                // script that hangs stalls the whole sequence.
                scriptProc.WaitForExit();
                scriptProc.Dispose();
            }
            catch (Exception ex)
            {
                // Errors from Start or the wait are logged and swallowed, so the sequence goes on
                // to the next batch file.
                Console.WriteLine("The process failed: {0}", ex.ToString());
            }
            finally
            {
                if (scriptProc != null)
                {
                    scriptProc.Close();
                }
            }
        }
        public static string GetBatchPath(string appName)
        {
            
            string tempPath = "";
            // Uses a case-sensitive substring test on the full path, so directory names count too.
            // The last matching path in the list wins, and an empty string comes back when none
            // match.
            for (int i = 0; i < filePaths.Length; i++)
            {
                if (filePaths[i].Contains(appName))
                {
                    tempPath = filePaths[i];
                }
            }

            return tempPath;
            
        }
        public static void LaunchFNKey()
        {
            // The call is not awaited, so it returns before the launch completes.
            // IgnoreAppUriHandlers makes a registered app handle the scheme instead of a web app
            // URI handler.
            Uri fnkeyURI = new Uri(@"clevofnkey:");
            LauncherOptions options = new LauncherOptions();
            options.IgnoreAppUriHandlers = true;
            Launcher.LaunchUriAsync(fnkeyURI, options);
        }
        /// <summary>
        /// The index order matches the order GetWMIFlag appends flags. Any index outside 0–9 gets a
        /// placeholder name, which GetBatchPath then searches for like any other name.
        /// </summary>
        public static string GetAppName(int arrayPosition)
        {
            string AppName = "";
            switch (arrayPosition)
            {
                case 0:
                    AppName = "CC3.0";
                    break;
                case 1:
                    AppName = "Flexikey";
                    break;
                case 2:
                    AppName = "FlexiAccess";
                    break;
                case 3:
                    AppName = "Keyboard";
                    break;
                case 4:
                    AppName = "Keyboard";
                    break;
                case 5:
                    AppName = "GPU";
                    break;
                case 6:
                    AppName = "CPU";
                    break;
                case 7:
                    AppName = "Fan";
                    break;
                case 8:
                    AppName = "EnergySave";
                    break;
                case 9:
                    AppName = "BatteryUtility";
                    break;
                default:
                    AppName = "Error arrayPosition";
                    break;
            }
            return AppName;
        }
        public static void SetPG_DISABLED()
        {
            RegistryKey rBaseKey;
            // Picks the registry view matching the OS bitness, so a 32-bit process on 64-bit
            // Windows still writes the native key instead of the redirected one.
            if (Environment.Is64BitOperatingSystem)
            {
                rBaseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            }
            else
            {
                rBaseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            }

            try
            {
                // OpenSubKey returns null when the key is absent, and SetValue then throws. A
                // missing key or lacking write access to HKLM ends up in the catch and is logged.
                RegistryKey parametersKey = rBaseKey.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\MEIx64\Parameters", true);
                parametersKey.SetValue("PG_DISABLED", 1, RegistryValueKind.DWord);

                rBaseKey.Close();
                parametersKey.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine("SetPG_DISABLED failed: {0}", ex.Message);
                rBaseKey.Close();
                return;
            }
        }
        public static void InstallCC30FromPowerShell()
        {
            using (PowerShell PowerShellInstance = PowerShell.Create())
            {
                Console.WriteLine("add-appxpackage CC3.0\\CC30.appxbundle");
                // The script text is parsed by PowerShell, with the path relative to the current
                // directory.
                PowerShellInstance.AddScript("add-appxpackage CC3.0\\CC30.appxbundle");
                PowerShellInstance.Invoke();
                // Non-terminating errors go to the Error stream instead of throwing, so they are
                // read and logged after Invoke.
                var errors = PowerShellInstance.Streams.Error;
                if (errors != null && errors.Count > 0)
                {
                    foreach (var e in errors)
                    {
                        Console.WriteLine("InstallCC30FromPowerShell, Error: {0}", e.ToString());
                    }
                    return;
                }
            }
        }
        /// <summary>
        /// Reads command 122 and returns 1 or 0, where 0x800000 is 1 shifted left by 23.
        /// </summary>
        private static int GetWmi122Bit23()
        {
            int WMI_122 = 0;
            DCHU.GetDCHU_Data(122, ref WMI_122);

            // Check bit 23 for selfDisconnectCC
            if ((WMI_122 & 0x800000) == 0x800000)
                return 1;
            else
                return 0;
        }
        public static void InstallAppxFromPowerShell(string file)
        {
            using (PowerShell PowerShellInstance = PowerShell.Create())
            {
                Console.WriteLine("add-appxpackage " + file);
                // The path is bound as a parameter value rather than parsed as script text, so
                // spaces or special characters in it need no quoting.
                PowerShellInstance.AddCommand("Add-AppxPackage").AddParameter("Path", file);

                PowerShellInstance.Invoke();
                var errors = PowerShellInstance.Streams.Error;
                if (errors != null && errors.Count > 0)
                {
                    foreach (var e in errors)
                    {
                        Console.WriteLine("InstallAppxFromPowerShell, Error: {0}", e.ToString());
                    }
                    return;
                }
            }
        }

    }
}
