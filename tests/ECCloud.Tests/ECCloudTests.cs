/*
 * Runs xUnit tests of the EC cloud add-in inside a host runner that one HostFixture builds and
 * every test of the class shares. The fixture points the settings file at a temp folder, maps the
 * macro and project folders there, then loads the add-in and generator assemblies and initialises
 * the runner. Each test's constructor clears the instance registry and registers a project
 * service, so every test starts from the same registrations. The helper Edz builds base64 zip
 * archives from name/content pairs, and Entries reads the sorted entry names back. Parallel test
 * runs are turned off because the settings variable and the instance registry are process-wide.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.EC.Contracts.Common;
using Quadato.EC.Contracts.Generator;
using Quadato.EC.Contracts.Macro;
using Quadato.HostRunner;
using Quadato.IxmeZo.ECCloud;
using Quadato.IxmeZo.ECCloud.UI.BrowserBinding;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ECCloud.Tests
{
    /// <summary>The host runner with 013 and the generator (025) loaded; settings and folders in a temp folder.</summary>
    public class HostFixture
    {
        /// <summary>
        /// A Guid in "N" format is 32 hex digits with no dashes, so each fixture gets its own
        /// folder and runs never share settings or files.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "eccloud" + Guid.NewGuid().ToString("N"));
        public readonly StringWriter Output = new StringWriter();
        public readonly Runner Runner;

        public HostFixture()
        {
            // This is set before any Settings object is created, so every setting written below,
            // and by the runner, lands in this temp file.
            Environment.SetEnvironmentVariable("QUADATO_SETTINGS", Path.Combine(Dir, "settings.txt"));
            foreach (string name in new[] { "MD_MACROS", "MD_PROJECTS" })
            {
                Directory.CreateDirectory(Path.Combine(Dir, name));
                // Each path variable is mapped to the folder just created, so macros and projects
                // opened later resolve inside Dir.
                new Settings().SetStringSetting("USER.PATHMAP." + name, Path.Combine(Dir, name), 0);
            }
            // The runner writes its messages to Output, which a test later searches for add-in
            // errors; both assemblies are loaded before Init.
            Runner = new Runner(Output);
            Runner.Load(typeof(EdzHandler).Assembly.Location);
            Runner.Load(typeof(AltaLio.EcGenerateProjectAction).Assembly.Location);
            Runner.Init();
        }

        /// <summary>An open project whose folder holds the given macro files (Macros/) and EC files (EC/).</summary>
        public Project OpenProject(string name, params string[] files)
        {
            // An empty link file is enough here for the project manager to open a project named
            // after it.
            string file = Path.Combine(Dir, "MD_PROJECTS", name + ".elk");
            File.WriteAllText(file, "");
            Project project = new ProjectManager().OpenProject(file);
            // The files arguments come in pairs of relative path and content, so an odd count
            // throws at files[i + 1]; for example ("Macros/a.ema", Macro) writes Macro to
            // Macros/a.ema.
            for (int i = 0; i < files.Length; i += 2)
            {
                // The parent folder is created first so nested paths such as Macros/sub/b.ema can
                // be written.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(project.ProjectDirectoryPath, files[i])));
                File.WriteAllText(Path.Combine(project.ProjectDirectoryPath, files[i]), files[i + 1]);
            }
            return project;
        }
    }

    /// <summary>
    /// With IClassFixture, xUnit builds one HostFixture and passes that same instance to each test
    /// of this class.
    /// </summary>
    public class ECCloudTests : IClassFixture<HostFixture>
    {
        /// <summary>
        /// The macro has a text and one placeholder named P; one test swaps 'P' for 'Q' to get a
        /// second variant with different content.
        /// </summary>
        const string Macro = "<Macro x='10' y='50' width='40' height='30'><Text x='15' y='60'/><PlaceHolder x='20' y='55' name='P' variables='DT'/></Macro>";
        readonly HostFixture m_host;

        public ECCloudTests(HostFixture host)
        {
            m_host = host;
            // xUnit creates a new class instance per test, so clearing here keeps registrations
            // from one test out of the next.
            InstanceRegistry.Clear();
            // what Init registers, with the host's project service itself (013's wrapper names Dispatcher.Invoke, which Mono lacks)
            InstanceRegistry.SetImplementation(typeof(IProjectService), new XEcTProjectService());
        }

        /// <summary>Answers with the call (003's RpcProvider.CallAction names Dispatcher.Invoke overloads Mono lacks).</summary>
        class EchoRpc : IRpcProvider
        {
            /// <summary>
            /// Echoing the action makes the exact string a handler forwards visible to the
            /// assertion.
            /// </summary>
            public string CallAction(string action) { return "rpc:" + action; }
        }

        /// <summary>
        /// Decodes the base64, opens the zip and turns backslashes into slashes, so names compare
        /// the same whatever separator the archive used; the names are sorted so order in the
        /// archive does not matter.
        /// </summary>
        static string[] Entries(string base64Zip)
        {
            using (var zip = new ZipArchive(new MemoryStream(Convert.FromBase64String(base64Zip))))
                return zip.Entries.Select(e => e.FullName.Replace('\\', '/')).OrderBy(n => n).ToArray();
        }

        /// <summary>
        /// The archive is left open on the stream so the bytes can still be read after disposing
        /// it, which is what writes the zip's central directory; reading before that disposal would
        /// give an incomplete zip.
        /// </summary>
        static string Edz(params string[] files)
        {
            var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                for (int i = 0; i < files.Length; i += 2)
                    using (var writer = new StreamWriter(zip.CreateEntry(files[i]).Open()))
                        writer.Write(files[i + 1]);
            return Convert.ToBase64String(ms.ToArray());
        }

        [Fact]
        public void ConnectInitRegistersTheServicesOnceAndTheAutoExportSetting()
        {
            // The constructor's registration is cleared so that only what Init registers is
            // checked.
            InstanceRegistry.Clear();
            CogineerInit.Init();
            var rpc = InstanceRegistry.GetImplementation<IRpcProvider>();
            // Calling Init a second time must keep the first IRpcProvider instance, which the Same
            // assertion checks.
            CogineerInit.Init();
            Assert.Same(rpc, InstanceRegistry.GetImplementation<IRpcProvider>());
            Assert.IsType<Quadato.IxmeZo.ECCloud.DispatchingHelper.ProjectService>(InstanceRegistry.GetImplementation<IProjectService>());
            Assert.True(new Settings().GetBoolSetting("USER.Quadato@IxmeZo@EC.AutoExportMacros", 0));

            // the add-in loaded in the runner: its callbacks return true and the RPC action is the host's by name
            Assert.DoesNotContain("ECCloudAddIn", m_host.Output.ToString());
            Assert.NotNull(new ActionManager().FindAction("CallEcRpcProviderAction"));
        }

        [Fact]
        public void EdzArchiveIsExtractedFlatIntoTheMacroCacheKeepingCachedMacros()
        {
            // the generation that follows (003's EvriLia.Generate names Dispatcher.Invoke, which Mono lacks) is followed through the code
            string macro = Path.Combine(MacroCache.GetMacroCacheDirectory(), "edz-" + Guid.NewGuid() + ".ema");
            // The chunked handler is reset, then fed the base64 text in two pieces split at
            // character 10, and generates from the joined text.
            var chunked = new ChunkedEdzHandler();
            string edz = Edz("lib/" + Path.GetFileName(macro), Macro, "ec-instructions.xml", "<EecRoot><Settings/><Typicals/></EecRoot>");
            chunked.ResetEdzContent();
            chunked.AppendEdzContent(edz.Substring(0, 10));
            chunked.AppendEdzContent(edz.Substring(10));
            chunked.GenerateWithGivenEdzContent();
            Assert.Equal(Macro, File.ReadAllText(macro));
            // A second archive with the same macro name but the content "changed" must leave the
            // cached file as it was.
            new EdzHandler().GenerateFromEdzWithUseMacroCache(Edz(Path.GetFileName(macro), "changed", "ec-instructions.xml", "<EecRoot/>"));
            Assert.Equal(Macro, File.ReadAllText(macro));
            Assert.False(File.Exists(Path.Combine(MacroCache.GetMacroCacheDirectory(), "ec-instructions.xml")));
            // The running flag is checked after a normal import and again after the failed one
            // below, so it is cleared in both cases.
            Assert.False(EdzHandler.IsImportRunning());

            // Text that is not base64 comes back as an error message mentioning Base-64 instead of
            // an exception.
            Assert.Contains("Base-64", new EdzHandler().GenerateFromEdzWithUseMacroCache("not base64!"));
            Assert.False(EdzHandler.IsImportRunning());
        }

        [Fact]
        public void EdzArchiveWithAFolderEntryStillExtractsTheMacrosInIt()
        {
            string macro = Path.Combine(MacroCache.GetMacroCacheDirectory(), "edz-" + Guid.NewGuid() + ".ema");
            // The empty "lib/" folder entry comes before the file inside it, and extraction must
            // skip past it.
            new EdzHandler().GenerateFromEdzWithUseMacroCache(Edz("lib/", "", "lib/" + Path.GetFileName(macro), Macro, "ec-instructions.xml", "<EecRoot/>"));
            Assert.Equal(Macro, File.ReadAllText(macro));
        }

        [Fact]
        public void ProjectProviderListsOpenProjectsAndZipsTheSelectedMacroProject()
        {
            // b.ema gets a trailing space so its checksum differs from a.ema's; EC/data.xml is the
            // only EC file.
            Project project = m_host.OpenProject("Lib", "Macros/a.ema", Macro, "Macros/sub/b.ema", Macro + " ", "EC/data.xml", "<x/>");
            project.Properties.PROJ_GUID = "guid-1";
            var provider = new ProjectProviderHandler();
            Assert.Contains(Path.Combine(m_host.Dir, "MD_PROJECTS", "Lib"), JsonConvert.DeserializeObject<string[]>(provider.GetNamesOfOpenSchematicProjects()));
            Assert.True(provider.IsValidProject("Lib.elk"));
            Assert.False(provider.IsValidProject("None.elk"));

            // Setting the current macro project id is what makes GetSelectedMacroProject return
            // this project.
            XEcProjectManager.Instance.CurrentMacroProjectId = (ushort)project.DatabaseIdentifier;
            string selected = provider.GetSelectedMacroProject();
            // The JSON holds Path, Id and Name in that order; JsonConvert.ToString quotes and
            // escapes the path the same way the handler does.
            Assert.Equal("{\"Path\":" + JsonConvert.ToString(project.ProjectLinkFilePath) + ",\"Id\":\"guid-1\",\"Name\":\"Lib\"}", selected);

            // The zip names the macro folder in lower case, keeps its subfolder and puts the EC
            // file at the root.
            Assert.Equal(new[] { "data.xml", "macros/a.ema", "macros/sub/b.ema" }, Entries(provider.GetContentOfMacroProjectAsZip(selected)));
            string a = Quadato.IxmeZo.ECCloud.DispatchingHelper.MacroChecksumCalc.CalcMacroChecksum(Path.Combine(project.ProjectDirectoryPath, "Macros", "a.ema"));
            string b = Quadato.IxmeZo.ECCloud.DispatchingHelper.MacroChecksumCalc.CalcMacroChecksum(Path.Combine(project.ProjectDirectoryPath, "Macros", "sub", "b.ema"));
            // The hashed zip renames each macro to its checksum plus .ema; the expected names are
            // sorted because Entries sorts.
            Assert.Equal(new[] { "data.xml", "macros/" + a + ".ema", "macros/" + b + ".ema" }.OrderBy(n => n), Entries(provider.GetHashedContentOfMacroProjectAsZip(project.ProjectLinkFilePath)));
            // Only the EC file is included in this zip, with no macros.
            Assert.Equal(new[] { "data.xml" }, Entries(provider.GetCogineerDataOfMacroProjectAsZip(project.ProjectLinkFilePath)));
        }

        [Fact]
        public void MacroDataProviderReturnsNewHashesOnlyForChangedMacrosAndServesThemFromTheCache()
        {
            Project project = m_host.OpenProject("Variants", "Macros/v1.ema", Macro, "Macros/v2.ema", Macro.Replace("'P'", "'Q'"));
            var provider = new CloudMacroDataHandler();
            string v1 = Quadato.IxmeZo.ECCloud.DispatchingHelper.MacroChecksumCalc.CalcMacroChecksum(Path.Combine(project.ProjectDirectoryPath, "Macros", "v1.ema"));
            // v1 carries its current checksum and v2 the value "old", so only v2 should be
            // reported as changed.
            var variants = new[] { new VariantReference(new MacroReference("v1.ema", v1), 0, 0), new VariantReference(new MacroReference("v2.ema", "old"), 0, 0) };

            var changed = JsonConvert.DeserializeObject<VariantReference[]>(provider.UpdateMacrosAndGetNewHashes("Variants", JsonConvert.SerializeObject(variants)));
            string v2 = Assert.Single(changed).MacroReference.CheckSum;
            Assert.Equal("v2.ema", changed[0].MacroReference.FileName);
            // The new checksum is 32 lower-case hex digits.
            Assert.Matches("^[0-9a-f]{32}$", v2);
            // A changed macro is also copied into the MD_MACROS folder.
            Assert.True(File.Exists(Path.Combine(m_host.Dir, "MD_MACROS", "v2.ema")));
            Assert.True(provider.IsHashedMacroInCache(JsonConvert.SerializeObject(changed[0])));
            Assert.Contains(v2, JsonConvert.DeserializeObject<string[]>(provider.GetCachedMacrosHashes()));
            // Zipped by hash, the single changed macro is named after its checksum; the next call
            // zips both variants under their file names.
            Assert.Equal(new[] { v2 + ".ema" }, Entries(provider.GetMacrosAsZippedFolder(JsonConvert.SerializeObject(changed))));
            Assert.Equal(new[] { "v1.ema", "v2.ema" }, Entries(provider.UpdateMacrosAndGetDataAsZippedFolder("Variants", JsonConvert.SerializeObject(variants))));

            // a macro the page stores, and the placeholders of a variant
            var stored = new VariantReference(new MacroReference("s.ema", "feed" + Guid.NewGuid().ToString("N")), 0, 0);
            // Stores two bytes, given as base64, under the reference's hash, after which the cache
            // reports it as present.
            provider.StoreHashedMacroInCache(JsonConvert.SerializeObject(stored), Convert.ToBase64String(new byte[] { 1, 2 }));
            Assert.True(provider.IsHashedMacroInCache(JsonConvert.SerializeObject(stored)));
            // The second variant's placeholder data shows the renamed placeholder Q.
            Assert.Contains("\"Name\":\"Q\"", provider.GetPlaceholderData(JsonConvert.SerializeObject(variants[1])));
        }

        [Fact]
        public void SettingsConfigurationAndTranslationObjectsAnswerThePage()
        {
            // With no IRpcProvider registered the setting reads as an empty string; with EchoRpc
            // the request is forwarded as "GetSetting <name>".
            Assert.Equal("", new SettingsProviderHandler().GetSetting("USER.Test.Page"));
            InstanceRegistry.SetImplementation(typeof(IRpcProvider), new EchoRpc());
            Assert.Equal("rpc:GetSetting USER.Test.Page", new SettingsProviderHandler().GetSetting("USER.Test.Page"));
            Assert.Equal("rpc:OpenProject a b", new RpcProviderHandler().CallAction("OpenProject a b"));

            Assert.Equal("", new ConfigurationDataHandler().Load("Config"));
            new XEcTConfigurationRepository().StoreConfiguration("Config", new byte[] { 7 });
            // The stored single byte 7 comes back as base64, which is "Bw==".
            Assert.Equal("Bw==", new ConfigurationDataHandler().Load("Config"));

            new TranslationHandler().ExportMissingWords("en_US", "de_DE", "en_US@Pump;");
            // HostAction.Log records the host action's command line, so the assertion checks the
            // parameter names and the order in which the words are passed.
            Assert.Contains("XTrExportMisTransFromExtDataAction srclanguage=en_US languages=de_DE multilangdata=en_US@Pump;", HostAction.Log);
        }
    }
}
