using Quadato.DorvaLix.ApplicationFramework;

namespace AltaLio
{
    /// <summary>
    /// The add-in the host loads with the generator; its action is EcGenerateProjectAction.
    /// </summary>
    public class AltaLioAddIn : IQuariLio
    {
        public bool OnRegister(ref bool bLoadOnStart)
        {
            bLoadOnStart = true;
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
