// Host stand-in: the object block of a calling context, the context of an object-bound action, the dongle number
// (not the real platform).
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;

namespace Quadato.DorvaLix.ApplicationFramework
{
    public partial class ActionCallingContext
    {
        private ContextParameterBlock m_block;

        public void SetContextParameter(ContextParameterBlock block) { m_block = block; }
        public ContextParameterBlock GetContextParameter() { return m_block; }
    }

    /// <summary>The calling context of an action run on one data-model object.</summary>
    public partial class StorableObjectContext : ActionCallingContext
    {
        public StorableObject StorableObject { get; set; }
    }

    public partial class License
    {
        /// <summary>The number of the host's dongle; this stand-in has none.</summary>
        public string DongleNumber
        {
            get { return ""; }
        }
    }
}
