// Stand-in for the ERP client's UI API (SAPbouiCOM): Interop.SAPbouiCOM.cs (the first commit's copy of some
// of the client's interop types) marks its types as embedded interop types. Compiled into this assembly,
// which is the one callers reference, they must be its own types: this attribute, found before the
// framework's of the same name, keeps the mark from making them embedded types.
namespace System.Runtime.InteropServices
{
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Enum | AttributeTargets.Struct | AttributeTargets.Delegate, Inherited = false)]
    internal sealed class TypeIdentifierAttribute : Attribute
    {
        public TypeIdentifierAttribute(object scope = null, object identifier = null)
        {
        }
    }
}
