using System.Diagnostics;
using System.IO;
using System.Linq;
using LorroVo.Utils;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.HostRunner;
using Quadato.QuariLio.EData;
using Xunit;

namespace DataPortal.Tests
{
    /// <summary>019's and 028's calls that hand results to the host or run its actions.</summary>
    public class HostStandInTests : IClassFixture<PortalFixture>
    {
        private readonly PortalFixture f;

        public HostStandInTests(PortalFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public void UpdatePartsPrintsThePartNumbersItImported()
        {
            File.Copy(Path.Combine(f.Root, "portal", "manifests", "m1"), Path.Combine(f.Root, "portal", "manifests", "localparts"), true);
            string json = Path.Combine(f.Root, "local.json");
            File.WriteAllText(json, "[{\"partnr\":\"P1\"}]");
            // a runner process of its own: 019 keeps the portal session of this process's first login in static fields
            var start = new ProcessStartInfo(typeof(Runner).Assembly.Location, string.Join(" ", typeof(EDataAddIn).Assembly.Location,
                typeof(ActionProxy).Assembly.Location, "EDataLoginUserAction /Username:anna /Password:secret EDataUpdatePartsAction /FILEPATH:" + json))
            { UseShellExecute = false, RedirectStandardOutput = true };
            start.EnvironmentVariables["QUADATO_SETTINGS"] = Path.Combine(f.Root, "settings.txt");
            using (Process runner = Process.Start(start))
                Assert.Contains("EDataUpdatePartsAction -> True\n  FILEPATH = " + json + "\n  string: P1\n", runner.StandardOutput.ReadToEnd());
        }

        [Fact]
        public void ImportDxfAddsItsPageToTheOpenProject()
        {
            string elk = Path.Combine(f.Root, "dxf.elk"), dxf = Path.Combine(f.Root, "plan.dxf");
            File.WriteAllText(elk, "");
            File.WriteAllText(dxf, "0\nSECTION\n2\nENTITIES\n0\nTEXT\n10\n20\n20\n40\n1\nX1\n0\nENDSEC\n0\nEOF\n");
            Project project = new ProjectManager().OpenProject(elk);
            try
            {
                new ActionProxy().importDXF(dxf);

                Page page = project.Pages.Single();
                Assert.Equal("/666", page.Name);
                var text = (Text)page.AllPlacements.Single();
                Assert.Equal("X1", text.Contents);
                Assert.Equal(new PointD(110, 120), text.Location);   // scaled by 0.5, moved by 100
            }
            finally
            {
                project.Close();
            }
        }
    }
}
