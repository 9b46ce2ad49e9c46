/*
 * Extends batch parameter parsing with a macro library name and an export-mode switch, both
 * checked before the base class sees a pair. The library name is completed to a full project path
 * and kept in MacroLibrary. The extra check refuses a run without a library after the base
 * requirements pass.
 */
using System;
using System.IO;
using Eplan.ECBridge;

namespace Quadato.IxmeZo.EC
{
    internal class BatchParameterDictionaryOnPremise : BatchParameterDictionary
    {
        protected override void CheckMissingParameters()
        {
            base.CheckMissingParameters();
            if (string.IsNullOrEmpty(MacroLibrary))
            {
                throw new ArgumentException((XEcResstringProvider.GetErrMissingParameter().Replace("%1", LibraryParameter)));
            }
        }

        protected override bool HandleSpecialParameter(string parameter, string value)
        {
            if (parameter.Equals(LibraryParameter, StringComparison.OrdinalIgnoreCase))
            {
                MacroLibrary = GetMacroLibName(value);
                return true;
            }
            if (parameter.Equals(ExportmacrosParameter, StringComparison.OrdinalIgnoreCase))
            {
                // int.Parse throws on a non-numeric value; any non-zero number selects the first
                // mode and zero the second, and the setting is static, so it outlasts this
                // instance.
                XEcTMacroDataProvider.ExportMode = (int.Parse(value) != 0)
                    ? XEcTMacroDataProvider.TExportMode.emExportAllMacros : XEcTMacroDataProvider.TExportMode.emExportAllMacrosBefore800;

                return true;
            }
            return base.HandleSpecialParameter(parameter, value);
        }

        private static string GetMacroLibName(string library)
        {
            // Only a name without an extension gets one, e.g. "Lib" becomes "Lib.elk" before the
            // project path is added.
            if (string.IsNullOrEmpty(Path.GetExtension(library)))
            {
                library += ".elk";
            }
            library = XEcTProjectService.AddPathToPrjName(library);
            return library;
        }

        public string MacroLibrary = string.Empty;

        private const string LibraryParameter = "macroprojectname";

        private const string ExportmacrosParameter = "exportallmacros";
    }
}
