using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace CC
{
    // The texts of the UI in the language Update_lang finds (RWReg.Check_language): section <language>
    // of Language.ini beside the program; a text that isn't there is its key without the leading '_'.
    public class language
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retStr, int bufferSize, string filePath);

        string lang;

        public language()
        {
            Update_lang();
        }

        public void Update_lang()
        {
            lang = Global.RW_REG.Check_language();
        }

        public string Translation(string key)
        {
            StringBuilder text = new StringBuilder(1024);
            GetPrivateProfileString(lang, key, key.TrimStart('_'), text, text.Capacity, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language.ini"));
            return text.ToString();
        }
    }
}
