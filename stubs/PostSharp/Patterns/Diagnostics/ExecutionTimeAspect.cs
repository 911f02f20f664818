// Stand-in for PostSharp (no weaving): [ExecutionTimeAspect], imported through
// PostSharp.Patterns.Diagnostics.ExecutionTime by the operation time recording forms. It marks a
// method whose running time would be logged; nothing is woven, so the method runs as written.
using System;

namespace PostSharp.Patterns.Diagnostics.ExecutionTime
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Class, AllowMultiple = true)]
    public partial class ExecutionTimeAspect : Attribute
    {
    }
}
