/*
 * Tests localization: LanguageUtil's fixed table of language definitions and the manager's text
 * lookups through an L10NSetting. UseSetting builds that setting in code, pairs language names
 * with text assets in a section and key=value format, and sets en-US as the default. Lookups take
 * a section and a key; sub ids are joined to the key with a dot, and lists are read as key.0,
 * key.1 and so on.
 */
using System.Collections.Generic;
using RenlaNia.Common;
using UnityEngine;
using Xunit;

namespace RenlaNia.Tests
{
    public class L10NTests : SceneTest
    {
        /// <summary>
        /// Menu texts for en-US; day.2 is left out so that the list read stops at the gap.
        /// </summary>
        const string En = "[Menu]\nstart=Start\nscore=Score {0} of {1}\nitem.sword=Sword\nday.0=Mon\nday.1=Tue\nday.3=Thu\n";

        void UseSetting(params string[] languagesAndTexts)
        {
            // Arguments alternate language name and text, so an odd count would index past the
            // end.
            var list = new List<L10NSetting.LanguageText>();
            for (int i = 0; i < languagesAndTexts.Length; i += 2)
                list.Add(new L10NSetting.LanguageText { uniqueName = languagesAndTexts[i], textAsset = new TextAsset(languagesAndTexts[i + 1]) });
            var setting = ScriptableObject.CreateInstance<L10NSetting>();
            Set(setting, "m_DefaultLanguage", "en-US");
            Set(setting, "m_Languages", list);
            Set(manager, "m_L10NSetting", setting);
        }

        // Exact, case-sensitive lookup, null for unknown names, definitions in their order.
        [Fact]
        public void LanguageLookupIsExactAndOrdered()
        {
            Assert.Equal(SystemLanguage.English, LanguageUtil.GetLanguageDefinition("en-GB").systemLanguage);
            Assert.Equal("日本語", LanguageUtil.GetLanguageDefinition("ja-JP").displayName);
            // Lowercase "en-us" is not found, so matching is case-sensitive.
            Assert.Null(LanguageUtil.GetLanguageDefinition("en-us"));
            Assert.Null(LanguageUtil.GetLanguageDefinition("xx-XX"));
            Assert.Equal(new[] { "en-US", "en-GB", "zh-CN", "zh-TW", "ru-RU", "fr-FR", "es-ES", "it-IT", "de-DE", "pt-PT", "ja-JP", "ko-KR", "hi-IN" },
                LanguageUtil.languageDefinitions.ConvertAll(d => d.uniqueName));
        }

        // Texts, formats, sub ids, lists and languages through the manager's L10NSetting.
        [Fact]
        public void ManagerGivesTextsOfSelectedLanguage()
        {
            UseSetting("en-US", En, "zh-CN", "[Menu]\nstart=开始\n", "xx-XX", "");
            Assert.Equal("Start", manager.GetL10NText("Menu", "start"));
            // The format arguments fill {0} and {1}: "Score 3 of 5".
            Assert.Equal("Score 3 of 5", manager.FormatL10NText("Menu", "score", 3, 5));
            // Sub id "sword" looks up the key item.sword.
            Assert.Equal("Sword", manager.GetL10NTextBySubId("Menu", "item", "sword"));
            var days = new List<string>();
            manager.GetL10NTextList("Menu", "day", days);
            // day.0 and day.1 are read; the missing day.2 ends the list before day.3.
            Assert.Equal(new[] { "Mon", "Tue" }, days);
            var langs = new List<LanguageDefinition>();
            manager.GetAllSupportedLanguage(langs);
            // xx-XX is not listed, and ja-JP has a definition but no text, so only en-US and zh-CN
            // count.
            Assert.Equal(new[] { "en-US", "zh-CN" }, langs.ConvertAll(d => d.uniqueName));
            Assert.True(manager.IsSupportLanguage("zh-CN"));
            Assert.False(manager.IsSupportLanguage("ja-JP"));

            // Before any selection, the default language is the selected one.
            Assert.Equal("en-US", manager.selectedLanguage);
            manager.SelectLanguage("zh-CN");
            Assert.Equal("zh-CN", manager.selectedLanguage);
            Assert.Equal("en-US", manager.defaultLanguage);
            Assert.Equal("开始", manager.GetL10NText("Menu", "start"));
        }

        // Missing texts give the default or UNDEFINED; an unsupported language changes nothing.
        [Fact]
        public void MissingTextsAndUnsupportedLanguage()
        {
            UseSetting("en-US", En);
            Assert.Equal("dflt", manager.GetL10NText("Menu", "none", "dflt"));
            Assert.Equal(L10NSetting.UNDEFINED, manager.GetL10NText("Other", "start"));
            // Formatting a missing key gives UNDEFINED rather than a formatted text.
            Assert.Equal(L10NSetting.UNDEFINED, manager.FormatL10NText("Menu", "none", 1));
            Assert.Equal("dflt", manager.GetL10NTextBySubId("Menu", "item", "axe", "dflt"));
            Assert.Equal(L10NSetting.UNDEFINED, manager.GetL10NTextBySubId("Menu", "item", "axe"));
            manager.SelectLanguage("ja-JP");
            // ja-JP has no text in the setting, so selecting it keeps en-US and its texts.
            Assert.Equal("en-US", manager.selectedLanguage);
            Assert.Equal("Start", manager.GetL10NText("Menu", "start"));
        }

        // With no L10NSetting the manager answers with defaults and collects nothing.
        [Fact]
        public void NoSettingGivesDefaults()
        {
            Assert.Equal("dflt", manager.GetL10NText("Menu", "start", "dflt"));
            Assert.Equal(L10NSetting.UNDEFINED, manager.GetL10NText("Menu", "start"));
            Assert.Equal(L10NSetting.UNDEFINED, manager.FormatL10NText("Menu", "score", 1));
            // Takes an int sub id here; with no setting it still returns the default.
            Assert.Equal("dflt", manager.GetL10NTextBySubId("Menu", "item", 1, "dflt"));
            var texts = new List<string>();
            manager.GetL10NTextList("Menu", "day", texts);
            var langs = new List<LanguageDefinition>();
            manager.GetAllSupportedLanguage(langs);
            Assert.Empty(texts);
            Assert.Empty(langs);
            Assert.False(manager.IsSupportLanguage("en-US"));
            manager.SelectLanguage("en-US");
            Assert.Equal("en-US", manager.defaultLanguage);
            // Without a setting the selection stays empty, while the default language is still
            // reported as en-US.
            Assert.Equal("", manager.selectedLanguage);
        }
    }
}
