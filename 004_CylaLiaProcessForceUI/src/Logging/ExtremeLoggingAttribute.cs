// The project's own logging attribute [ExtremeLogging] (the handlers under CylaLia.ProcessForce.UI
// mark methods with it). Like the PostSharp stand-in's attributes it weaves nothing: the marked
// method runs as written. (Added for the start path: the choose-from-list translator uses it.)
using System;

namespace CylaLia.ProcessForce.UI
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Class, AllowMultiple = true)]
    public partial class ExtremeLoggingAttribute : Attribute
    {
    }
}
