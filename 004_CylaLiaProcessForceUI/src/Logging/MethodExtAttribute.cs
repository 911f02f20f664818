// The add-on's [MethodExt(flags: ...)] tracing attribute, written from its callers in 004 (which name it
// without a using, so it is declared in CylaLia.ProcessForce like the logging attributes beside it).
// Nothing weaves it: it only carries the flags of the framework's tracing that its callers pass.

using System;
using CylaLia.Core.Tracing;

namespace CylaLia.ProcessForce
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public class MethodExtAttribute : Attribute
    {
        public MethodExtAttribute(MethodFlags flags = MethodFlags.None)
        {
            Flags = flags;
        }

        public MethodFlags Flags { get; }
    }
}
