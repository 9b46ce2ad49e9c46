// Host stand-in: messages, exceptions, decisions and progress; shown on the console (not the real platform).
using System;

namespace Quadato.DorvaLix.Base
{
    /// <summary>Message levels under the names the parts use; higher is more severe.</summary>
    public enum MessageLevel
    {
        Trace = 0, eTrace = 0, eL_DEBUG = 0,
        Message = 1, Message00 = 1, Message0002 = 1, MessageLevel_Info = 1, eInformation = 1, eL_INFO = 1,
        Warning = 2, MessageLevel_Warning = 2, eL_WARNING = 2,
        Error = 3, mlError = 3, eError = 3, eL_ERROR = 3, LL_ERROR = 3, LVL_ERROR = 3,
        Exception = 4, eFatalError = 4, LL_FATALERROR = 4,
        Cancel = 5
    }

    public partial class BaseException : Exception
    {
        public BaseException() : this("", MessageLevel.Error)
        {
        }

        public BaseException(string strMessage) : this(strMessage, MessageLevel.Error)
        {
        }

        public BaseException(string strMessage, MessageLevel level) : base(strMessage)
        {
            MessageLevel = level;
        }

        public BaseException(string strMessage, MessageLevel level, Exception inner) : base(strMessage, inner)
        {
            MessageLevel = level;
        }

        public MessageLevel MessageLevel { get; private set; }

        /// <summary>Puts the message into the host's message list (here: the console).</summary>
        public void FixMessage()
        {
            Console.WriteLine("[" + MessageLevel + "] " + Message);
        }
    }

    public enum EnumDecisionType
    {
        eOkCancelDecision = 1, eYesNoDecision = 2, eYesNoCancelDecision = 3, eRetryCancelDecision = 4,
        DECIDER_YESNONOTOALL = 5, eOkDecision = 6
    }

    public enum EnumDecisionReturn
    {
        eOK = 1, eCANCEL = 2, eCancel = 2, eRETRY = 4, eYES = 6, eNO = 7,
        DECIDER_YES = 6, DECIDER_NO = 7, DECIDER_YESTOALL = 8, DECIDER_NOTOALL = 9
    }

    public enum EnumDecisionIcon
    {
        eNONE = 0, eERROR = 1, eSTOP = 2, eQUESTION = 3, eWARNING = 4
    }

    /// <summary>Asks the user; here the question is printed and the caller's default answer is taken.</summary>
    public partial class Decider
    {
        public enum EnumDecisionIcon { ERROR_ICON = 1, STOP_ICON = 2, QUESTION_ICON = 3 }

        public EnumDecisionReturn Decide(EnumDecisionType eType, string strMessage, string strTitle,
            EnumDecisionReturn eFirstButton, EnumDecisionReturn eDefaultButton)
        {
            Console.WriteLine("[Decide " + eType + "] " + strTitle + ": " + strMessage + " -> " + eDefaultButton);
            return eDefaultButton;
        }

        public EnumDecisionReturn Decide(EnumDecisionType eType, string strMessage, string strTitle,
            EnumDecisionReturn eFirstButton, EnumDecisionReturn eDefaultButton, string strStoreKey, bool bStore,
            Quadato.DorvaLix.Base.EnumDecisionIcon eIcon)
        {
            return Decide(eType, strMessage, strTitle, eFirstButton, eDefaultButton);
        }
    }

    /// <summary>A progress display; here steps are printed and it is never cancelled.</summary>
    public partial class Progress : IDisposable
    {
        public Progress(string strProgressType)
        {
        }

        public void SetTitle(string strTitle) { Console.WriteLine("[Progress] " + strTitle); }
        public void SetActionText(string strText) { Console.WriteLine("[Progress] " + strText); }
        public void ShowImmediately() { }
        public void SetAllowCancel(bool bAllow) { }
        public void SetNeededSteps(int nSteps) { }
        public void BeginPart(double dPercent, string strText) { Console.WriteLine("[Progress] " + strText); }
        public void EndPart() { }
        public void EndPart(bool bLast) { }
        public bool Step(int nSteps) { return true; }
        public bool Canceled() { return false; }
        public void Dispose() { }
    }
}
