using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    // Written from its callers: the screens' equipment card links and the equipment card's data handler.
    internal partial class MaintainableItemUITools
    {
        /// <summary>The customer equipment card (OINS.insID, as text) of the item and serial number; empty when none.</summary>
        internal static string GetEquipmentCardId(string itemCode, string serialNumber)
        {
            return MaintainableItemTools.GetEquipmentCardId("", itemCode, serialNumber);
        }

        /// <summary>The equipment card's (OINS) serial number column, as the API's tools name it.</summary>
        internal static string GetEquipmentCardSerialNumberFieldName()
        {
            return MaintainableItemTools.GetEquipmentCardSerialNumberFieldName("");
        }
    }
}
