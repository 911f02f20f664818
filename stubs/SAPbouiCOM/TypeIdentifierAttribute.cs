// Stand-in assembly for the SAPbouiCOM API. The first commit's interop file, compiled into this
// assembly, marks its types [TypeIdentifier] (types embedded from a COM interop assembly), which
// would keep them from being seen by other assemblies. Here they are the real types of this
// assembly: this local attribute of the same name takes the place of the framework's, and being
// conditional on a symbol that is never defined, it is not written into the assembly at all.
namespace System.Runtime.InteropServices
{
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    [System.Diagnostics.Conditional("NEVER_DEFINED")]
    internal sealed class TypeIdentifierAttribute : Attribute
    {
        public TypeIdentifierAttribute() { }
        public TypeIdentifierAttribute(string scope, string identifier) { }
    }
}
