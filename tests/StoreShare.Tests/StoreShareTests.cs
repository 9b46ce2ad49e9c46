/*
 * Tests the publishing view's services against projects opened from empty files under a temporary
 * root. Property lists fetched over HTTP become white lists in the settings, and redlining JSON
 * becomes placements on pages or hidden entries. Media files are written under the temp eview
 * folder and deleted when the project closes. QUADATO_SETTINGS points the settings at a file under
 * the same root, and tests run one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Eplan.Redlining;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.IxmeZo.StoreShareView;
using Quadato.IxmeZo.StoreShareView.Upload;
using Xunit;
using Project = Quadato.DorvaLix.DataModel.Project;
using PageIds = Quadato.DorvaLix.DataModel.Properties.Page;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StoreShare.Tests
{
    /// <summary>Local replacement of the publishing web service's property lists on 127.0.0.1.</summary>
    sealed class PropertyListServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// The port is chosen at random from 20000 to 39999, since Random.Next excludes its upper
        /// bound.
        /// </summary>
        public readonly string Url = "http://127.0.0.1:" + new Random().Next(20000, 40000) + "/propertylists";

        public PropertyListServer(int status, string answer)
        {
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            // BeginGetContext is called once, so the server answers a single request. It returns
            // the given status only when the query has q=publish and 400 otherwise, so the test
            // also checks what the service sends.
            listener.BeginGetContext(r =>
            {
                var c = listener.EndGetContext(r);
                c.Response.StatusCode = c.Request.QueryString["q"] == "publish" ? status : 400;
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                c.Response.Close();
            }, null);
        }

        public void Dispose() { listener.Close(); }
    }

    public class StoreShareTests
    {
        /// <summary>
        /// A new folder for each run keeps its settings and project files apart from earlier runs.
        /// </summary>
        static readonly string Root = Path.Combine(Path.GetTempPath(), "storeshare-tests-" + Guid.NewGuid().ToString("N"));

        static StoreShareTests()
        {
            // Set in the static constructor so the variable exists before any Settings object is
            // created.
            Environment.SetEnvironmentVariable("QUADATO_SETTINGS", Path.Combine(Root, "settings.txt"));
        }

        /// <summary>
        /// Opens a project from a new empty .elk file and adds one circuit page per name, with the
        /// counter set to that name and property 1201 set to "A1". The tests then address these
        /// pages as "=A1/&lt;name&gt;".
        /// </summary>
        static Project OpenProject(params string[] pageNames)
        {
            string file = Path.Combine(Root, "P" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".elk");
            Directory.CreateDirectory(Root);
            File.WriteAllText(file, "");
            Project project = new ProjectManager().OpenProject(file);
            foreach (string name in pageNames)
            {
                var props = new PagePropertyList();
                props[PageIds.PAGE_COUNTER] = name;
                props[1201] = "A1";
                new Page(project, DocumentTypeManager.DocumentType.Circuit, props);
            }
            return project;
        }

        [Fact]
        public void PropertyListsOfTheServiceBecomeThePublishWhiteLists()
        {
            var settings = new Settings();
            // The answer uses unquoted keys and single quotes. The page list ['1201','1202']
            // becomes values 0 and 1 of the page white list, and the empty device list leaves zero
            // values.
            using (var server = new PropertyListServer(200, "{page:{whitelist:['1201','1202']}, device:{whitelist:[]}}"))
            {
                var service = new PropertyListService();
                Assert.True(service.GetPropertyLists(server.Url));
                service.UpdateSettings();
            }
            Assert.Equal(new[] { "1201", "1202" }, new[] { 0, 1 }.Select(i => settings.GetStringSetting("STATION.PublishProjectLog.Properties.Page.WhiteList", i)));
            Assert.Equal(0, settings.GetCountOfValues("STATION.PublishProjectLog.Properties.Device.WhiteList"));

            // A non-200 status makes GetPropertyLists return false.
            using (var server = new PropertyListServer(401, "{page:{whitelist:['1']}}"))
                Assert.False(new PropertyListService().GetPropertyLists(server.Url));
        }

        [Fact]
        public void SetRedliningPlacesVisibleItemsOnTheirPagesAndKeepsHiddenOnesAside()
        {
            Project project = OpenProject("1", "2");
            // Annotation r1 puts a text on page 1 and a polygon on page 2. Annotation r2, with
            // status "done", holds a line that must not appear on page 1 but stays reachable
            // through the hidden-redlining wrapper.
            string json = JsonConvert.SerializeObject(new object[]
            {
                new { id = "r1", items = new object[] {
                    new { pageName = "=A1/1", graphic = new { type = "CadText", value = "check", size = 12.5, x = 10, y = 20, angle = 90, color = "red" } },
                    new { pageName = "=A1/2", graphic = new { type = "CadPolygon", color = "blue", lineWidth = 2, vertexes = new[] { new { x = 0, y = 0 }, new { x = 5, y = 0 }, new { x = 5, y = 5 } } } } } },
                new { id = "r2", status = "done", items = new object[] {
                    new { pageName = "=A1/1", graphic = new { type = "CadLine", color = "green", lineWidth = 1, pntStart = new { x = 0, y = 0 }, pntEnd = new { x = 1, y = 1 } } } } }
            });

            var service = new RedliningService();
            service.SetRedliningForProject(json, project.ProjectName);

            // Size 12.5 becomes a text height of 10.0, and red becomes colour id 1. The three
            // polygon vertices give a closed polyline whose pen has colour id 5 for blue.
            var text = (Text)project.Pages[0].AllPlacements.Single();
            Assert.Equal("check", text.Contents);
            Assert.Equal(10.0, text.Height, 6);
            Assert.Equal(1, text.TextColorId);
            var polygon = (PolyLine)project.Pages[1].AllPlacements.Single();
            Assert.True(polygon.Closed);
            Assert.Equal(3, polygon.Points.Count);
            Assert.Equal(5, polygon.Pen.ColorId);
            Assert.IsType<Line>(XClSRedliningWrapper.GetPlacementsForHiddenRedlining(project.DatabaseIdentifier, "r2", "=A1/1").Single());

            // Hiding removes the placements from the page, and showing puts them back before the
            // next step.
            service.ShowRedlinings(false, project.ProjectName);
            Assert.Empty(project.Pages[0].AllPlacements);
            service.ShowRedlinings(true, project.ProjectName);
            // A rectangle at x=1, y=1 with width 4 and height 2 ends at (5,3). Opening it makes
            // page 2 the opened page in the selection.
            service.OpenPageWithRedliningObject(JsonConvert.SerializeObject(new { annotationId = "r3", pageName = "=A1/2", graphic = new { type = "CadRectangle", color = "red", lineWidth = 1, x = 1, y = 1, width = 4, height = 2 } }), project.ProjectName);
            Assert.Same(project.Pages[1], new SelectionSet().OpenedPages[0]);
            Assert.Equal(new PointD(5, 3), ((Rectangle)project.Pages[1].AllPlacements.Last()).EndPoint);
            // An empty object string takes away what the previous call added, leaving page 2 with
            // one placement again.
            service.OpenPageWithRedliningObject("", project.ProjectName);
            Assert.Single(project.Pages[1].AllPlacements);

            // An empty redlining string for the project clears the placements from every page.
            service.SetRedliningForProject("", project.ProjectName);
            Assert.Empty(project.Pages.SelectMany(p => p.AllPlacements));
        }

        [Fact]
        public void CreateMediaFileWritesTheBytesAndClosingTheProjectDeletesThem()
        {
            Project project = OpenProject("1");
            new ProjectEventListener();
            var service = new RedliningService();

            // The data string lists decimal byte values separated by spaces. They are written as
            // those bytes to temp/eview/<project name>/a.png.
            var result = JObject.FromObject(service.Execute("CreateMediaFile", JsonConvert.SerializeObject(new { projectName = project.ProjectName, fileName = "a.png", data = "137 80 78 71", pageName = "=A1/1" })));

            Assert.Equal("OK", (string)result["Status"]);
            string file = Path.Combine(Path.GetTempPath(), "eview", project.ProjectName, "a.png");
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(file));
            // A file name that climbs out of the folder throws ArgumentException. An unknown
            // project gives "BadRequest", IsProjectOpen reports false and an unknown command
            // returns null.
            Assert.Throws<ArgumentException>(() => service.Execute("CreateMediaFile", JsonConvert.SerializeObject(new { projectName = project.ProjectName, fileName = "../b.png", data = "1" })));
            Assert.Equal("BadRequest", (string)JObject.FromObject(service.Execute("CreateMediaFile", "{projectName:'none', fileName:'a.png', data:'1'}"))["Status"]);
            Assert.False((bool)JObject.FromObject(service.Execute("IsProjectOpen", "{projectName:'none'}"))["Open"]);
            Assert.Null(service.Execute("Unknown", "{}"));

            // Sending the pre-close event with the project's link path and then the post-close
            // event deletes the project's media folder.
            new EventManager().Send("Eplan.EplApi.OnUserPreCloseProject", new EventParameterString { String = project.ProjectLinkFilePath });
            new EventManager().Send("onPostCloseProject", new EventParameterString());
            Assert.False(Directory.Exists(Path.GetDirectoryName(file)));
        }
    }
}
