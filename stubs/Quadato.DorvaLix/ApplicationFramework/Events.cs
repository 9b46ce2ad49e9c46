// Host stand-in: named events sent through the host's event manager (not the real platform).
using System;
using System.Collections.Generic;

namespace Quadato.DorvaLix.ApplicationFramework
{
    public interface IEventParameter
    {
    }

    public delegate void EventHandlerFunction(IEventParameter iEventParameter);
    public delegate void EventHandlerNameFunction(IEventParameter iEventParameter, string strNameOfEvent);

    /// <summary>A string carried by an event.</summary>
    public partial class EventParameterString : IEventParameter
    {
        public EventParameterString()
        {
            String = "";
        }

        public EventParameterString(IEventParameter iEventParameter)
        {
            var other = iEventParameter as EventParameterString;
            String = other != null ? other.String : "";
        }

        public string String { get; set; }
    }

    /// <summary>Subscribes to one named event.</summary>
    public partial class EventHandler : IDisposable
    {
        private static readonly List<EventHandler> s_handlers = new List<EventHandler>();

        public EventHandlerFunction QuadatoEvent;
        public EventHandlerNameFunction QuadatoNameEvent;

        // The same two events under the names some add-ins use.
        public event EventHandlerFunction EplanEvent { add { QuadatoEvent += value; } remove { QuadatoEvent -= value; } }
        public event EventHandlerNameFunction EplanNameEvent { add { QuadatoNameEvent += value; } remove { QuadatoNameEvent -= value; } }

        public EventHandler()
        {
        }

        public EventHandler(string strEventName)
        {
            SetEvent(strEventName);
        }

        public string EventName { get; private set; }

        public void SetEvent(string strEventName)
        {
            EventName = strEventName;
            lock (s_handlers)
                if (!s_handlers.Contains(this))
                    s_handlers.Add(this);
        }

        public void Dispose()
        {
            lock (s_handlers)
                s_handlers.Remove(this);
        }

        /// <summary>Calls every handler subscribed to the event; returns how many were called.</summary>
        internal static int Raise(string strEventName, IEventParameter parameter)
        {
            List<EventHandler> targets;
            lock (s_handlers)
                targets = s_handlers.FindAll(h => string.Equals(h.EventName, strEventName, StringComparison.OrdinalIgnoreCase));
            foreach (EventHandler handler in targets)
            {
                handler.QuadatoEvent?.Invoke(parameter);
                handler.QuadatoNameEvent?.Invoke(parameter, strEventName);
            }
            return targets.Count;
        }
    }

    public partial class EventManager
    {
        public int Send(string strEventName, IEventParameter parameter)
        {
            return EventHandler.Raise(strEventName, parameter);
        }
    }

    public enum LicenseOptions
    {
        EPLAN_PROTECT_PRO, EPLAN_PROTECT_PREMIUM, LO_REST_E_STOCK_SEARCH, LICENSE_OPTION_DATAPORTAL, LICENSE_OPTION_DATAPORTAL_PROF
    }

    /// <summary>The host's licence: this stand-in grants no option.</summary>
    public partial class License
    {
        public bool HasOption(LicenseOptions option)
        {
            return false;
        }

        public bool LockOption(LicenseOptions option)
        {
            return false;
        }
    }
}
