// Stand-in for the maker's tracing attributes, written from their callers in 004 ([Traceable(...)] on
// a handler class; the flags of [MethodExt(flags: ...)], which 004 declares). Nothing weaves them here: each only carries
// the settings its callers pass, and the marked code runs as written.
using System;

namespace CylaLia.Core.Tracing
{
    // Kind of code a [Traceable] class holds.
    public enum TraceType
    {
        UserInterface,
    }

    // What a method's trace leaves out ([MethodExt(flags: ...)]); combined with |.
    [Flags]
    public enum MethodFlags
    {
        None = 0,
        DoNotTraceExit = 1,
        DoNotTraceExitWithReturnValue = 2,
        DoNotTraceExitWithThrow = 4,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TraceableAttribute : Attribute
    {
        public TraceableAttribute(TraceType type)
        {
            Type = type;
        }

        public TraceType Type { get; }
    }
}
