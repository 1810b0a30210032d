using System.Globalization;

namespace FanSpeedSetting.Common
{
    // The texts of the UI in the user's language: section <language> of Language.ini; a text that
    // isn't there is its key without the leading '_'.
    public class language
    {
        string lang = "en-us";

        public void Load_language()
        {
            lang = CultureInfo.CurrentUICulture.Name.ToLower();
        }

        public string Translation(string key)
        {
            return Global.RW_ini.Read("Language.ini", lang, key, key.TrimStart('_'));
        }
    }
}
