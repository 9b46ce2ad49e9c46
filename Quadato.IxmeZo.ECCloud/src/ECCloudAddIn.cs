/*
 * Registers the add-in to load at startup. Every lifecycle callback returns true without doing
 * anything else, so loading, unloading and exit never fail here.
 */
using Quadato.DorvaLix.ApplicationFramework;

namespace Quadato.IxmeZo.ECCloud
{
    internal class ECCloudAddIn : IQuariLio
    {
        public virtual bool OnRegister(ref bool loadOnStart)
        {
            loadOnStart = true;

            return true;
        }

        public bool OnUnregister()
        {
            return true;
        }

        public bool OnInit()
        {
            return true;
        }

        public bool OnInitGui()
        {
            return true;
        }

        public bool OnExit()
        {
            return true;
        }
    }
}
