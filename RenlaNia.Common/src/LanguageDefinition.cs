using System;
using UnityEngine;

namespace RenlaNia.Common {
    /// <summary>
    /// One language known to LanguageUtil. uniqueName (e.g. "en-US") is the only distinct key,
    /// since several definitions may share a SystemLanguage.
    /// </summary>
    public class LanguageDefinition {
        public readonly string uniqueName;
        public readonly SystemLanguage systemLanguage;
        /// <summary>The language's name written in that language.</summary>
        public readonly string displayName;
        /// <summary>The language's name written in Chinese.</summary>
        public readonly string displayNameZh;

        public LanguageDefinition(string uniqueName, SystemLanguage systemLanguage, string displayName, string displayNameZh) {
            this.uniqueName = uniqueName;
            this.systemLanguage = systemLanguage;
            this.displayName = displayName;
            this.displayNameZh = displayNameZh;
        }
    }
}
