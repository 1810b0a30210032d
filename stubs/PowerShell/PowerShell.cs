// Stand-in for System.Management.Automation's PowerShell host class (the served PowerShell 5 reference assemblies
// compile but don't run under Mono; the served System.Management.Automation runs on .NET 10 only), with only the
// members RemoveAPP calls. The scripts added form one pipeline, as in PowerShell, run by the PowerShell global
// tool (pwsh, on the PATH); each line it writes out is one result.
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace System.Management.Automation
{
    public class PowerShell : IDisposable
    {
        readonly List<string> scripts = new List<string>();

        public static PowerShell Create() => new PowerShell();

        public PowerShell AddScript(string script)
        {
            scripts.Add("& {" + script + "}");
            return this;
        }

        public Collection<T> Invoke<T>()
        {
            return new Collection<T>(Runspaces.Runspace.Run(string.Join(" | ", scripts)).Select(line => (T)Convert.ChangeType(line, typeof(T))).ToList());
        }

        public void Dispose() { }
    }
}

namespace System.Management.Automation.Runspaces
{
    // Where the pipeline runs: a pwsh process, given the script as its encoded command.
    public static class Runspace
    {
        public static List<string> Run(string script)
        {
            var start = new ProcessStartInfo("pwsh",
                "-NoProfile -NonInteractive -EncodedCommand " + Convert.ToBase64String(Encoding.Unicode.GetBytes(script)))
            { UseShellExecute = false, RedirectStandardOutput = true };
            var lines = new List<string>();
            using (Process pwsh = Process.Start(start))
            {
                for (string line; (line = pwsh.StandardOutput.ReadLine()) != null;)
                    lines.Add(line);
                pwsh.WaitForExit();
            }
            return lines;
        }
    }
}
