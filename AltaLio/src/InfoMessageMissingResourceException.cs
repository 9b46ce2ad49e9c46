/*
 * Raised when a code has no localized text in the given language. Its fixed English message names
 * the code and the language.
 */
using System;

namespace AltaLio
{
    class InfoMessageMissingResourceException : Exception
    {
        public InfoMessageMissingResourceException(APIError errorCode, string language)
            : base(System.String.Format(
                            "Missing resource for error code '{0}' for language '{1}'", errorCode.ToString(), language))
        {
        }
    }
}
