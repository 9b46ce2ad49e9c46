/*
 * Registers the add-in with EPLAN without loading it at startup. When the GUI starts, it reads the
 * EPLAN interface language and turns it into a .NET culture name. It then sets that culture on the
 * resource class, so dialog captions come out in the user's language.
 */
using System;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.HEServices;
using Quadato.QuariLio.EData;

namespace Quadato.QuariLio.EdpAdapter
{
    public class EdpAdapterAddin : IQuariLio
    {
        public bool OnRegister(ref bool bLoadOnStart)
        {
            bLoadOnStart = false;
            return true;
        }

        public bool OnUnregister() { return true; }

        public bool OnInit() { return true; }

        private String mGuiLanguage = "en-US";

        public bool OnInitGui()
        {
            W3.Utils.EplGuiLanguage eplGuiLanguage = new W3.Utils.EplGuiLanguage();
            // The language is delivered with an underscore, for example "en_US"; CultureInfo
            // expects "en-US", and an unknown name makes the CultureInfo constructor throw
            // CultureNotFoundException.
            mGuiLanguage = eplGuiLanguage.getGuiLanguage().Replace("_", "-");

            // set Culture for strings from resx files
            IxmeZo.EdpAdapter.Properties.Resources.Culture = new System.Globalization.CultureInfo(mGuiLanguage);
            return true;
        }

        public bool OnExit() { return true; }
    }
}
