// The product's own release of the client's COM objects, called as DI.Tools.Memory from the
// add-on's namespaces (CylaLia.ProcessForce.DI, where the name DI leads them): the same work as the
// framework's CylaLia.Core.DI.Tools.Memory, which does it.
namespace CylaLia.ProcessForce.DI.Tools
{
    internal static class Memory
    {
        public static void ReleaseComObject(object obj)
        {
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(obj);
        }
    }
}
