/*
 * Exception whose Message is always the localized "ERROR" text, while ToString returns the
 * localized text for the key given to the constructor.
 */
using System;

namespace AstroLords.UI
{
    public class LocalizedException : Exception
    {
        private readonly string _message;

        public LocalizedException (string message)
        {
            _message = message;
        }

        public override string Message
        {
            get { return AstroLordsLocalization.getValue("ERROR"); }
        }

        public override string ToString()
        {
            return AstroLordsLocalization.getValue(_message);
        }
    }
}
