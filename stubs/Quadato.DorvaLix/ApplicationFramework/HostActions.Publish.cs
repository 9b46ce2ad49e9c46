// Host stand-in (not the real platform): the host's project publishing export (017). Writes the open project's
// pages (one "0<nr>.txt" JSON file and one SVG drawing each) and its devices ("0-devices.txt") into TARGETPATH,
// with the properties named in the settings STATION.PublishProjectLog.Properties.<Type>.WhiteList (property ids).
using System.IO;
using System.Linq;
using System.Security;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;

namespace Quadato.DorvaLix.ApplicationFramework
{
    class PublishProjectAction : HostAction
    {
        protected override bool Run(ActionCallingContext ctx)
        {
            Project project = new ProjectManager().GetProject(Get(ctx, "PROJECTNAME"));
            string target = Get(ctx, "TARGETPATH");
            if (project == null || !Directory.Exists(target))
                return false;
            for (int i = 0; i < project.m_pages.Count; i++)
            {
                Page page = project.m_pages[i];
                string id = "0" + (i + 1).ToString("D5");
                File.WriteAllText(Path.Combine(target, id + ".txt"), "{\"id\":\"" + id + "\",\"name\":" + Json(page.Name) + ",\"properties\":" + Properties("Page", page.Properties) + "}");
                string texts = string.Concat(page.AllPlacements.OfType<DataModel.Graphics.Text>().Select(t =>
                    "<text x=\"" + t.Location.X + "\" y=\"" + t.Location.Y + "\">" + SecurityElement.Escape(t.Contents) + "</text>"));
                File.WriteAllText(Path.Combine(target, id + ".svg"), "<svg xmlns=\"http://www.w3.org/2000/svg\"><title>" + SecurityElement.Escape(page.Name) + "</title>" + texts + "</svg>");
            }
            File.WriteAllText(Path.Combine(target, "0-devices.txt"), "[" + string.Join(",", project.m_articles.Select(a =>
                "{\"partNr\":" + Json(a.PartNr) + ",\"variant\":" + Json(a.Variant) + ",\"properties\":" + Properties("Device", a.Properties) + "}")) + "]");
            return true;
        }

        private static string Properties(string strType, PropertyList properties)
        {
            string name = "STATION.PublishProjectLog.Properties." + strType + ".WhiteList";
            var settings = new Settings();
            return "{" + string.Join(",", Enumerable.Range(0, settings.GetCountOfValues(name)).Select(i => settings.GetStringSetting(name, i))
                .Where(id => int.TryParse(id, out int n) && properties.Exists(n)).Select(id => Json(id) + ":" + Json(properties[int.Parse(id)].ToString()))) + "}";
        }

        private static string Json(string strValue)
        {
            return "\"" + strValue.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
