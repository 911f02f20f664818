using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.MRP
{
    public partial class MRPBaseQueries
    {
        /// <summary>
        /// The bill of materials of the item's revision that is its default for MRP (item details
        /// revision with IsMrpDefault = 'Y'): BomCode; no row when there is none.
        /// </summary>
        public CTRecordset GetDefaultForMrpBillOfMaterialsCode(string token, string itemCode)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(
                "SELECT B.\"Code\" AS \"BomCode\" FROM \"@DORBEFEN_OBOM\" B " +
                "INNER JOIN \"@DORBEFEN_OIDT\" T0 ON T0.\"U_ItemCode\" = B.\"U_ItemCode\" " +
                "INNER JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"Code\" = T0.\"Code\" AND T1.\"U_Code\" = B.\"U_Revision\" " +
                "WHERE B.\"U_ItemCode\" = @p0 AND T1.\"U_IsMrpDefault\" = 'Y'", itemCode);
            return rs;
        }
    }
}
