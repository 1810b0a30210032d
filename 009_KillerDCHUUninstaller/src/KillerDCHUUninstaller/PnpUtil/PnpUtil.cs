/*
 * Runs the Windows pnputil.exe tool to list, remove and install driver packages. The constructor
 * runs one driver enumeration and caches its raw text. Drivers and DriversByOriginalFileName parse
 * that cached text again on every access, so they reflect the system only as of the last
 * ReDetectDrivers call. RemoveDriver and InstallDriver run pnputil synchronously and return true
 * only on exit code zero. Parsing reads each field by its line position inside a
 * blank-line-separated block, so it depends on pnputil's output layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;

namespace KillerDCHUUninstaller.PnpUtil
{
    class PnpUtil
    {
        /// <summary>
        /// A 32-bit process on 64-bit Windows is redirected from System32 to SysWOW64; the
        /// sysnative alias under WINDIR reaches the native System32 instead.
        /// </summary>
        private static string sysnativeRoot = Path.GetFullPath(String.Format("{0}\\{1}", Environment.GetEnvironmentVariable("WINDIR"), "sysnative"));
        private static string pnputil_exe = Path.GetFullPath(String.Format("{0}\\pnputil.exe", sysnativeRoot));
        private static string cmd_exe = Path.GetFullPath(String.Format("{0}\\cmd.exe", sysnativeRoot));

        /// <summary>
        /// Raw standard output of the last /enum-drivers run, replaced as a whole on each
        /// ReDetectDrivers call.
        /// </summary>
        private string pnpUtilDetectOutput;

        public PnpUtil()
        {
            ReDetectDrivers();
        }

        public bool RemoveDriver(IDriver d)
        {
            Process process = new Process();
            process.StartInfo.FileName = pnputil_exe;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            // The package is identified by the published name read from the enumeration, not by
            // its original INF name.
            process.StartInfo.Arguments = String.Format("-f -d {0} -u", d.PublishedName);
            // Nothing is redirected here, so WaitForExit has no pipe that must be drained first.
            process.StartInfo.RedirectStandardOutput = false;
            process.StartInfo.RedirectStandardError = false;
            process.StartInfo.WorkingDirectory = sysnativeRoot;

            try
            {
                process.Start();
                process.WaitForExit();
            }
            catch (Exception) { return false; }

            // Exceptions from Start or WaitForExit, such as pnputil missing at the sysnative path,
            // give false instead of propagating.
            return process.ExitCode == 0;
        }

        public bool InstallDriver(String driverPath)
        {
            Process process = new Process();
            process.StartInfo.FileName = pnputil_exe;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            // The path is quoted so that an INF path containing spaces stays a single argument.
            process.StartInfo.Arguments = String.Format("/add-driver \"{0}\" /install", driverPath);
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.WorkingDirectory = sysnativeRoot;

            try
            {
                process.Start();
                process.WaitForExit();
            }
            catch (Exception) { return false; }

            return process.ExitCode == 0;
        }

        public void ReDetectDrivers()
        {
            Process process = new Process();
            process.StartInfo.FileName = pnputil_exe;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.Arguments = "/enum-drivers";
            process.StartInfo.RedirectStandardOutput = true;
            // Failures here are not caught, so a failed start makes the constructor throw.
            process.Start();
            // The wait is capped at 5 seconds, but ReadToEnd still blocks until pnputil closes its
            // output.
            process.WaitForExit(5000);
            pnpUtilDetectOutput = process.StandardOutput.ReadToEnd();
        }

        private IEnumerable<IDriver> ParsePnpUtilOutput(String input)
        {
            string[] entries = input.Split(new string[] { "\r\n\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            List<IDriver> parsedDrivers = new List<IDriver>();

            // Index 0 is skipped as the header block before the first driver: text such as
            // "Header\r\n\r\nPublished Name: oem1.inf\r\n..." gives entries[0] as the header and
            // entries[1] as the first driver.
            for (int x = 1; x < entries.Length; x++)
            {
                parsedDrivers.Add(BuildDriver(entries[x]));
            }
            return parsedDrivers;
        }

        private static IDriver BuildDriver(String input)
        {
            // Lines map by position: 0 published name, 1 original name, 2 provider, 3 class name,
            // 4 class GUID, 5 version, and 6 signer only when present. A block with fewer than six
            // lines throws IndexOutOfRangeException.
            String[] driver_elements = input.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            return new Driver
            {
                ClassGuid = ExtractValue(driver_elements[4]),
                ClassName = ExtractValue(driver_elements[3]),
                DriverVersion = ExtractValue(driver_elements[5]),
                OriginalName = ExtractValue(driver_elements[1]),
                ProviderName = ExtractValue(driver_elements[2]),
                PublishedName = ExtractValue(driver_elements[0]),
                SignerName = driver_elements.Length > 6 ? ExtractValue(driver_elements[6]) : null
            };
        }

        private static String ExtractValue(String s)
        {
            // "Published Name:   oem12.inf" splits into "Published Name" and "   oem12.inf", which
            // is trimmed to "oem12.inf". Only that second piece is kept, so a value containing a
            // colon keeps only its text up to that colon.
            return s.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries)[1].Trim();
        }

        /// <summary>
        /// Each access parses again and returns a new list.
        /// </summary>
        public IEnumerable<IDriver> Drivers => ParsePnpUtilOutput(pnpUtilDetectOutput);
        
        public IDictionary<string, IList<IDriver>> DriversByOriginalFileName()
        {
            // Keys ignore case, so "Net.inf" and "net.inf" share one list; each list keeps the
            // enumeration order.
            var output = new Dictionary<string, IList<IDriver>>(StringComparer.OrdinalIgnoreCase);
            foreach (var d in Drivers)
            {
                if (output.Keys.Contains(d.OriginalName))
                {
                    output[d.OriginalName].Add(d);
                }
                else
                {
                    output.Add(d.OriginalName, new List<IDriver> { d });
                }
            }
            return output;
        }

        /// <summary>
        /// The setters are reachable only inside PnpUtil; callers see the get-only IDriver.
        /// </summary>
        private class Driver : IDriver
        {
            public string ClassGuid { get; set; }
            public string ClassName { get; set; }
            public string DriverVersion { get; set; }
            public string OriginalName { get; set; }
            public string ProviderName { get; set; }
            public string PublishedName { get; set; }
            public string SignerName { get; set; }
        }
    }
}
