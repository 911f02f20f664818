// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// the form a screen calls as RegisterErrorAndDisplay(message, errorGetFromResource: true, exception: e):
// with errorGetFromResource the message is a key of the program's message resources and its
// translation is what is recorded and shown on the status bar.
using System;
using CylaLia.Core.Translations;

namespace CylaLia.Core.Exceptions
{
    public static partial class ExceptionHandler
    {
        public static void RegisterErrorAndDisplay<TFlag, TException>(string message, TFlag errorGetFromResource, TException exception) where TException : Exception
        {
            bool fromResource = Convert.ToBoolean(errorGetFromResource);
            RegisterError(fromResource ? Translation.GetTranslatedMessage(message) : message, true, exception);
        }
    }
}
