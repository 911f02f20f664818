// The add-on's own exception aspect attribute (not PostSharp's), as [ProcessForceException] names it
// on a handler method; like the logging attributes (LoggingAttributes.cs) nothing weaves it and the
// marked method runs as written.

using System;

namespace CylaLia.ProcessForce
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class ProcessForceExceptionAttribute : Attribute { }
}
