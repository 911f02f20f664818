using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>
            /// The resource lines with no run time (U_RunTime 0 or empty) of the manufacturing orders
            /// not finished or closed, one row each: Key (DocNum), Revision, Routing, Operation,
            /// Resource, Series, DocEntry, U_LineNum.
            /// </summary>
            public static CTRecordset IsThereAnyResourceWithRunTimeZeroAtMor(string token)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT T0.\"DocNum\" AS \"Key\", T0.\"U_Revision\" AS \"Revision\", T1.\"U_RtgCode\" AS \"Routing\", " +
                    "T1.\"U_OprCode\" AS \"Operation\", T1.\"U_RscCode\" AS \"Resource\", T0.\"Series\", T0.\"DocEntry\", T1.\"U_LineNum\" " +
                    "FROM \"@DORBEFEN_OMOR\" T0 INNER JOIN \"@DORBEFEN_MOR16\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" " +
                    "WHERE COALESCE(T1.\"U_RunTime\", 0) = 0 AND T0.\"U_Status\" NOT IN (@p0, @p1) ORDER BY T0.\"DocNum\", T1.\"U_LineNum\"",
                    "FI", "CL");
                return rs;
            }

            /// <summary>
            /// The resource lines with no run time (U_RunTime 0 or empty) of the bills of materials'
            /// routings, one row each: Key (BOM code), Revision, Routing, Operation, Resource, Code,
            /// U_LineNum.
            /// </summary>
            public static CTRecordset IsThereAnyResourceWithRunTimeZeroAtBom(string token)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT T0.\"U_BomCode\" AS \"Key\", T0.\"U_RevCode\" AS \"Revision\", T0.\"U_RtgCode\" AS \"Routing\", " +
                    "T0.\"U_OprCode\" AS \"Operation\", T0.\"U_RscCode\" AS \"Resource\", T0.\"Code\", T0.\"U_LineNum\" " +
                    "FROM \"@DORBEFEN_BOM16\" T0 WHERE COALESCE(T0.\"U_RunTime\", 0) = 0 ORDER BY T0.\"U_BomCode\", T0.\"U_RevCode\", T0.\"U_LineNum\"");
                return rs;
            }
        }
    }
}
