// Quality control queries, written from their callers (the QC test and QC test pool screens' choose
// from lists of test protocols) over the test protocol table 001 declares (@DORBEFEN_OTCL).
using System;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class QualityControlQueries
        {
            /// <summary>
            /// The codes of the test protocols valid on the date (no Valid From after it, no Valid To
            /// before it), by code.
            /// </summary>
            public static CTRecordset GetTestProtocolTemplatesCodes(string token = "", DateTime createdDate = default(DateTime))
            {
                return TestProtocolCodes(token, createdDate, false);
            }

            /// <summary>
            /// The codes of the test protocols valid on the date that create a QC test pool
            /// (U_FrqCreatePool = Y), by code.
            /// </summary>
            public static CTRecordset GetTestProtocolTemplatesCodesForPool(string token = "", DateTime createdDate = default(DateTime))
            {
                return TestProtocolCodes(token, createdDate, true);
            }

            private static CTRecordset TestProtocolCodes(string token, DateTime date, bool forPool)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T0.\"Code\" FROM \"@DORBEFEN_OTCL\" T0 " +
                    "WHERE (T0.\"U_ValidFrom\" IS NULL OR T0.\"U_ValidFrom\" <= CAST(@p0 AS DATE)) " +
                    "AND (T0.\"U_ValidTo\" IS NULL OR T0.\"U_ValidTo\" >= CAST(@p0 AS DATE)) " +
                    (forPool ? "AND T0.\"U_FrqCreatePool\" = @p1 " : "") +
                    "ORDER BY T0.\"Code\"",
                    forPool ? new object[] { date.Date, "Y" } : new object[] { date.Date });
                return rs;
            }
        }
    }
}
