// Host stand-in: the add-in and action interfaces the host platform loads (not the real platform).
namespace Quadato.DorvaLix.ApplicationFramework
{
    /// <summary>An add-in the host loads: registered, initialised, and told when the host exits.</summary>
    public interface IQuariLio
    {
        bool OnRegister(ref bool bLoadOnStart);
        bool OnUnregister();
        bool OnInit();
        bool OnInitGui();
        bool OnExit();
    }

    /// <summary>A command the host runs by the name its OnRegister gives.</summary>
    public interface IEplAction
    {
        bool Execute(ActionCallingContext oActionCallingContext);
        bool OnRegister(ref string Name, ref int Ordinal);
        void GetActionProperties(ref ActionProperties actionProperties);
    }

    /// <summary>An action that says whether it can run now.</summary>
    public interface IEplActionEnable
    {
        bool Enabled(string strActionName, ActionCallingContext actionContext);
    }

    public partial class ActionProperties
    {
    }
}
