// Host stand-in (not the real platform): the host's parts import, run by the parts-management add-in (023).
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.MasterData;
using Quadato.ObsaDex.Tools;

namespace Quadato.DorvaLix.ApplicationFramework
{
    /// <summary>Imports the parts of an EDZ file "SourceFile" (7z with items/partxml/*.xml) into the parts database, in the mode
    /// "Modus" (numbered as MDPartsManagement.ImportMode), and into the open project whose DatabaseIdentifier is "DatabaseId".
    /// A failure is left in the context (GetException).</summary>
    class XPartsManagementImport : HostAction
    {
        protected override bool Run(ActionCallingContext ctx)
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            try
            {
                ArchiverPack.unpackFiles7z(Get(ctx, "SourceFile"), folder);
                int mode;
                int.TryParse(Get(ctx, "Modus"), out mode);
                Project project = new ProjectManager().OpenProjects.FirstOrDefault(p => p.DatabaseIdentifier.ToString() == Get(ctx, "DatabaseId"));
                string partsFolder = Path.Combine(folder, "items", "partxml");
                foreach (string file in Directory.Exists(partsFolder) ? Directory.GetFiles(partsFolder, "*.xml") : new string[0])
                {
                    new MDPartsManagement().ImportParts(file, "", (MDPartsManagement.ImportMode)mode, false, MDPartsManagement.ImportIdentifier.UniqueID, "");
                    var doc = new XmlDocument();
                    doc.Load(file);
                    foreach (XmlElement part in doc.SelectNodes("//partsmanagement/part"))
                    {
                        string partNr = part.GetAttribute("P_ARTICLE_PARTNR");
                        if (project != null && !project.Articles.Any(a => a.PartNr == partNr))
                            new Article(project, partNr, (part.SelectSingleNode("variant") as XmlElement)?.GetAttribute("P_ARTICLE_VARIANT") ?? "").LoadFromMasterdata();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                ctx.SetException(new BaseException("Import failed: " + e.Message, MessageLevel.Error));
                return false;
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
