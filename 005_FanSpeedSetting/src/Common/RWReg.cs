/*
 * Keeps integers and the EC version as values under one key of the current user's registry. Every
 * property access reads or writes the registry afresh, with nothing cached, while the barkup_
 * fields live only in memory.
 */
using System;

namespace FanSpeedSetting.Common
{
    // The app's settings kept in the registry of the current user, and the page sizes it keeps while it runs.
    public class RWReg
    {
        const string KEY = "HKEY_CURRENT_USER\\Software\\FanSpeedSetting\\";

        public double barkup_VB_CPUFan_H;
        public double barkup_VB_CPUFan_W;
        public double barkup_VB_CPU_Temp_W;
        public double barkup_VB_CPU_Temp_H;

        int GetInt(string name)
        {
            // Registry.GetValue gives null when the key doesn't exist and the default 0 when only
            // the value is missing, so a first start reads 0.
            return Convert.ToInt32(Microsoft.Win32.Registry.GetValue(KEY, name, 0) ?? 0);
        }

        void SetInt(string name, int value)
        {
            // SetValue creates the key if needed and stores the value as a 32-bit DWORD.
            Microsoft.Win32.Registry.SetValue(KEY, name, value, Microsoft.Win32.RegistryValueKind.DWord);
        }

        public int window_FullSrceen
        {
            get { return GetInt("window_FullSrceen"); }
            set { SetInt("window_FullSrceen", value); }
        }

        public int window_Width
        {
            get { return GetInt("window_Width"); }
            set { SetInt("window_Width", value); }
        }

        public int window_Height
        {
            get { return GetInt("window_Height"); }
            set { SetInt("window_Height", value); }
        }

        public int First_run
        {
            get { return GetInt("First_run"); }
            set { SetInt("First_run", value); }
        }

        public string ECVersion
        {
            get { return (Microsoft.Win32.Registry.GetValue(KEY, "ECVersion", "") ?? "").ToString(); }
            set { Microsoft.Win32.Registry.SetValue(KEY, "ECVersion", value); }
        }
    }
}
