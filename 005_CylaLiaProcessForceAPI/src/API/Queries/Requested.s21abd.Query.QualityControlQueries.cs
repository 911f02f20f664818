using System;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class QualityControlQueries
        {
            /// <summary>
            /// The codes (Code) of the test protocols of the item and revision for a batch's retest
            /// (U_TrsInvBtchReTest = 'Y'), valid on the date (as GetTestProtocolTemplatesCodesItemCodeForRetestForMOR).
            /// </summary>
            public static CTRecordset GetTestProtocolTemplatesCodesItemCodeForRetest(string token, DateTime date, string itemCode, string revCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT T0.\"Code\" FROM \"@DORBEFEN_OTCL\" T0 " +
                    "WHERE T0.\"U_ItemCode\" = @p1 AND COALESCE(T0.\"U_RevCode\", '') = @p2 AND T0.\"U_TrsInvBtchReTest\" = 'Y' " +
                    "AND (T0.\"U_ValidFrom\" IS NULL OR T0.\"U_ValidFrom\" <= @p0) AND (T0.\"U_ValidTo\" IS NULL OR T0.\"U_ValidTo\" >= @p0)",
                    date.Date, itemCode, revCode ?? string.Empty);
                return rs;
            }
        }
    }
}
