using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Documents.Costing
{
    public static partial class CostingTools
    {
        /// <summary>The code of the item's costing default revision (U_IsCostingDefault "Y"); null when it has none.</summary>
        public static string GetCostingDefaultItemRevision(string token, string itemCode)
        {
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
            {
                rs.DoQuery("SELECT T1.\"U_Code\" FROM \"@DORBEFEN_OIDT\" T0 INNER JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                    "WHERE T0.\"U_ItemCode\" = @p0 AND T1.\"U_IsCostingDefault\" = 'Y' ORDER BY T1.\"LineId\"", itemCode);
                return rs.RecordCount == 0 ? null : System.Convert.ToString(rs.Fields.Item("U_Code").Value);
            }
        }
    }
}
