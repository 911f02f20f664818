// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Shows an error on the client's status bar (message type and duration as the client defaults them).
using System;
using System.Reflection;
using SAPbouiCOM;

namespace CylaLia.Core.UI.Events
{
    internal static class StatusBarMessages
    {
        internal static void Error(Application application, string text)
        {
            if (application == null) return;
            // Called late-bound: the client's message type and duration enums are the first commit's
            // interop types, which this assembly can't name in a call.
            object statusBar = application.StatusBar;
            MethodInfo setText = statusBar.GetType().GetMethod("SetText");
            object[] args = new object[setText.GetParameters().Length];
            args[0] = text;
            for (int i = 1; i < args.Length; i++) args[i] = Type.Missing;
            setText.Invoke(statusBar, BindingFlags.OptionalParamBinding | BindingFlags.InvokeMethod, null, args, null);
        }
    }
}
