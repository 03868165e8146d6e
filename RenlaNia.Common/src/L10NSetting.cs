using System;
using System.Collections.Generic;
using UnityEngine;

namespace RenlaNia.Common {
    /// <summary>
    /// Localisation settings: the configured languages, each with a TextAsset holding its texts.
    /// Text format, one TextAsset a language:
    ///   [Paragraph]        opens a paragraph
    ///   key=value          a text of the current paragraph (split at the first '=')
    ///   key.subId=value    a text with a sub id
    ///   key.0=..., key.1=  a list
    /// Blank lines are skipped. A language's asset is parsed once and the table is kept until the
    /// selected language changes.
    /// </summary>
    public class L10NSetting : ScriptableObject {
        public const string UNDEFINED = "UNDEFINED";

        [Serializable]
        public class LanguageText {
            public string uniqueName;
            public TextAsset textAsset;
        }

        [SerializeField] private string m_DefaultLanguage = "en-US";
        [SerializeField] private List<LanguageText> m_Languages = new List<LanguageText>();

        [NonSerialized] private string _selectedLanguage;
        [NonSerialized] private Dictionary<string, Dictionary<string, string>> _table;
        [NonSerialized] private string _tableLanguage;

        public string defaultLanguage {
            get {
                return m_DefaultLanguage;
            }
        }
        /// <summary>
        /// The default language until SelectLanguage picks a supported one.
        /// </summary>
        public string selectedLanguage {
            get {
                if (string.IsNullOrEmpty(_selectedLanguage)) return m_DefaultLanguage;
                return _selectedLanguage;
            }
        }
        /// <summary>
        /// An unsupported name changes nothing.
        /// </summary>
        public void SelectLanguage(string uniqueName) {
            if (!IsSupportLanguage(uniqueName)) return;
            _selectedLanguage = uniqueName;
        }
        public bool IsSupportLanguage(string uniqueName) {
            return FindLanguageText(uniqueName) != null;
        }
        /// <summary>
        /// Adds the definition of each configured language, in configured order. A name that
        /// LanguageUtil does not know is left out.
        /// </summary>
        public void GetAllSupportedLanguage(List<LanguageDefinition> collect) {
            if (m_Languages == null) return;
            for (int a = 0; a < m_Languages.Count; a++) {
                if (m_Languages[a] == null) continue;
                LanguageDefinition definition = LanguageUtil.GetLanguageDefinition(m_Languages[a].uniqueName);
                if (definition != null) collect.Add(definition);
            }
        }
        public string GetL10NText(string paragraphName, string key, string defaultText) {
            string text;
            if (TryGetText(paragraphName, key, out text)) return text;
            return defaultText;
        }
        public string GetL10NTextBySubId(string paragraphName, string key, object subId, string defaultText) {
            return GetL10NText(paragraphName, key + "." + subId, defaultText);
        }
        /// <summary>
        /// Adds key.0, key.1, ... in order while they exist.
        /// </summary>
        public void GetL10NTextList(string paragraphName, string key, List<string> collect) {
            string text;
            for (int a = 0; TryGetText(paragraphName, key + "." + a, out text); a++) {
                collect.Add(text);
            }
        }
        /// <summary>
        /// string.Format of the text with args, or UNDEFINED when the text is missing.
        /// </summary>
        public string FormatL10NText(string paragraphName, string key, object[] args) {
            string text;
            if (!TryGetText(paragraphName, key, out text)) return UNDEFINED;
            if (args == null) args = new object[0];
            return string.Format(text, args);
        }

        private LanguageText FindLanguageText(string uniqueName) {
            if (string.IsNullOrEmpty(uniqueName) || m_Languages == null) return null;
            for (int a = 0; a < m_Languages.Count; a++) {
                if (m_Languages[a] != null && m_Languages[a].uniqueName == uniqueName) return m_Languages[a];
            }
            return null;
        }
        private bool TryGetText(string paragraphName, string key, out string text) {
            text = null;
            if (paragraphName == null || key == null) return false;

            Dictionary<string, string> paragraph;
            if (!GetTable().TryGetValue(paragraphName, out paragraph)) return false;
            return paragraph.TryGetValue(key, out text);
        }
        /// <summary>
        /// The parsed texts of the selected language, parsed again only when the selected language
        /// changes.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> GetTable() {
            string language = selectedLanguage;
            if (_table == null || _tableLanguage != language) {
                LanguageText languageText = FindLanguageText(language);
                TextAsset textAsset = languageText != null ? languageText.textAsset : null;
                _table = Parse(textAsset == null ? null : textAsset.text);
                _tableLanguage = language;
            }
            return _table;
        }
        /// <summary>
        /// Lines before the first [Paragraph] go to the paragraph with the empty name. A line with
        /// no '=' is ignored; a repeated key keeps its last value.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> Parse(string content) {
            var table = new Dictionary<string, Dictionary<string, string>>();
            if (string.IsNullOrEmpty(content)) return table;

            Dictionary<string, string> paragraph = null;
            string[] lines = content.Split('\n');
            for (int a = 0; a < lines.Length; a++) {
                string line = lines[a].TrimEnd('\r');
                if (string.IsNullOrWhiteSpace(line)) continue;

                string trimmed = line.Trim();
                if (trimmed.Length >= 2 && trimmed[0] == '[' && trimmed[trimmed.Length - 1] == ']') {
                    string paragraphName = trimmed.Substring(1, trimmed.Length - 2);
                    if (!table.TryGetValue(paragraphName, out paragraph)) {
                        paragraph = new Dictionary<string, string>();
                        table.Add(paragraphName, paragraph);
                    }
                    continue;
                }

                int index = line.IndexOf('=');
                if (index < 0) continue;
                if (paragraph == null) {
                    paragraph = new Dictionary<string, string>();
                    table.Add(string.Empty, paragraph);
                }
                paragraph[line.Substring(0, index).Trim()] = line.Substring(index + 1);
            }
            return table;
        }
    }
}
