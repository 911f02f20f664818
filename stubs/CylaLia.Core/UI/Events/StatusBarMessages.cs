// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Shows a message on the client's status bar.
using System;
using System.Reflection;
using SAPbouiCOM;

namespace CylaLia.Core.UI.Events
{
    internal static class StatusBarMessages
    {
        /// <summary>The client's message types by their numbers: warning 1, error 2, success 3.</summary>
        internal const int Warning = 1, Error_ = 2, Success = 3;

        internal static void Error(Application application, string text)
        {
            Show(application, text, Error_);
        }

        internal static void Show(Application application, string text, int messageType)
        {
            if (application == null) return;
            // Called late-bound: the client's message type and duration enums are the first commit's
            // interop types, which this assembly can't name in a call.
            object statusBar = application.StatusBar;
            MethodInfo setText = statusBar.GetType().GetMethod("SetText");
            ParameterInfo[] parameters = setText.GetParameters();
            object[] args = new object[parameters.Length];
            args[0] = text;
            for (int i = 1; i < args.Length; i++) args[i] = Type.Missing;
            if (parameters.Length > 2) args[2] = Enum.ToObject(parameters[2].ParameterType, messageType);
            setText.Invoke(statusBar, BindingFlags.OptionalParamBinding | BindingFlags.InvokeMethod, null, args, null);
        }
    }
}
