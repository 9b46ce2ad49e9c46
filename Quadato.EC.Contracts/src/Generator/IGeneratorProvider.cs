/*
 * Contract for exporting macro transfer objects to files and for generating from an XML file into
 * a named target project.
 */
using System.Collections.Generic;

namespace Quadato.EC.Contracts.Generator
{
    public interface IGeneratorProvider
    {
        void ExportMacrosToFiles(IList<IMacroCommunicationObject> macros);
        string Generate(string targetProjectName, string xmlfile);
    }
}
