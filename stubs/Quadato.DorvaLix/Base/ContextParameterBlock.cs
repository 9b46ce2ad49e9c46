// Host stand-in: a block of named objects an action passes along with its calling context (not the real platform).
using System.Collections.Generic;

namespace Quadato.DorvaLix.Base
{
    public partial class ContextParameterBlock
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public void Set(string strName, object value)
        {
            m_values[strName] = value;
        }

        /// <summary>True when the block holds the name; its object is written to value.</summary>
        public bool Get(string strName, ref object value)
        {
            object found;
            if (!m_values.TryGetValue(strName, out found))
                return false;
            value = found;
            return true;
        }
    }

    /// <summary>The host's undo list; a step here undoes nothing.</summary>
    public partial class UndoManager
    {
        public UndoStep CreateUndoStep()
        {
            return new UndoStep();
        }
    }

    public partial class UndoStep : global::System.IDisposable
    {
        public void SetUndoDescription(string strDescription) { }
        public void CloseUndo() { }
        public void Dispose() { }
    }
}
