/*
 * Raised when a message needs more arguments than were passed. Its text comes from a localized
 * format string filled with the code.
 */
using System;

namespace AltaLio
{
    public class InfoMessageMissingParametersException : Exception
    {
        public InfoMessageMissingParametersException(APIError errorCode)
            : base(string.Format(ResourcesUtilities.Strings.IDS_EECONE_MISSING_MESSAGE_FORMAT_PARAMETER, errorCode))
        {
        }
    }
}
