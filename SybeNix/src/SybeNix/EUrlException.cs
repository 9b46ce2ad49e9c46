/*
 * Raised by UrlDataCollection.Save for the reservation (URL) and the user it could not write.
 */
using System;

namespace SybeNix
{
    public class EUrlException : Exception
    {
        public EUrlException(string url, string user, string message) : base(message)
        {
            Url = url;
            User = user;
        }

        public string Url { get; }

        public string User { get; }
    }
}
