/*
 * One downloaded localization table. The file holds one object per language code, each mapping
 * localization keys to texts: {"EN": {"KEY": "text", ...}, "RU": {...}}.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace AstroLords.Configs
{
    public class LocalizationConfig : BaseDataConfigInfo
    {
        /// <summary>
        /// Keyed by the upper-cased language code, so lookups ignore its case; text keys inside
        /// each table keep their case and match exactly.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> _textsByLanguage =
            new Dictionary<string, Dictionary<string, string>>();

        public LocalizationConfig(CommandData data) : base(data)
        {
            // Each top-level key is taken as a language code whose value must be an object, else
            // GetCommandData throws InvalidCastException.
            foreach (string language in data.GetKeys())
            {
                CommandData languageData = data.GetCommandData(language);
                var texts = new Dictionary<string, string>();
                foreach (string key in languageData.GetKeys())
                {
                    texts[key] = languageData.GetString(key);
                }
                // Codes differing only in case, such as "en" and "EN", share one entry; the table
                // read later replaces the earlier one whole.
                _textsByLanguage[language.ToUpperInvariant()] = texts;
            }
        }

        public IEnumerable<string> Languages
        {
            get { return _textsByLanguage.Keys; }
        }

        public bool TryGetText(string language, string key, out string text)
        {
            Dictionary<string, string> texts;
            // A null language returns false instead of reaching ToUpperInvariant; a known language
            // without the key also returns false.
            if (language != null && _textsByLanguage.TryGetValue(language.ToUpperInvariant(), out texts))
            {
                return texts.TryGetValue(key, out text);
            }
            text = null;
            return false;
        }

        /// <summary>
        /// Adds the language's texts to target, replacing texts already there under the same key.
        /// </summary>
        public void CopyTexts(string language, Dictionary<string, string> target)
        {
            Dictionary<string, string> texts;
            if (language == null || !_textsByLanguage.TryGetValue(language.ToUpperInvariant(), out texts))
            {
                return;
            }
            // Calling this for several tables in turn leaves the last table's text for each shared
            // key.
            foreach (var pair in texts)
            {
                target[pair.Key] = pair.Value;
            }
        }
    }
}
