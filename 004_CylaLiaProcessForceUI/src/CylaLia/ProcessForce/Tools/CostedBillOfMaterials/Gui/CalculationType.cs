/*
 * Dynamic or static calculation choice; Dynamic is the zero default.
 */
namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui
{
    public enum CalculationType
    {
        Dynamic,
        Static
    }
}
