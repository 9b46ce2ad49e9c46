// Host stand-in (not the real platform): the enable condition an action names, and the host's power-dissipation
// calculation (031). The calculation works on the current project's functions: each mounting location is one
// climate area whose power loss is the sum of its functions' FUNC_POWER_DISSIPATION; each function marked
// FUNC_ENCLOSURE is one cabinet. Outputs: PN, C, CN, CP, V, F (project), AC, A<n>P (areas), CC, C<n>P/DP/A (cabinets).
using System;
using System.Globalization;
using System.Linq;
using Quadato.DorvaLix.DataModel;

namespace Quadato.DorvaLix.ApplicationFramework
{
    /// <summary>Names the host condition under which an action is offered.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public partial class EnableConditionAttribute : Attribute
    {
        public EnableConditionAttribute(string strCondition) { }
    }

    class XCabCalculatePowerDissipationAction : HostAction
    {
        protected override bool Run(ActionCallingContext ctx)
        {
            Project project = new SelectionSet().GetCurrentProject(false);
            if (project == null)
                return false;
            ctx.AddParameter("PN", project.ProjectName);
            ctx.AddParameter("C", project.Properties.PROJ_COMPANYNAME.ToString());
            ctx.AddParameter("CN", project.Properties.PROJ_CONTACTNAME.ToString());
            ctx.AddParameter("CP", project.Properties.PROJ_CONTACTPHONE.ToString());
            ctx.AddParameter("V", project.Properties.PROJ_VOLTAGE.ToString());
            ctx.AddParameter("F", project.Properties.PROJ_FREQUENCY.ToString());
            string[] areas = project.m_functions.Select(f => f.Properties.FUNC_MOUNTINGLOCATION.ToString()).Distinct().ToArray();
            ctx.AddParameter("AC", areas.Length.ToString());
            for (int i = 0; i < areas.Length; i++)
            {
                double loss = project.m_functions.Where(f => f.Properties.FUNC_MOUNTINGLOCATION.ToString() == areas[i] && !f.Properties.FUNC_POWER_DISSIPATION.IsEmpty)
                    .Sum(f => (double)f.Properties.FUNC_POWER_DISSIPATION);
                ctx.AddParameter("A" + (i + 1) + "P", loss.ToString(CultureInfo.InvariantCulture));
            }
            Function[] cabinets = project.m_functions.Where(f => f.Properties.FUNC_ENCLOSURE).ToArray();
            ctx.AddParameter("CC", cabinets.Length.ToString());
            for (int i = 0; i < cabinets.Length; i++)
            {
                ctx.AddParameter("C" + (i + 1) + "P", cabinets[i].m_articleReferences.Select(r => r.PartNr).FirstOrDefault() ?? "");
                ctx.AddParameter("C" + (i + 1) + "DP", cabinets[i].Properties.FUNC_FULLDEVICETAG.ToString());
                ctx.AddParameter("C" + (i + 1) + "A", (Array.IndexOf(areas, cabinets[i].Properties.FUNC_MOUNTINGLOCATION.ToString()) + 1).ToString());
            }
            return true;
        }
    }
}

namespace Quadato.DorvaLix.DataModel
{
    public partial class ProjectPropertyList
    {
        public PropertyValue PROJ_COMPANYNAME { get { return this[10011]; } set { this[10011] = value; } }
        public PropertyValue PROJ_CONTACTNAME { get { return this[10012]; } set { this[10012] = value; } }
        public PropertyValue PROJ_CONTACTPHONE { get { return this[10013]; } set { this[10013] = value; } }
        public PropertyValue PROJ_VOLTAGE { get { return this[10014]; } set { this[10014] = value; } }
        public PropertyValue PROJ_FREQUENCY { get { return this[10015]; } set { this[10015] = value; } }
    }
}
