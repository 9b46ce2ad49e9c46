// Host stand-in: the parameters an action declares to the host (part 013; not the real platform).
using System.Collections.Generic;

namespace Quadato.DorvaLix.ApplicationFramework
{
    public partial class ActionProperties
    {
        public List<ActionParameterProperties> Parameters { get; } = new List<ActionParameterProperties>();

        public void AddParameter(ActionParameterProperties parameterProperties)
        {
            Parameters.Add(parameterProperties);
        }
    }

    public partial class ActionParameterProperties
    {
        public string Name { get; private set; }

        public void Set(string strName)
        {
            Name = strName;
        }
    }
}
