/*
 * Item management kinds: none, serial numbers or batches; None is the zero default.
 */
namespace CylaLia.ProcessForce.Tools.Enums
{
    public enum ManagementTypes
    {
        None,
        SerialNumbers,
        Batches
    }
}
