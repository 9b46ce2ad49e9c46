/*
 * Runs the extension's services inside a host runner against a temporary settings file and folder
 * tree. Test parallelization is off because all tests share the host's static registries and
 * settings. HostFixture prepares the path map, two add-on entries and an install.xml, loads two
 * assemblies and calls Init once for the test class. ECTests then calls private RpcProvider and
 * generator methods through reflection and opens empty projects as macro projects. It checks
 * settings, the dictionary, checksums, the idle watcher, browser bindings and batch parameters.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.HEServices;
using Quadato.EC.Contracts.Common;
using Quadato.EC.Contracts.UI;
using Quadato.HostRunner;
using Quadato.IxmeZo.EC;
using Quadato.IxmeZo.EC.DispatchingHelper;
using Quadato.IxmeZo.EC.SilentMode;
using Quadato.IxmeZo.EC.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EC.Tests
{
    /// <summary>The host runner with 003 and 025 loaded and the extension stand-ins installed in Cogineer/bin.</summary>
    public class HostFixture
    {
        /// <summary>
        /// One unique temporary folder holds the settings file, the path-mapped folders and the
        /// projects for the whole class.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "ec" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The local add-on folder beside the test binaries; its install.xml is written here, and
        /// GetAddonPath is expected to return this folder.
        /// </summary>
        public readonly string Ext = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cogineer");
        /// <summary>
        /// Collects the runner's output so tests can check what was written during Init.
        /// </summary>
        public readonly StringWriter Output = new StringWriter();
        public readonly Runner Runner;

        public HostFixture()
        {
            // Sends all settings into the temporary folder before the first Settings instance is
            // created.
            Environment.SetEnvironmentVariable("QUADATO_SETTINGS", Path.Combine(Dir, "settings.txt"));
            var settings = new Settings();
            foreach (string name in new[] { "MD_MACROS", "MD_PROJECTS", "MD_XML", "MD_DOCUMENTS", "TMP" })
            {
                Directory.CreateDirectory(Path.Combine(Dir, name));
                // Each path map key points at its own newly created folder, e.g.
                // USER.PATHMAP.MD_PROJECTS at Dir/MD_PROJECTS.
                settings.SetStringSetting("USER.PATHMAP." + name, Path.Combine(Dir, name), 0);
            }
            File.WriteAllText(Path.Combine(Ext, "install.xml"), "<install/>");
            // The modifier and path lists share their indices: index 0 is the cloud entry, whose
            // install.xml lies in a CFG folder that is never created, and index 1 is the local
            // entry in Ext.
            settings.SetStringSetting("STATION.SYSTEM.PATH.ADDONS.APPMODIFIER", "CogineerCloud", 0);
            settings.SetStringSetting("STATION.SYSTEM.PATH.ADDONS.APPMODIFIER", "Cogineer", 1);
            settings.SetStringSetting("STATION.SYSTEM.PATH.ADDONS", Path.Combine(Dir, "Cloud", "CFG", "install.xml"), 0);
            settings.SetStringSetting("STATION.SYSTEM.PATH.ADDONS", Path.Combine(Ext, "install.xml"), 1);
            // Both assemblies are loaded before Init runs.
            Runner = new Runner(Output);
            Runner.Load(typeof(RpcProvider).Assembly.Location);
            Runner.Load(typeof(AltaLio.EcGenerateProjectAction).Assembly.Location);
            Runner.Init();
        }

        public Project OpenProject(string name)
        {
            // The project file is an empty .elk in MD_PROJECTS, and OpenProject is given its full
            // path.
            string file = Path.Combine(Dir, "MD_PROJECTS", name + ".elk");
            File.WriteAllText(file, "");
            return new ProjectManager().OpenProject(file);
        }
    }

    public class ECTests : IClassFixture<HostFixture>
    {
        /// <summary>
        /// A minimal instruction document: a log level and an empty Typicals list.
        /// </summary>
        const string Empty = "<EecRoot><Settings><LogLevel>Messages</LogLevel></Settings><Typicals/></EecRoot>";
        readonly HostFixture m_host;
        /// <summary>
        /// Built with null as its only argument; every reflection call of a test runs on this
        /// provider.
        /// </summary>
        readonly RpcProvider m_rpc = new RpcProvider(null);

        public ECTests(HostFixture host)
        {
            m_host = host;
        }

        [Fact]
        public void AddInRegistersTheServicesButTheLicenceRefusesSoTheRetryIsSubscribed()
        {
            // The add-in's OnInit line must not appear in the output collected during Init.
            Assert.DoesNotContain("ECAddIn.OnInit ", m_host.Output.ToString());
            Assert.IsType<RpcProvider>(InstanceRegistry.GetImplementation<IRpcProvider>());
            Assert.IsType<BrowserService>(InstanceRegistry.GetImplementation<IBrowserService>());
            Assert.True(new Settings().GetBoolSetting("USER.Quadato@IxmeZo@EC.AutoExportMacros", 0));
            // the retry on each add-on registration runs and is refused again: the handler stays subscribed
            Assert.Equal(1, new EventManager().Send("onAddOnRegistered.String.App", new EventParameterString()));
            Assert.Equal(1, new EventManager().Send("onAddOnRegistered.String.App", new EventParameterString()));
        }

        [Fact]
        public void AddonPathIsTheFolderOfInstallXmlOrItsParentForACfgFolder()
        {
            // The local install.xml lies directly in Ext, so the add-on path is Ext itself.
            Assert.Equal(m_host.Ext, Utility.GetAddonPath(Utility.AddonType.Cogineer));
            // The cloud install.xml sits in a CFG folder, so the add-on path is that folder's
            // parent, Dir/Cloud.
            Assert.Equal(Path.Combine(m_host.Dir, "Cloud"), Utility.GetAddonPath(Utility.AddonType.CogineerCloud));
            var settings = new Settings();
            Assert.Equal(-1, Utility.FindAddon("cogineer", settings));
        }

        /// <summary>An RPC command's own method: CallAction itself names Dispatcher.Invoke overloads Mono lacks.</summary>
        string Rpc(string command, params object[] args)
        {
            // Finds the method by name and by the runtime types of the arguments, static or
            // instance and non-public; if no overload matches, GetMethod returns null.
            return (string)typeof(RpcProvider).GetMethod(command, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance,
                null, args.Select(a => a.GetType()).ToArray(), null).Invoke(m_rpc, args);
        }

        [Fact]
        public void RpcReadsAndWritesSettingsAndAnswersTheHostQuestions()
        {
            // A command takes one space-separated string, the key and then the value, and the
            // value keeps its spaces ("hello world").
            Assert.Equal("", Rpc("SetStringSetting", "USER.Test.Value hello world"));
            // GetSetting takes a key and an index; a missing key gives null, and a set command
            // without a value gives the error text.
            Assert.Equal("hello world", Rpc("GetSetting", "USER.Test.Value 0"));
            Assert.Null(Rpc("GetSetting", "USER.Test.Missing 0"));
            Assert.Equal("Invalid parameter count", Rpc("SetStringSetting", "USER.Test.Value"));
            // The GUI language is never written in this test, and en_US comes back.
            Assert.Equal("en_US", Rpc("GetSetting", "USER.SYSTEM.GUI.LANGUAGE 0"));
            new Settings().SetStringSetting("USER.SYSTEM.GUI.ONLINE_HELP_URL", "https://help.local", 0);
            new Settings().SetStringSetting("USER.SYSTEM.GUI.HELP_LANGUAGE", "de_DE", 0);
            // The help URL joins the online help URL, a fixed path with 2.6, and the help language
            // with _ turned into -, so de_DE gives de-DE.
            Assert.Equal("https://help.local/help/cogineer/2.6/de-DE/Cogineer_help.htm", Utility.GetHelpUrl());
            Assert.Equal("True", Rpc("IsActionAvailable", "TranslateCogineerData"));
            Assert.Equal("False", Rpc("IsActionAvailable", "NoSuchAction"));
            // A known level as the first word gives an empty answer; an unknown one is named in
            // the error.
            Assert.Equal("", Rpc("AddSystemMessage", "Warning careful"));
            Assert.Equal("Unknown MessageLevel: Loud", Rpc("AddSystemMessage", "Loud careful"));
            string xml = Path.Combine(m_host.OpenProject("Cmd").ProjectDirectoryPath, "gen.xml");
            File.WriteAllText(xml, Empty);
            // The command line is split into the action name and /name:value arguments, and the
            // instruction file lies in an open project's folder.
            Assert.Equal("True", Rpc("ExecuteCommandLine", "EcGenerateProjectAction /ecfile:" + xml));
            Assert.Equal("False", Rpc("ExecuteCommandLine", "NoSuchAction /a:b"));
        }

        [Fact]
        public void PatIsStoredEncryptedAndProjectSettingsNeedTheMacroProject()
        {
            // The raw stored value differs from the text that was set, while GetSetting through
            // the provider returns the plain text.
            Rpc("SetStringSetting", "USER.Eplan@IxmeZo@EC.PAT secret");
            Assert.NotEqual("secret", new Settings().GetStringSetting("USER.Eplan@IxmeZo@EC.PAT", 0));
            Assert.Equal("secret", Rpc("GetSetting", "USER.Eplan@IxmeZo@EC.PAT 0"));

            // With macro project id 0, PROJECT settings are refused.
            XEcProjectManager.Instance.CurrentMacroProjectId = 0;
            Assert.Equal("Macroproject is missing", Rpc("SetStringSetting", "PROJECT.EC.Mode a"));
            XEcProjectManager.Instance.CurrentMacroProjectId = (ushort)m_host.OpenProject("Settings").DatabaseIdentifier;
            // With an open project as the macro project, the value after the key keeps its space.
            Assert.Equal("", Rpc("SetStringSetting", "PROJECT.EC.Mode a b"));
            Assert.Equal("a b", Rpc("GetSetting", "PROJECT.EC.Mode"));
            // PROJECT-prefixed keys are not written to the user settings under the bare key.
            Assert.False(new Settings().ExistSetting("EC.Mode"));
        }

        [Fact]
        public void RpcImportsTextsIntoTheHostDictionaryOfTheMacroProject()
        {
            XEcProjectManager.Instance.CurrentMacroProjectId = 0;
            // Without a macro project there is no dictionary, and the answer is null.
            Assert.Null(Rpc("ImportStringIntoDictionary", "Pump"));
            XEcProjectManager.Instance.CurrentMacroProjectId = (ushort)m_host.OpenProject("Translate").DatabaseIdentifier;
            // Texts are separated by newlines; each becomes an en_US entry and reads back as
            // en_US@text;.
            Assert.Equal("", Rpc("ImportStringIntoDictionary", "Pump\nValve"));
            Assert.Equal("en_US@Valve;", new Translate().TranslateText("Valve", null).GetAsString());
            // Ampersand and angle brackets pass through unchanged.
            Assert.Equal("", Rpc("ImportStringIntoDictionary", "Pump & Valve <DN50>"));
            Assert.Equal("en_US@Pump & Valve <DN50>;", new Translate().TranslateText("Pump & Valve <DN50>", null).GetAsString());
        }

        /// <summary>EvriLia's generation as its Generate runs it without a dispatcher (Generate names Dispatcher.Invoke).</summary>
        static void Generate(string file, bool bridge)
        {
            try
            {
                // Calls the private RunGeneration directly with the file and the bridge flag.
                typeof(Quadato.IxmeZo.EC.Generator.EvriLia).GetMethod("RunGeneration", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(new Quadato.IxmeZo.EC.Generator.EvriLia(null), new object[] { file, bridge });
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the inner exception so Assert.Throws sees the generator's own exception
                // type and message.
                throw e.InnerException;
            }
        }

        [Fact]
        public void GenerationRunsTheHostActionAndThrowsItsFirstMessage()
        {
            string xml = Path.Combine(m_host.OpenProject("Gen").ProjectDirectoryPath, "gen.xml");
            File.WriteAllText(xml, Empty);
            // Both bridge settings complete for a file inside an open project.
            Generate(xml, false);
            Generate(xml, true);
            // a project that is not open: the action's message is the instruction file
            string closed = Path.Combine(m_host.Dir, "closed.xml");
            // The file lies outside every open project folder.
            File.WriteAllText(closed, Empty);
            Assert.Equal(closed, Assert.Throws<Exception>(() => Generate(closed, false)).Message);
        }

        [Fact]
        public void PatCheckAsksTheCheckServiceWithTheTokenAsBearer()
        {
            // A random port from 53000 to 53999 makes a clash with a port still in use less
            // likely; the server is set up with token-1.
            using (var server = new Quadato.PatCheckServer.Server(53000 + new Random().Next(1000), "token-1"))
            {
                new Settings().SetStringSetting("USER.Eplan@IxmeZo@EC.PATCheckURL", server.Url, 0);
                Assert.True(PatCheck.CheckPat("token-1"));
                Assert.False(PatCheck.CheckPat("wrong"));
                Assert.True(PatCheck.CheckPat("token-1") && PatCheck.CheckPat("token-1"));   // each answer is closed
                // Replacing checkPAT sends the request to a different path, and the check then
                // fails.
                new Settings().SetStringSetting("USER.Eplan@IxmeZo@EC.PATCheckURL", server.Url.Replace("checkPAT", "other"), 0);
                Assert.False(PatCheck.CheckPat("token-1"));
            }
        }

        [Fact]
        public void ExtensionActionsBehindTheTranslateActionRunByNameFromTheAddonFolder()
        {
            // The action itself names BrowserUtility (WPF fields Mono can't load): its id and licence steps are followed through the code.
            File.WriteAllLines(Path.Combine(m_host.Ext, "bin", "Translations.txt"), new[] { "en_US\tMotor", "de_DE\tAntrieb" });
            string result;
            // The file holds language and text lines separated by a tab; RemoveTranslation with
            // de_DE returns the remaining en_US line.
            Assert.True(Utility.CallExternalCogineerAction("RemoveTranslation", "de_DE", out result));
            Assert.Equal("en_US\tMotor", result);
            // An unknown action returns false and leaves the out value null.
            Assert.False(Utility.CallExternalCogineerAction("NoSuchAction", "", out result));
            Assert.Null(result);
        }

        [Fact]
        public void ChecksumIgnoresVolatileAttributesAndItemIds()
        {
            string macros = Path.Combine(m_host.Dir, "MD_MACROS");
            // a and b differ only in Build, Version and the number after the slash in A, while c
            // differs in B, so a and b hash alike and c does not.
            File.WriteAllText(Path.Combine(macros, "a.ema"), "<O Build=\"1\" Version=\"2.9\" A=\"17/123\" B=\"x\"/>");
            File.WriteAllText(Path.Combine(macros, "b.ema"), "<O Build=\"7\" Version=\"3.0\" A=\"17/456\" B=\"x\"/>");
            File.WriteAllText(Path.Combine(macros, "c.ema"), "<O Build=\"1\" Version=\"2.9\" A=\"17/123\" B=\"y\"/>");

            string a = MacroChecksumCalc.CalcMacroChecksum("a.ema");
            Assert.Matches("^[0-9a-f]{32}$", a);
            // Bare names are looked up in MD_MACROS, and a full path gives the same result.
            Assert.Equal(a, MacroChecksumCalc.CalcMacroChecksum(Path.Combine(macros, "b.ema")));
            Assert.NotEqual(a, MacroChecksumCalc.CalcMacroChecksum("c.ema"));
            // A missing file gives an empty string instead of an exception.
            Assert.Equal("", MacroChecksumCalc.CalcMacroChecksum("missing.ema"));
        }

        [Fact]
        public void IdleWatcherChecksTheDirtyProjectEverySecondIdleAndReportsAChangeOnce()
        {
            // OnIdle names BrowserUtility (WPF fields Mono can't load): its check runs directly.
            Project project = m_host.OpenProject("Idle");
            XEcProjectManager.Instance.CurrentMacroProjectId = (ushort)project.DatabaseIdentifier;
            XEcProjectManager.Instance.MacroProjectChanged = false;
            // Disposed at the end so the watcher drops its event subscription.
            using (var watcher = new ProjectChangeEventHandler())
            {
                // Private check called through reflection; it returns true when a change is to be
                // reported.
                var check = typeof(ProjectChangeEventHandler).GetMethod("WasProjectChanged", BindingFlags.NonPublic | BindingFlags.Instance);
                Func<bool> idle = () => (bool)check.Invoke(watcher, null);
                XEcProjectManager.Instance.ProjectStateDirty = true;
                // The dirty flag is only acted on at every second call: the first call leaves it
                // set, the second clears it, and with the project unchanged neither call reports.
                Assert.False(idle());
                Assert.True(XEcProjectManager.Instance.ProjectStateDirty);
                Assert.False(idle());
                Assert.False(XEcProjectManager.Instance.ProjectStateDirty);

                project.Close();   // the macro project is gone at the next check
                XEcProjectManager.Instance.ProjectStateDirty = true;
                // After Close, the second call reports the change once, the third is false again,
                // and no current macro project is left.
                Assert.False(idle());
                Assert.True(idle());
                Assert.False(idle());
                Assert.Null(XEcProjectManager.Instance.CurrentMacroProject);
            }
        }

        [Fact]
        public void IdleWatcherShutdownReleasesItsIdleSubscription()
        {
            // Send returns the number of handlers reached; after Shutdown and Dispose that number
            // is back to its value before the watcher was created.
            int before = new EventManager().Send("onIdle.Bool.App", new EventParameterString());
            var watcher = new ProjectChangeEventHandler();
            watcher.Shutdown();
            watcher.Dispose();
            Assert.Equal(before, new EventManager().Send("onIdle.Bool.App", new EventParameterString()));
        }

        [Fact]
        public void BrowserServiceBindsToBothDialogsAndSetsTheStartUrlOfTheGivenOne()
        {
            var service = new BrowserService();
            object obj = new object();
            // A binding for one dialog is stored in both the TypicalUI and ConfiguratorUI
            // configurations, while the start URL goes only to the named dialog.
            service.BindObjectToJavaScript(DialogType.Configurator, "ecApi", obj);
            service.SetStartUrl(DialogType.TypicalDialog, "file:///designer.html");

            Assert.Same(obj, BrowserRepository.GetBrowserConfiguration("TypicalUI").BindingsToJavascript.Dictionary["ecApi"]);
            Assert.Same(obj, BrowserRepository.GetBrowserConfiguration("ConfiguratorUI").BindingsToJavascript.Dictionary["ecApi"]);
            Assert.Equal("file:///designer.html", BrowserRepository.GetBrowserConfiguration("TypicalUI").Url);
            Assert.Null(BrowserRepository.GetBrowserConfiguration("ConfiguratorUI").Url);
            // DialogType.Both is refused for binding with an ArgumentException.
            Assert.Throws<ArgumentException>(() => service.BindObjectToJavaScript(DialogType.Both, "ecApi", obj));
        }

        [Fact]
        public void BatchParametersReadFilesAsBase64AndNeedTheXmlAndTheMacroProject()
        {
            // The file is written with a UTF-8 byte order mark, while the expected Base64 encodes
            // only the text bytes, so the mark is dropped on reading.
            File.WriteAllText(Path.Combine(m_host.Dir, "MD_XML", "job.xml"), "<job/>", new UTF8Encoding(true));
            var parameters = new BatchParameterDictionaryOnPremise();
            // Newline-separated name and value pairs: xmlfile, Timeout, macroprojectname,
            // exportallmacros and one extra name.
            parameters.ParseParameters("xmlfile\njob.xml\nTimeout\n5\nmacroprojectname\nLib\nexportallmacros\n1\nextra\nv");

            // The xmlfile is read from MD_XML and stored under base64xmlfilecontent.
            Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes("<job/>")), parameters.Parameters["base64xmlfilecontent"]);
            Assert.Equal(5, parameters.TimeoutIterationCount);
            // The macro project name Lib becomes Lib.elk in MD_PROJECTS.
            Assert.Equal(Path.Combine(m_host.Dir, "MD_PROJECTS", "Lib.elk"), parameters.MacroLibrary);
            // exportallmacros 1 sets the provider's static export mode, not a field of the
            // dictionary.
            Assert.Equal(XEcTMacroDataProvider.TExportMode.emExportAllMacros, XEcTMacroDataProvider.ExportMode);
            Assert.Equal("v", parameters.Parameters["extra"]);
            // Each required parameter is checked on its own, and xmlfile is checked first.
            var e = Assert.Throws<ArgumentException>(() => new BatchParameterDictionaryOnPremise().ParseParameters("macroprojectname\nLib"));
            Assert.Equal("Parameter 'xmlfile' is missing.", e.Message);
            e = Assert.Throws<ArgumentException>(() => new BatchParameterDictionaryOnPremise().ParseParameters("xmlfile\njob.xml"));
            Assert.Equal("Parameter 'macroprojectname' is missing.", e.Message);
        }

        [Fact]
        public void PageFailuresKeepTheFirstTwoStackLines()
        {
            var handler = new JavascriptCompletionHandler();
            // The text is split into lines and the first two are joined with no separator: "Error:
            // x" plus "    at f", the four spaces coming from the second line's indentation.
            handler.SetFailure("Error: x\n    at f\n    at g");
            Assert.Equal("Error: x    at f", handler.message);
            Assert.False(handler.Success);
        }
    }
}
