using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.MRP
{
    public partial class MRPBaseQueries
    {
        /// <summary>
        /// Whether the vendor is the default vendor (U_IsDefault "Y") of the item's preferred vendors
        /// (@DORBEFEN_OPVR, lines @DORBEFEN_PVR1).
        /// </summary>
        public bool IsVendorTheDefaultPreferredVendor(string token, string itemCode, string vendorCode)
        {
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
            {
                rs.DoQuery("SELECT T1.\"LineId\" FROM \"@DORBEFEN_OPVR\" T0 INNER JOIN \"@DORBEFEN_PVR1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                    "WHERE T0.\"U_ItemCode\" = @p0 AND T1.\"U_VendorCode\" = @p1 AND T1.\"U_IsDefault\" = 'Y'", itemCode, vendorCode);
                return rs.RecordCount > 0;
            }
        }
    }
}
