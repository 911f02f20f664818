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

        /// <summary>The item's default preferred vendor (DORBEFEN_PVR1 line with IsDefault = 'Y'): U_VendorCode; no row when there is none.</summary>
        public CTRecordset GetDefaultVendorCode(string token, string itemCode)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(
                "SELECT T0.\"U_VendorCode\" FROM \"@DORBEFEN_PVR1\" T0 " +
                "WHERE T0.\"U_ItemCode\" = @p0 AND T0.\"U_IsDefault\" = 'Y' ORDER BY T0.\"LineId\"", itemCode);
            return rs;
        }

        /// <summary>
        /// The item's preferred vendors valid on the date (no start or end date counts as open), in
        /// line order: U_VendorCode, U_Percentage.
        /// </summary>
        public CTRecordset GetItemVendors(string token, string itemCode, System.DateTime date)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(
                "SELECT T0.\"U_VendorCode\", T0.\"U_Percentage\" FROM \"@DORBEFEN_PVR1\" T0 " +
                "WHERE T0.\"U_ItemCode\" = @p0 AND (T0.\"U_StartDate\" IS NULL OR T0.\"U_StartDate\" <= @p1) " +
                "AND (T0.\"U_EndDate\" IS NULL OR T0.\"U_EndDate\" >= @p1) ORDER BY T0.\"LineId\"", itemCode, date.Date);
            return rs;
        }
    }
}
