using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.CostingQueries
{
    public partial class CostingBaseQueries
    {
        /// <summary>The code of the item's bill of materials of its default revision; empty when there is none.</summary>
        public string GetBomWithDefaultRevisionCode(string token, string itemCode)
        {
            string revision = CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintainableItemTools.GetDefaultRevision(token, itemCode);
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT \"Code\" FROM \"@DORBEFEN_OBOM\" WHERE \"U_ItemCode\" = @p0 AND \"U_Revision\" = @p1", itemCode ?? string.Empty, revision ?? string.Empty);
            return rs.RecordCount == 0 ? string.Empty : (string)rs.Fields.Item("Code").Value;
        }
    }
}
