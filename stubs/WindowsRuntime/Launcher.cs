// Stand-in for Windows.System.Launcher and LauncherOptions of the Windows Runtime (Windows only; the
// Microsoft.Windows.SDK.Contracts package is not served here), with only the members RunAutoInstall calls.
// It hands the URI to the desktop's handler for its scheme (xdg-open) and reports whether that started.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Windows.System
{
    public sealed class LauncherOptions
    {
        public bool IgnoreAppUriHandlers { get; set; }
    }

    public static class Launcher
    {
        public static Task<bool> LaunchUriAsync(Uri uri, LauncherOptions options)
        {
            return Task.Run(() =>
            {
                try
                {
                    using (Process.Start(new ProcessStartInfo("xdg-open", uri.AbsoluteUri) { UseShellExecute = false }))
                        return true;
                }
                catch (Win32Exception)
                {
                    return false;
                }
            });
        }
    }
}
