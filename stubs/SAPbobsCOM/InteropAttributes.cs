// Stand-in for the ERP's DI API (SAPbobsCOM). 001's Interop.SAPbobsCOM.cs, compiled into this
// assembly, marks its enumerations (inside namespace SAPbobsCOM) with
// System.Runtime.InteropServices.TypeIdentifier/Guid as embedded interop types of the DI API's
// type library; a compiler refuses such types in a referenced assembly unless the real interop
// assembly is there too. Here the enumerations are the definitions themselves: these attributes,
// found first from inside namespace SAPbobsCOM, take the place of the framework's ones for that
// file, so the enumerations are ordinary types for the projects that reference this assembly.
// (The stand-in's own files inside namespace SAPbobsCOM name the framework as global::System.)
namespace SAPbobsCOM.System.Runtime.InteropServices
{
    [global::System.AttributeUsage(global::System.AttributeTargets.Enum, Inherited = false)]
    internal sealed class TypeIdentifierAttribute : global::System.Attribute
    {
        public TypeIdentifierAttribute(string scope, string identifier)
        {
        }
    }

    [global::System.AttributeUsage(global::System.AttributeTargets.Enum, Inherited = false)]
    internal sealed class GuidAttribute : global::System.Attribute
    {
        public GuidAttribute(string guid)
        {
        }
    }
}
