// Stand-in for PostSharp (no weaving): [PostSharp.Patterns.Diagnostics.ExtremeLogging] marks a handler
// class for logging; it holds nothing and the marked code runs as written. Two handlers name it under this
// namespace in full; the others use the project's own attribute of that name (CylaLia.ProcessForce.UI).

using PostSharp.Extensibility;

namespace PostSharp.Patterns.Diagnostics
{
    public class ExtremeLoggingAttribute : MulticastAttribute
    {
    }
}
