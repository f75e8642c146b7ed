using System.Collections.Generic;
using GameCore;

namespace GameLogic
{
    /// <summary>
    /// Localised texts from the t_Localization table, keyed by the row ID as a string, in the current language
    /// ("en_us" or "zh_cn"). A key with no row gives the key back.
    /// </summary>
    public class TextManager : Singleton<TextManager>
    {
        private readonly Dictionary<string, pb2.t_Localization> texts = new Dictionary<string, pb2.t_Localization>();
        private string language = "en_us";

        public void LoadTextDefault()
        {
            texts.Clear();
            foreach (pb2.t_Localization row in CSingleton<GameDataMgr>.Instance.cfg.Localization)
            {
                texts[row.ID.ToString()] = row;
            }
        }

        public string GetText(string key)
        {
            pb2.t_Localization row;
            if (key == null || !texts.TryGetValue(key, out row))
            {
                return key;
            }
            return language == "zh_cn" ? row.zh_cn : row.en_us;
        }

        public string GetText(string key, params object[] args)
        {
            return string.Format(GetText(key), args);
        }

        public void SetCurrentLanguage(string lang)
        {
            language = lang;
        }

        public string GetCurrentLanguage()
        {
            return language;
        }
    }
}
