// Stand-in for the configurator extension's services (not the real one): the actions the host add-in calls by name.
// The extension's translated texts are kept in "Translations.txt" beside this assembly, one "language TAB text" a line.
using System;
using System.IO;
using System.Linq;

namespace Quadato.EC.Services.Common
{
    public static class ExternalActions
    {
        private static string TranslationsFile
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(ExternalActions).Assembly.Location), "Translations.txt"); }
        }

        private static string[] Translations()
        {
            return File.Exists(TranslationsFile) ? File.ReadAllLines(TranslationsFile) : new string[0];
        }

        /// <summary>Converts the configurator data of a copied trial project; tells how many files it found.</summary>
        public static string ConvertEcDirectory(string directory)
        {
            if (!Directory.Exists(directory))
                return "";
            return "Converted " + Directory.GetFiles(directory, "*", SearchOption.AllDirectories).Length + " file(s) in " + directory;
        }

        /// <summary>Translates the extension's texts: the translations it holds.</summary>
        public static string Translate(string parameters)
        {
            return GetTranslatedTexts(parameters);
        }

        public static string GetTranslatedTexts(string parameters)
        {
            return string.Join("\n", Translations());
        }

        /// <summary>Removes the translations of the languages ("de_DE;fr_FR"); gives the ones left.</summary>
        public static string RemoveTranslation(string languages)
        {
            string[] removed = (languages ?? "").Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            File.WriteAllLines(TranslationsFile, Translations().Where(t => !removed.Contains(t.Split('\t')[0])).ToArray());
            return GetTranslatedTexts("");
        }
    }
}
