// Host stand-in: the host's main-thread dispatcher (not the real platform). The stand-in host has no message loop,
// so work handed to the main thread runs at once on the calling thread. Add-ins keep the dispatcher either as
// IMainThreadDispatcher or as a WindowsBase Dispatcher (the dispatcher of the thread that first used this class).
using System;
using System.Windows.Threading;
using Quadato.ObsaDex.Common;

namespace Quadato.Net
{
    public delegate object ExecuteInQuadatoMainThreadDel3(object oParam);

    public class EMainThreadDispatcher : IMainThreadDispatcher
    {
        private static readonly EMainThreadDispatcher s_instance = new EMainThreadDispatcher();
        private static readonly Dispatcher s_dispatcher = Dispatcher.CurrentDispatcher;

        public static EMainThreadDispatcher GetMainThreadDispatcher()
        {
            return s_instance;
        }

        public static object ExecuteInMainThreadSync(ExecuteInQuadatoMainThreadDel3 method, object oParam)
        {
            return method(oParam);
        }

        public static void ExecuteInMainThreadAsync(ExecuteInQuadatoMainThreadDel3 method, object oParam)
        {
            method(oParam);
        }

        public void Invoke(Action action)
        {
            action();
        }

        public static implicit operator Dispatcher(EMainThreadDispatcher dispatcher)
        {
            return dispatcher == null ? null : s_dispatcher;
        }
    }
}

namespace Eplan.Net
{
    /// <summary>The same dispatcher under the host-prefix namespace some add-ins import.</summary>
    public class EMainThreadDispatcher : Quadato.Net.EMainThreadDispatcher
    {
    }
}

namespace Quadato.DorvaLix.Base.Internal
{
    /// <summary>The same dispatcher under the name Base.Internal gives it.</summary>
    public class EplanMainThreadDispatcher : Quadato.Net.EMainThreadDispatcher
    {
    }
}
