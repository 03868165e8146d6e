/*
 * Keeps a fixed table of supported languages, each a locale tag paired with a Unity SystemLanguage
 * and two display names, and finds an entry by its tag. The static constructor fills the table
 * once, before any member of the class is first used. The class also holds lists of Unicode code
 * points, grouped under short keys in westernSet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace RenlaNia.Common {
    public static class LanguageUtil {
        /// <summary>
        /// The list is readonly but still mutable, so lookups see whatever entries it holds at call
        /// time.
        /// </summary>
        public static readonly List<LanguageDefinition> languageDefinitions;

        /// <summary>
        /// Scans in insertion order with case-sensitive string equality and returns the first
        /// match, or null if none matches. For example, "en-GB" returns the UK entry, while "en-gb"
        /// or a null name returns null for the entries added here.
        /// </summary>
        public static LanguageDefinition GetLanguageDefinition(string langName) {
            for (int a = 0; a < LanguageUtil.languageDefinitions.Count; a++) {
                if (LanguageUtil.languageDefinitions[a].uniqueName == langName) return LanguageUtil.languageDefinitions[a];
            }
            return null;
        }
        static LanguageUtil() {
            LanguageUtil.languageDefinitions = new List<LanguageDefinition>();
            // Each entry gives the tag, the Unity language, the name in that language and the name
            // in Chinese. en-US and en-GB share SystemLanguage.English, so only the tag tells them
            // apart.
            LanguageUtil.languageDefinitions.Add(new LanguageDefinition("en-US", SystemLanguage.English, "English", "英语(美国)"));
            LanguageUtil.languageDefinitions.Add(new LanguageDefinition("en-GB", SystemLanguage.English, "English(United Kingdom)", "英语(英国)"));
            LanguageUtil.languageDefinitions.Add(new LanguageDefinition("zh-CN", SystemLanguage.ChineseSimplified, "中文(简体)", "中文(简体)"));
            LanguageUtil.languageDefinitions.Add(new LanguageDefinition("zh-TW", SystemLanguage.ChineseTraditional, "中文(繁體)", "中文(繁體)"));
            LanguageUtil.languageDefinitions.Add(new LanguageDefinition("ru-RU", SystemLanguage.Russian, "Русский", "俄语"));
            LanguageUtil.languageDefinitions.Add(new LanguageDefinition("fr-FR", SystemLanguage.French, "Français", "法语(法国)"));
            LanguageUtil.languageDefinitions.Add(new LanguageDefinition("es-ES", SystemLanguage.Spanish, "Español", "西班牙语(国际)"));
            LanguageUtil.languageDefinitions.Add(new LanguageDefinition("it-IT", SystemLanguage.Italian, "Italiano", "意大利语(意大利)"));
            LanguageUtil.languageDefinitions.Add(new LanguageDefinition("de-DE", SystemLanguage.German, "Deutsch", "德语(德国)"));
            LanguageUtil.languageDefinitions.Add(new LanguageDefinition("pt-PT", SystemLanguage.Portuguese, "Português", "葡萄牙语(葡萄牙)"));
            LanguageUtil.languageDefinitions.Add(new LanguageDefinition("ja-JP", SystemLanguage.Japanese, "日本語", "日语"));
            LanguageUtil.languageDefinitions.Add(new LanguageDefinition("ko-KR", SystemLanguage.Korean, "한국어", "朝鲜语"));
            LanguageUtil.languageDefinitions.Add(new LanguageDefinition("hi-IN", SystemLanguage.Hindi, "हिन्दी", "印地语"));
        }
        /// <summary>
        /// Pairs a list of code points with a small tag t, which westernSet sets to 0 for the
        /// English entry and 1 for the others.
        /// </summary>
        private struct AlphabetSetPart {
            public int t;
            public int[] unicodeSet;
        }
        /// <summary>
        /// Its two values, 32 and 126, are the ends of the printable ASCII range; cyrillicSet has
        /// the same two-value shape.
        /// </summary>
        private static int[] basicLatinSet = new int[] { 32, 126 };
        private static int[] frenchSet = new int[] { 224, 192, 226, 194, 232, 200, 233, 201, 234, 202, 235, 203, 238, 206, 239, 207, 238, 206, 239, 207, 244, 212, 249, 217, 251, 219, 252, 220, 255, 376, 231, 199, 339, 338, 171, 187, 8249, 8250, 8220, 8221, 8216, 8217, 8212, 8211 };
        private static int[] spanishSet = new int[] { 225, 193, 233, 201, 237, 205, 243, 211, 250, 218, 241, 209, 252, 220, 161, 191 };
        private static int[] germanSet = new int[] { 223, 228, 246, 252, 196, 214, 220 };
        private static int[] cyrillicSet = new int[] { 1024, 1119 };
        private static int[] currencySignSet = new int[] { 36, 163, 165, 8364, 8381, 8361 };

        /// <summary>
        /// Of these entries, only "en" uses a two-value list. The language and currency entries use
        /// longer lists of code points.
        /// </summary>
        private static Dictionary<string, AlphabetSetPart> westernSet = new Dictionary<string,AlphabetSetPart>() {
            { "en", new AlphabetSetPart { t=0, unicodeSet=basicLatinSet }},
            { "fr", new AlphabetSetPart { t=1, unicodeSet=frenchSet }},
            { "es", new AlphabetSetPart { t=1, unicodeSet=spanishSet }},
            { "de", new AlphabetSetPart { t=1, unicodeSet=germanSet }},
            { "cur", new AlphabetSetPart { t=1, unicodeSet=currencySignSet }},
        };
    }
}
