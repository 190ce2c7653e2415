// Small working replacement for the maker's framework (Skill.Framework localization): written from its callers in this repository.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace Skill.Framework
{
    /// <summary>
    /// Texts by key in Persian (0) and English (1), read from Resources/Localization: one key a
    /// line, "Key TAB Persian TAB English", a literal \n meaning a line break.
    /// </summary>
    public class Localization : MonoBehaviour
    {
        public class Language
        {
            public string Name;
            internal readonly Dictionary<string, string> Texts = new Dictionary<string, string>();
        }

        public static Localization Instance { get; private set; }

        private readonly Language[] _Languages = new Language[] { new Language() { Name = "Persian" }, new Language() { Name = "English" } };

        /// <summary>The language in use: Persian when LANG starts with "fa", else English.</summary>
        public int DefaultLanguage { get; private set; }

        public Language SelectedLanguage { get { return _Languages[DefaultLanguage]; } }

        void Awake()
        {
            Instance = this;
            string lang = Environment.GetEnvironmentVariable("LANG");
            DefaultLanguage = lang != null && lang.StartsWith("fa", StringComparison.OrdinalIgnoreCase) ? 0 : 1;

            TextAsset asset = Resources.Load<TextAsset>("Localization");
            if (asset == null)
            {
                Debug.LogError("Localization: Resources/Localization not found.");
                return;
            }
            var reader = new StringReader(asset.text);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] parts = line.Split('\t');
                if (parts.Length < 2 || parts[0].Length == 0)
                    continue;
                for (int i = 0; i < _Languages.Length && i + 1 < parts.Length; i++)
                    _Languages[i].Texts[parts[0]] = parts[i + 1].Replace("\\n", "\n");
            }
        }

        /// <summary>The text in the language in use; the key itself when missing.</summary>
        public string GetText(string key)
        {
            return GetText(key, DefaultLanguage);
        }

        public string GetText(string key, int language)
        {
            string text;
            if (key != null && language >= 0 && language < _Languages.Length && _Languages[language].Texts.TryGetValue(key, out text))
                return text;
            return key;
        }
    }
}

namespace Skill.Framework.Text
{
    public static class Persian
    {
        /// <summary>The number written with Persian digits.</summary>
        public static string Convert(int number)
        {
            var sb = new StringBuilder();
            foreach (char c in number.ToString(CultureInfo.InvariantCulture))
                sb.Append(c >= '0' && c <= '9' ? (char)('\u06F0' + (c - '0')) : c);
            return sb.ToString();
        }
    }
}
