using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    // Written from its caller: the item screen's equipment card link.
    internal partial class MaintainableItemUITools
    {
        /// <summary>The customer equipment card (OINS.insID, as text) of the item and serial number; empty when none.</summary>
        internal static string GetEquipmentCardId(string itemCode, string serialNumber)
        {
            var qm = new QueryManager();
            qm.CommandText = "SELECT \"insID\" FROM \"OINS\" WHERE \"itemCode\" = @itemCode AND \"internalSN\" = @serialNumber";
            qm.AddParameter("itemCode", itemCode);
            qm.AddParameter("serialNumber", serialNumber);
            using (var rs = qm.Execute())
            {
                return rs.RecordCount == 0 ? "" : rs.Fields.Item("insID").Value.ToString();
            }
        }
    }
}
