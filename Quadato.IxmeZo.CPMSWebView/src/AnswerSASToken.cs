/*
 * Holds a token and URL pair, both starting as empty strings.
 */
namespace Quadato.IxmeZo.CPMSWebView
{
    class AnswerSASToken
    {
        public string token = "";
        public string url = "";
    }
}
