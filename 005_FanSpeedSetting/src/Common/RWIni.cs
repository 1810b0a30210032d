/*
 * Looks up one key of an ini section through kernel32's GetPrivateProfileString, always in the
 * program's base folder rather than the working directory.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace FanSpeedSetting.Common
{
    // Reads the ini files next to the program: OEM.ini (the maker's settings) and Language.ini (texts).
    public class RWIni
    {
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retStr, int bufferSize, string filePath);

        public string Read(string file, string section, string key, string def)
        {
            // A value longer than 1023 characters comes back cut short, and a missing key or file
            // yields def.
            StringBuilder temp = new StringBuilder(1024);
            GetPrivateProfileString(section, key, def, temp, 1024, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file));
            return temp.ToString();
        }

        public string Read_OEM(string section, string key)
        {
            return Read("OEM.ini", section, key, "");
        }
    }
}
