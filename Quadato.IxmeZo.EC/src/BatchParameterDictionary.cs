/*
 * Turns newline-separated, alternating parameter names and values into a string dictionary for a
 * batch run. ParseParameters lowercases each name and offers every pair to the overridable
 * HandleSpecialParameter first, storing only the pairs it declines. Special pairs replace a file
 * name with that file's Base64 content or set TimeoutIterationCount. CheckMissingParameters runs
 * once after all pairs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Eplan.ECBridge;

namespace Quadato.IxmeZo.EC
{
    public class BatchParameterDictionary
    {
        /// <summary>
        /// Either XML content or import-file content satisfies the check, yet the error message
        /// always names the XML file parameter.
        /// </summary>
        protected virtual void CheckMissingParameters()
        {
            if (!this.Parameters.ContainsKey(XmlContentParameter) && !this.Parameters.ContainsKey(ImportFileContentParameter))
            {
                throw new ArgumentException(XEcResstringProvider.GetErrMissingParameter().Replace("%1", XmlParameter));
            }
        }

        /// <summary>
        /// Returning true marks the pair as consumed, so ParseParameters does not also store it
        /// under its raw name.
        /// </summary>
        protected virtual bool HandleSpecialParameter(string parameter, string value)
        {
            if (parameter.Equals(XmlParameter, StringComparison.OrdinalIgnoreCase))
            {
                this.AddFilecontentParameter(XmlContentParameter, FileHandler.AddDefaultPathToRelativeFilename(value, DefaultPathXml));
                return true;
            }
            if (parameter.Equals(ImportFileParameter, StringComparison.OrdinalIgnoreCase))
            {
                // The extension keeps its leading dot, e.g. "parts.xml" gives ".xml"; a repeated
                // import parameter throws from Dictionary.Add.
                this.Parameters.Add(ImportFileExtensionParameter, Path.GetExtension(value));
                this.AddFilecontentParameter(ImportFileContentParameter, GetFullFileName(value));
                return true;
            }
            if (parameter.Equals(TimeoutParameter, StringComparison.OrdinalIgnoreCase))
            {
                int num;
                // An unparsable value is still consumed and leaves the default of 3600 in place.
                if (int.TryParse(value, out num))
                {
                    this.TimeoutIterationCount = num;
                }
                return true;
            }
            return false;
        }

        private void AddFilecontentParameter(string parameter, string filename)
        {
            string text = Convert.ToBase64String(File.ReadAllBytes(filename));
            // Dropping four Base64 characters removes exactly three source bytes, since each
            // four-character group encodes three bytes, so the rest stays valid Base64.
            if (text.StartsWith("77u/"))
            {
                text = text.Substring(4);
            }
            this.Parameters.Add(parameter, text);
        }

        private static string GetFullFileName(string filename)
        {
            // Names ending in .xml, in any case, resolve against the XML folder; all others,
            // including names without an extension, resolve against the documents folder.
            string defaultPath = DefaultPathDocuments;
            if (Path.GetExtension(filename)?.Equals(
                ".xml",
                StringComparison.OrdinalIgnoreCase) ?? false)
            {
                defaultPath = DefaultPathXml;
            }
            return FileHandler.AddDefaultPathToRelativeFilename(filename, defaultPath);
        }

        public void ParseParameters(string parameters)
        {
            string[] array = parameters.Split('\n');
            // Stepping by two pairs line i with line i+1; with five lines only two pairs are read
            // and the last line is ignored.
            for (int i = 0; i < array.Length - 1; i += 2)
            {
                string text = array[i].ToLower();
                string value = array[i + 1];
                if (!this.HandleSpecialParameter(text, value))
                {
                    this.Parameters.Add(text, value);
                }
            }
            this.CheckMissingParameters();
        }

        public int TimeoutIterationCount { get; private set; } = 3600;

        public Dictionary<string, string> Parameters { get; } = new Dictionary<string, string>();

        private const string XmlContentParameter = "base64xmlfilecontent";

        private const string XmlParameter = "xmlfile";

        private const string TimeoutParameter = "timeout";

        private const string ImportFileParameter = "importfile";

        private const string ImportFileContentParameter = "base64importfilecontent";

        private const string ImportFileExtensionParameter = "importfileextension";

        private const string DefaultPathXml = "$(MD_XML)";

        private const string DefaultPathDocuments = "$(MD_DOCUMENTS)";
    }
}
