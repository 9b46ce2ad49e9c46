/*
 * Tests for the configurator add-in's selection action, run against a local portal server and a
 * host runner that share one fixture. The fixture writes the host's settings into a fresh temp
 * folder, points them at the server, and loads two add-in assemblies into the runner. Tests log in
 * by running actions as command strings. They then call the action's methods directly and check
 * return values, captured console text, or the uploads the server recorded for the session. Runner
 * output, login state and selection are process-wide, so parallel test runs are switched off for
 * the whole assembly.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using DataPortalServer;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.HostRunner;
using Quadato.QuariLio.EData;
using Quadato.QuariLio.EdpAdapter;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Configurator.Tests
{
    /// <summary>The host runner with 019 and 031 loaded, the replacement portal (user anna/secret) and the host's settings.</summary>
    public class PortalFixture : IDisposable
    {
        /// <summary>
        /// Each fixture gets its own temp folder, named with a GUID in "N" format (32 hex digits,
        /// no dashes), so the portal files and settings of separate runs never mix.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "edp-tests-" + Guid.NewGuid().ToString("N"));
        public readonly PortalServer Server;
        public readonly Runner Runner;
        /// <summary>
        /// Collects everything the runner prints; Run slices this text by length so each call's
        /// output can be checked on its own.
        /// </summary>
        public readonly StringWriter Output = new StringWriter();

        public PortalFixture()
        {
            // The portal folder and its tab-separated user/password line are created before the
            // server is built on that folder.
            Directory.CreateDirectory(Path.Combine(Root, "portal"));
            File.WriteAllText(Path.Combine(Root, "portal", "users.txt"), "anna\tsecret\n");
            Server = new PortalServer(Path.Combine(Root, "portal"));
            // Set before the first Settings object is created and before the runner starts, so the
            // values written below land in the file under Root.
            Environment.SetEnvironmentVariable("QUADATO_SETTINGS", Path.Combine(Root, "settings.txt"));
            var settings = new Settings();
            // The base URL sends the add-ins to the local server instead of a real portal; the
            // timeout is given as the string "10".
            settings.SetStringSetting(SettingsPaths.SETTING_BASEURL, Server.BaseUrl, 0);
            settings.SetStringSetting(SettingsPaths.SETTING_TIMEOUT, "10", 0);
            settings.SetStringSetting("USER.SYSTEM.GUI.LANGUAGE", "en_US", 0);
            // Both assemblies are loaded before Init, and Init runs once for the whole fixture.
            Runner = new Runner(Output);
            Runner.Load(typeof(EDataAddIn).Assembly.Location);
            Runner.Load(typeof(EdpAdapterAddin).Assembly.Location);
            Runner.Init();
        }

        public string Run(string call)
        {
            // Remembers how long the output is before the call, then returns only what the call
            // appended. For example, if Output held 120 characters and the call prints 30, the
            // result is those 30.
            int start = Output.ToString().Length;
            Runner.Run(call);
            return Output.ToString().Substring(start);
        }

        public void Dispose()
        {
            // The runner exits first, while the server it may still talk to is alive; the server
            // is disposed last.
            Runner.Exit();
            Server.Dispose();
        }
    }

    public class ConfiguratorTests : IClassFixture<PortalFixture>
    {
        private readonly PortalFixture f;

        public ConfiguratorTests(PortalFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public void EnabledOnlyWhenTheSelectionHoldsABoxedDevice()
        {
            // First case: the selection holds a plain function and a group that contains only
            // another function, so the action must report disabled.
            var action = new StartEDPConfiguratorOnSelectionAction();
            var group = new Group();
            group.AddSubPlacement(new Function());
            SelectionSet.Select(new Function(), group);
            Assert.False(action.Enabled("StartEDPConfiguratorOnSelectionAction", new ActionCallingContext()));

            // The group is already selected, so adding a boxed device to it enables the action.
            // This shows the check looks inside the sub-placements of selected groups.
            group.AddSubPlacement(new BoxedDevice());
            Assert.True(action.Enabled("StartEDPConfiguratorOnSelectionAction", new ActionCallingContext()));

            // only the first eleven selected objects are looked at
            SelectionSet.Select(Enumerable.Range(0, 11).Select(i => (StorableObject)new Function()).Concat(new[] { new BoxedDevice() }).ToArray());
            Assert.False(action.Enabled("StartEDPConfiguratorOnSelectionAction", new ActionCallingContext()));
        }

        [Fact]
        public void PortalConnectionFailsWithAnErrorBoxOnAWrongPassword()
        {
            var action = new StartEDPConfiguratorOnSelectionAction();
            // Passed by ref and filled in on success; the assertion expects the server's base URL
            // followed by "portal.php".
            string url = "";
            f.Run("EDataLoginUserAction /Username:anna /Password:secret");
            Assert.True(action.getDataPortalConnection(ref url));
            Assert.Equal(f.Server.BaseUrl + "portal.php", url);

            // Logging in again with a wrong password replaces the session, so the next connection
            // attempt must fail.
            f.Run("EDataLoginUserAction /Username:anna /Password:wrong");
            // The error box is written to Console.Out here. The writer is swapped to capture it
            // and restored in finally, so a failing assert does not leave later tests writing into
            // this buffer.
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Assert.False(action.getDataPortalConnection(ref url));
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("Fehler: Login fehlgeschlagen", output.ToString());
        }

        [Fact]
        public void ThermSelectorCallbackPostsTheCabinetsPowerDissipationToThePortal()
        {
            Project project = Plant();
            // The ampersand and angle brackets check that the prefill XML is escaped, since the
            // parsed value must come back unchanged.
            project.Properties.PROJ_COMPANYNAME = "Smith & Sons <North>";
            project.Properties.PROJ_VOLTAGE = "400";
            // Power losses per mounting location: +A1 gets 10.5 + 4.5 = 15 and +A2 gets 7. The
            // first location seen becomes area 1, which gives the expected pairs "1:15" and "2:7".
            AddFunction(project, "+A1", "10.5", false);
            AddFunction(project, "+A2", "7", false);
            AddFunction(project, "+A1", "4.5", false);
            // The enclosure has no power loss and carries article CAB.8000. Its device tag "-U1"
            // and its location +A1 (area 1) are expected back as the cabinet's prefix and acAreas.
            AddFunction(project, "+A1", "", true).AddArticleReference("CAB.8000");
            f.Run("EDataLoginUserAction /Username:anna /Password:secret");
            // The part selection is started after login, as in the other test file, before the
            // session id is read.
            f.Run("StartEDataPartSelection /Modus:Selection");
            string session = PortalLogin.getSessionId();
            string link = f.Server.BaseUrl + "portal.php?PHPSESSID=" + session;

            // The handler receives the portal link and prints it back with "&rtputresult=OK"
            // appended once the upload has succeeded.
            string result = f.Run("EDataActionEqXHandler_rittalthermselector-form /Link:" + link);

            Assert.Contains("Link = " + link + "&rtputresult=OK", result);
            // The last upload for the session is a form-encoded body, and its "rtprefill" field
            // holds the XML document checked below.
            XElement prefill = XDocument.Parse(HttpUtility.ParseQueryString(f.Server.Uploads(session).Last())["rtprefill"]).Root;
            Assert.Equal("Plant", (string)prefill.Element("projectName"));
            Assert.Equal("Smith & Sons <North>", (string)prefill.Element("companyName"));
            Assert.Equal("400", (string)prefill.Element("voltage"));
            // The project sets no frequency, so no element for it may be written.
            Assert.Null(prefill.Element("frequency"));
            Assert.Equal(new[] { "1:15", "2:7" }, prefill.Elements("acArea").Select(a => a.Attribute("number").Value + ":" + a.Element("powerLoss").Value));
            XElement cabinet = prefill.Elements("controlCabinet").Single();
            Assert.Equal("CAB.8000", (string)cabinet.Element("partNumber"));
            Assert.Equal("-U1", (string)cabinet.Element("designationPrefix"));
            Assert.Equal("1", (string)cabinet.Element("acAreas"));
        }

        /// <summary>The configurator's import (WPF, not run here) ends by adding the configured part to the project.</summary>
        [Fact]
        public void ConfiguredPartIsAddedToTheProjectOnlyOnce()
        {
            Project project = Plant();
            var action = new StartEDPConfiguratorOnSelectionAction();
            // The same part number is added twice; the project must still hold exactly one article
            // with it.
            action.addPartToProject(project, "CFG.1");
            action.addPartToProject(project, "CFG.1");
            Assert.Single(project.Articles, a => a.PartNr == "CFG.1");
        }

        private Project Plant()
        {
            // The project is named after the file, which is why "Plant" appears as projectName.
            // Each call overwrites the same empty file.
            string file = Path.Combine(f.Root, "Plant.elk");
            File.WriteAllText(file, "");
            return new ProjectManager().OpenProject(file);
        }

        private static Function AddFunction(Project project, string location, string powerLoss, bool enclosure)
        {
            var function = new Function();
            function.Create(project);
            function.Properties.FUNC_MOUNTINGLOCATION = location;
            function.Properties.FUNC_POWER_DISSIPATION = powerLoss;
            function.Properties.FUNC_ENCLOSURE = enclosure;
            // Enclosures get the tag "-U1" and every other function "-K1"; the cabinet assertion
            // reads the enclosure's tag.
            function.Properties.FUNC_FULLDEVICETAG = enclosure ? "-U1" : "-K1";
            return function;
        }
    }
}
