// Host stand-in (not the real platform): the error an action leaves in its calling context.
using Quadato.DorvaLix.Base;

namespace Quadato.DorvaLix.ApplicationFramework
{
    public partial class ActionCallingContext
    {
        private BaseException m_exception;

        /// <summary>The error of the last action run with this context, else null.</summary>
        public BaseException GetException() { return m_exception; }

        internal void SetException(BaseException exception) { m_exception = exception; }
    }
}
