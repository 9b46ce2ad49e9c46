/*
 * Holds one generator message: a timestamp text, an error code, a level and the text. It renders
 * the message as a tab-separated line.
 */
using Quadato.DorvaLix.Base;

namespace AltaLio
{
    public class GeneratorMessage
    {
        public GeneratorMessage(string dateTime, APIError errorCode, MessageLevel messageLevel,string messageText)
        {
            DateTime = dateTime;
            ErrorCode = errorCode;
            MessageLevel = messageLevel;
            MessageText = messageText;
            // Level is fixed here from the enum name in upper case, so a member named Warning
            // gives "WARNING".
            Level = MessageLevel.ToString().ToUpper();
        }

        public string DateTime { get; private set; }

        public APIError ErrorCode { get; private set; }

        public MessageLevel MessageLevel { get; private set; }

        public string Level { get; }

        public string MessageText { get; private set; }

        public override string ToString()
        {
            // Renders level, timestamp and text, joined by tabs. The error code is left out.
            return Level + "\t" + DateTime + "\t" + MessageText;
        }
    }
}
