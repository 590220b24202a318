// Stand-in for I2 Localization's LocalizationManager and the generated ScriptLocalization: looks terms up in the plain term file Resources/I2Languages.json.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// Each member loads the term file once, on first use, and never reloads it; I2's language
    /// sources, PlayerPrefs and localize components play no part here.
    /// </summary>
    public static class ScriptLocalization
    {
        /// <summary>The term in the current language, or null when the term file has none.</summary>
        public static string Get(string Term)
        {
            return LocalizationManager.GetTranslation(Term);
        }
    }

    public static class LocalizationManager
    {
        private const string TermFile = "I2Languages";

        private static List<string> languages;
        private static Dictionary<string, Dictionary<string, string>> terms;
        private static string currentLanguage;

        /// <summary>The language Get answers in; the first one of the term file until set.</summary>
        public static string CurrentLanguage
        {
            get
            {
                Load();
                return currentLanguage;
            }
            set
            {
                Load();
                // Any value is kept, even a language the term file lacks, so every later lookup
                // gives null; I2 only switches to a language it supports.
                currentLanguage = value;
            }
        }

        public static List<string> GetAllLanguages()
        {
            Load();
            return new List<string>(languages);
        }

        public static string GetTranslation(string Term)
        {
            Load();
            Dictionary<string, string> translations;
            string text;
            if (Term == null || !terms.TryGetValue(Term, out translations) || currentLanguage == null
                || !translations.TryGetValue(currentLanguage, out text))
            {
                return null;
            }
            return text;
        }

        private static void Load()
        {
            if (terms != null)
            {
                return;
            }
            languages = new List<string>();
            terms = new Dictionary<string, Dictionary<string, string>>();
            var asset = Resources.Load<TextAsset>(TermFile);
            if (asset == null)
            {
                Debug.LogWarning("I2 Localization: no term file " + TermFile);
                return;
            }
            JObject root = JObject.Parse(asset.text);
            var languageList = root["languages"] as JArray;
            if (languageList != null)
            {
                foreach (JToken language in languageList)
                {
                    languages.Add((string)language);
                }
            }
            var termList = root["terms"] as JObject;
            if (termList != null)
            {
                foreach (JProperty term in termList.Properties())
                {
                    var translations = new Dictionary<string, string>();
                    foreach (JProperty translation in ((JObject)term.Value).Properties())
                    {
                        translations[translation.Name] = (string)translation.Value;
                    }
                    terms[term.Name] = translations;
                }
            }
            if (currentLanguage == null && languages.Count > 0)
            {
                currentLanguage = languages[0];
            }
        }
    }
}
