/*
 * Registers an action under the name "SetCloudStageAction" with ordinal 20. Running it only shows
 * an OK-only message saying that the function is no longer supported.
 */
using Quadato.DorvaLix.ApplicationFramework;

namespace Quadato.IxmeZo.ECloudSolutionsView
{
    public class SetCloudStageAction : IEplAction
    {
        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            System.String strMessage = "This action is no longer supported.\n\nPlease consult the internal wiki.";
            Quadato.DorvaLix.Base.Decider oDecider = new Quadato.DorvaLix.Base.Decider();
            // The decision result is stored but never used, and Execute reports success whatever
            // the user clicks.
            int ret =  (int)oDecider.Decide(Quadato.DorvaLix.Base.EnumDecisionType.eOkDecision, // eType
                                       strMessage                                 , // strMessage
                                       "Function Deprecated"                      , // strTitle
                                       Quadato.DorvaLix.Base.EnumDecisionReturn.eCancel    , // eFirstButton - 1
                                       Quadato.DorvaLix.Base.EnumDecisionReturn.eCancel);   // eSecondButton - 2
            return true;
        }


        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name    = "SetCloudStageAction";
            Ordinal = 20;                       //order
            return true;
        }

        /// <summary>
        /// Leaves the action properties exactly as passed in.
        /// </summary>
        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }
    }



}
