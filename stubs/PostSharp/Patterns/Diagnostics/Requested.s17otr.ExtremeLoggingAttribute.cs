// Stand-in for PostSharp (no weaving): [PostSharp.Patterns.Diagnostics.ExtremeLogging] marks a handler
// class for logging; it holds nothing and the marked code runs as written.
using PostSharp.Extensibility;

namespace PostSharp.Patterns.Diagnostics
{
    public class ExtremeLoggingAttribute : MulticastAttribute
    {
    }
}
