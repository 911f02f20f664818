// The bill's component quantity as the technology screen's handler reads it (GetFullQuantityOfMOComponent of
// BillOfMaterialsTechnologyEventHandler.BeforeClickEvents.cs), called on the bill as its context menu calls it.

using CylaLia.ProcessForce.API.Documents.BillOfMaterials;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    internal static class BillOfMaterialsTechnologyExtensions
    {
        public static double GetFullQuantityOfMOComponent(this IBillOfMaterial udo, string itemType, int baseLine)
        {
            return BillOfMaterialsTechnologyEventHandler.GetFullQuantityOfMOComponent(udo, itemType, baseLine);
        }
    }
}
