using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class TechnologyQueries
        {
            /// <summary>The words (U_WordCode) an operation property may take (its lines in DORBEFEN_PRO1).</summary>
            public static CTRecordset GetOperationPropertyWordsCodes(string token = "", string prpCode = "")
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T1.\"U_WordCode\" FROM \"@DORBEFEN_OPRO\" T0 INNER JOIN \"@DORBEFEN_PRO1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                    "WHERE T0.\"U_OprPrpCode\" = @p0 ORDER BY T1.\"LineId\"",
                    prpCode);
                return rs;
            }
        }
    }
}
