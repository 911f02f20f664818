using System;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class QualityControlQueries
        {
            /// <summary>
            /// The codes (Code) of the test protocols of the item and revision that apply to
            /// manufacturing orders (U_TrsMnfOrder = 'Y'), valid on the date (as GetTestProtocolTemplatesCodes).
            /// </summary>
            public static CTRecordset GetTestProtocolTemplatesCodesItemCodeForRetestForMOR(string token, DateTime date, string itemCode, string revCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(ManufacturingOrderTestProtocols, date.Date, itemCode, revCode ?? string.Empty);
                return rs;
            }

            /// <summary>As GetTestProtocolTemplatesCodesItemCodeForRetestForMOR, of the protocols of the operation (U_TrsOprCode).</summary>
            public static CTRecordset GetTestProtocolTemplatesCodesItemCodeForRetestForMOROperation(string token, DateTime date, string itemCode, string revCode, string operationCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(ManufacturingOrderTestProtocols + " AND T0.\"U_TrsOprCode\" = @p3", date.Date, itemCode, revCode ?? string.Empty, operationCode);
                return rs;
            }

            private static readonly string ManufacturingOrderTestProtocols = TestProtocolsOfTransaction("U_TrsMnfOrder");

            /// <summary>The codes of the item and revision's test protocols (@p1, @p2) valid on the date (@p0) whose transaction flag is ticked.</summary>
            private static string TestProtocolsOfTransaction(string transactionFlag)
            {
                return "SELECT T0.\"Code\" FROM \"@DORBEFEN_OTCL\" T0 " +
                    "WHERE T0.\"U_ItemCode\" = @p1 AND COALESCE(T0.\"U_RevCode\", '') = @p2 AND T0.\"" + transactionFlag + "\" = 'Y' " +
                    "AND (T0.\"U_ValidFrom\" IS NULL OR T0.\"U_ValidFrom\" <= @p0) AND (T0.\"U_ValidTo\" IS NULL OR T0.\"U_ValidTo\" >= @p0)";
            }
        }
    }
}
