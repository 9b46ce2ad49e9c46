// Host stand-in (not the real platform): the host's import action that 028's ActionProxy.importDXF runs by the name "import".
using System.Globalization;
using System.IO;
using System.Linq;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Graphics;

namespace Quadato.DorvaLix.ApplicationFramework
{
    /// <summary>TYPE=DXFPAGE: adds the graphics page PAGENAME (its counter) to the open project, with the texts (TEXT entities)
    /// of the DXF file IMPORTFILE, their points scaled by XSCALE/YSCALE and moved by XOFFSET/YOFFSET.</summary>
    class Import : HostAction
    {
        protected override bool Run(ActionCallingContext ctx)
        {
            Project project = new SelectionSet().GetCurrentProject(false);
            string file = Get(ctx, "IMPORTFILE");
            if (Get(ctx, "TYPE") != "DXFPAGE" || project == null || !File.Exists(file))
                return false;
            var page = new Page(project, DocumentTypeManager.DocumentType.Graphics, new PagePropertyList { PAGE_COUNTER = Get(ctx, "PAGENAME") });
            string[] lines = File.ReadAllLines(file).Select(l => l.Trim()).ToArray();   // group code, value, group code, value ...
            Text text = null;
            double x = 0;
            for (int i = 0; i + 1 < lines.Length; i += 2)
            {
                if (lines[i] == "0")
                {
                    text = lines[i + 1] == "TEXT" ? new Text { Contents = "" } : null;
                    if (text != null)
                        page.Add(text);
                }
                else if (text != null && lines[i] == "1")
                    text.Contents = lines[i + 1];
                else if (text != null && lines[i] == "10")
                    x = Number(lines[i + 1]) * Number(Get(ctx, "XSCALE")) + Number(Get(ctx, "XOFFSET"));
                else if (text != null && lines[i] == "20")
                    text.Location = new PointD(x, Number(lines[i + 1]) * Number(Get(ctx, "YSCALE")) + Number(Get(ctx, "YOFFSET")));
            }
            return true;
        }

        private static double Number(string value)
        {
            return double.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
