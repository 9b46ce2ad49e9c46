/*
 * Path, Id and Name of a project, exchanged with the browser as JSON.
 */
using System;

namespace Quadato.IxmeZo.ECCloud.UI.BrowserBinding
{
    class ProjectData
    {
        public String Path;
        public String Id;
        public String Name;
    }
}
