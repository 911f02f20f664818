using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        /// <summary>Queries on the technology of items: bills of materials, routings, operations.</summary>
        public static partial class TechnologyQueries
        {
            /// <summary>
            /// The routings (U_RtgCode, first column) of the bill of materials of the item revision.
            /// </summary>
            public static CTRecordset GetAvalibleRouting(string token, string itemCode, string revision)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T1.\"U_RtgCode\" FROM \"@DORBEFEN_OBOM\" T0 INNER JOIN \"@DORBEFEN_BOM11\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                    "WHERE T0.\"U_ItemCode\" = @p0 AND T0.\"U_Revision\" = @p1 ORDER BY T1.\"LineId\"",
                    itemCode, revision);
                return rs;
            }

            /// <summary>The operations with the codes given: code (U_OprCode) and name (U_OprName).</summary>
            public static CTRecordset GetRoutingOperationNames(string token, IEnumerable<string> oprCodes)
            {
                List<string> codes = oprCodes.ToList();
                var parameters = string.Join(", ", codes.Select((c, i) => "@p" + i));
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT T0.\"U_OprCode\", T0.\"U_OprName\" FROM \"@DORBEFEN_OOPR\" T0 WHERE T0.\"U_OprCode\" IN (" + parameters + ")", codes.Cast<object>().ToArray());
                return rs;
            }

            /// <summary>The words (U_WordCode) a resource property may take (its lines in DORBEFEN_PRR1).</summary>
            public static CTRecordset GetResourcePropertyWordsCodes(string token, string prpCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T1.\"U_WordCode\" FROM \"@DORBEFEN_OPRR\" T0 INNER JOIN \"@DORBEFEN_PRR1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                    "WHERE T0.\"U_RscPrpCode\" = @p0 ORDER BY T1.\"LineId\"",
                    prpCode);
                return rs;
            }

            /// <summary>The words (U_WordCode) an operation input/output property may take (its lines in DORBEFEN_IOP1).</summary>
            public static CTRecordset GetOperationIOPropertyWordsCodes(string token, string prpCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T1.\"U_WordCode\" FROM \"@DORBEFEN_OIOP\" T0 INNER JOIN \"@DORBEFEN_IOP1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                    "WHERE T0.\"U_PrpCode\" = @p0 ORDER BY T1.\"LineId\"",
                    prpCode);
                return rs;
            }
        }
    }
}
