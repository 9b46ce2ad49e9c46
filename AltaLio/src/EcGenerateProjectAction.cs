using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using AltaLio.Schematic.Generator;
using AltaLio.Schematic.Serializers;

namespace AltaLio
{
    /// <summary>
    /// Generates the schematic of an instruction file: /ecfile:&lt;EecRoot file&gt; /generate_for:&lt;caller&gt;.
    /// The project is the one OpenProject names, else the open project whose folder holds the file.
    /// The messages go back as the JSON of an Info in the parameter "_result".
    /// </summary>
    public class EcGenerateProjectAction : IEplAction
    {
        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = "EcGenerateProjectAction";
            Ordinal = 20;
            return true;
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }

        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            string ecFile = string.Empty;
            oActionCallingContext.GetParameter("ecfile", ref ecFile);
            EecRootType root;
            using (var stream = File.OpenRead(ecFile))
                root = (EecRootType)new XmlSerializer(typeof(EecRootType)).Deserialize(stream);

            var info = new Info();
            Project project = GetProject(root, ecFile);
            if (project == null)
                info.add(APIError.PROJECT_NOT_OPEN, ecFile);
            else
                Generate(project, root, info);

            oActionCallingContext.AddParameter("_result", info.toJSON());
            return true;
        }

        private static Project GetProject(EecRootType root, string ecFile)
        {
            var projectManager = new ProjectManager();
            if (root.OpenProject != null && !string.IsNullOrEmpty(root.OpenProject.FileName))
                return projectManager.OpenProject(root.OpenProject.FileName);
            string folder = Path.GetDirectoryName(Path.GetFullPath(ecFile));
            return projectManager.OpenProjects.FirstOrDefault(p =>
                string.Equals(Path.GetFullPath(p.ProjectDirectoryPath).TrimEnd(Path.DirectorySeparatorChar), folder, StringComparison.OrdinalIgnoreCase));
        }

        private static void Generate(Project project, EecRootType root, Info info)
        {
            var generator = new SchematicGenerator(project, root.GenerationSettingsType, info);
            using (var progress = new Progress("SimpleProgress"))
            {
                generator.BeforeTypicalInstructionProcessing = progress.SetActionText;
                generator.AfterTypicalInstructionProcessing = (sender, args) => args.Cancelled = progress.Canceled();
                generator.ClearePageCacheBeforeNewGeneration();
                try
                {
                    foreach (TypicalDataType typical in root.TypicalsList)
                        generator.ProcessTypical(typical);
                }
                catch (Exception)
                {
                    // What ends the generation has put its message into info: a stopper, an error with BreakOnErrors,
                    // or an exception of an instruction (API_EXCEPTION).
                }
            }
            generator.SaveLogFile();
        }
    }
}
