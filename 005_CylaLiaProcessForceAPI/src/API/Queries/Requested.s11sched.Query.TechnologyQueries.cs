using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class TechnologyQueries
        {
            /// <summary>
            /// The operation and resource (U_OprCode, U_RscCode) of a manufacturing order's resource
            /// line: the order's DORBEFEN_MOR16 row of the line number given (as the quantity
            /// registrations' U_BaseLine names it).
            /// </summary>
            public static CTRecordset GetOperationAndResourceCodes(string token, int docEntry, int lineNum)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T0.\"U_OprCode\", T0.\"U_RscCode\" FROM \"@DORBEFEN_MOR16\" T0 WHERE T0.\"DocEntry\" = @p0 AND T0.\"U_LineNum\" = @p1",
                    docEntry, lineNum);
                return rs;
            }
        }
    }
}
