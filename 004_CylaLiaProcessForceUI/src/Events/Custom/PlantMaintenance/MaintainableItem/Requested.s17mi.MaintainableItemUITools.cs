using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    // Written from its callers: the screens' equipment card links.
    internal partial class MaintainableItemUITools
    {
        /// <summary>The customer equipment card (OINS.insID, as text) of the item and serial number; empty when none.</summary>
        internal static string GetEquipmentCardId(string itemCode, string serialNumber)
        {
            return MaintainableItemTools.GetEquipmentCardId("", itemCode, serialNumber);
        }
    }
}
