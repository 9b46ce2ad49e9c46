/*
 * Holds the shared table of localized strings and the GUI language, which is resolved lazily and
 * then cached.
 */
using Quadato.DorvaLix.Base;
using System;
using System.Collections.Concurrent;

namespace AltaLio
{
    class ResourcesUtilities
    {
        /// <summary>
        /// The language is cached after the first non-empty result. An empty result is looked up
        /// again on every read, and there is no locking.
        /// </summary>
        internal static string CurrentGuiLanguage { get { if (string.IsNullOrEmpty(_currentGuiLanguage)) _currentGuiLanguage = GetGuiLanguage(); return _currentGuiLanguage; } }

        public static readonly VelmeRia.ResourceStrings Strings = new VelmeRia.ResourceStrings();
        private static string _currentGuiLanguage = string.Empty;

        static string GetGuiLanguage()
        {
            var objLanguages = new Languages();
            var language = objLanguages.GuiLanguage;
            var result = string.Empty;
            // An invalid language falls back to the undefined ISO code instead of failing.
            if (!language.IsValid())
            {
                language = new ISOCode(ISOCode.Language._UNDEFINED);
            }

            result = language.GetString();

            // Underscores become hyphens, so a code such as de_DE becomes de-DE.
            return result.Replace("_", "-");
        }
    }
}
