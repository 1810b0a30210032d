/*
 * Wraps the Win32 private profile functions to read and write keys in a single INI file, and the
 * constructor creates the file and its folder if they are missing. Sections default to the
 * executing assembly's name. A missing or empty value reads as "-1", and KeyExists relies on that.
 */
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace CPUOC
{
    class IniFile
    {
        string Path;
        string EXE = Assembly.GetExecutingAssembly().GetName().Name;

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern long WritePrivateProfileString(string Section, string Key, string Value, string FilePath);

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern int GetPrivateProfileString(string Section, string Key, string Default, StringBuilder RetVal, int Size, string FilePath);

        public IniFile(string FileName, string IniPath = null)
        {
            // With no folder given, the file name is taken relative to the current directory.
            string TargetFilePath = IniPath == null ? FileName : IniPath + "\\" + FileName;
            if (File.Exists(TargetFilePath))
                Path = new FileInfo(TargetFilePath ?? EXE + ".ini").FullName;
            else
            {
                DirectoryInfo DirInfo = new DirectoryInfo(IniPath ?? ".");
                if (!DirInfo.Exists)
                {
                    Directory.CreateDirectory(IniPath);
                }
                File.Create(TargetFilePath).Dispose();
                Path = new FileInfo(TargetFilePath ?? EXE + ".ini").FullName;
            }
        }

        public string Read(string Key, string Section = null)
        {
            StringBuilder RetVal = new StringBuilder(255);
            // Values longer than 254 characters are cut off, because the buffer of 255 includes
            // the terminator.
            GetPrivateProfileString(Section ?? EXE, Key, "", RetVal, 255, Path);

            if (RetVal.Length == 0)
            {
                return "-1";
            }
            else
                return RetVal.ToString();
        }
        public void Write(string Key, string Value, string Section = null)
        {
            WritePrivateProfileString(Section ?? EXE, Key, Value, Path);
        }

        public void DeleteKey(string Key, string Section = null)
        {
            // A null value makes the Win32 call delete the key.
            Write(Key, null, Section ?? EXE);
        }

        public void DeleteSection(string Section = null)
        {
            // A null key and value make the Win32 call remove the whole section.
            Write(null, null, Section ?? EXE);
        }

        public bool KeyExists(string Key, string Section = null)
        {
            // A key whose stored value is literally "-1" also reports false.
            return Read(Key, Section) != "-1";
        }
    }
}
