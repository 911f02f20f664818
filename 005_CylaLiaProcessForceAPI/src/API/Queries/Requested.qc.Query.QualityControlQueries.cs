using System;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class QualityControlQueries
        {
            /// <summary>
            /// The codes (column 0, the "Code" the test protocol choose-from-list filters on) of the
            /// test protocols valid on the given date: no valid-from date or one on or before it, and
            /// no valid-to date or one on or after it.
            /// </summary>
            public static CTRecordset GetTestProtocolTemplatesCodes(DateTime createdDate)
            {
                return TestProtocolCodesValidOn(createdDate, "");
            }

            /// <summary>
            /// As GetTestProtocolTemplatesCodes, of the test protocols that create a test pool
            /// (U_FrqCreatePool = 'Y').
            /// </summary>
            public static CTRecordset GetTestProtocolTemplatesCodesForPool(DateTime createdDate)
            {
                return TestProtocolCodesValidOn(createdDate, " AND T0.\"U_FrqCreatePool\" = 'Y'");
            }

            private static CTRecordset TestProtocolCodesValidOn(DateTime date, string condition)
            {
                var qm = new QueryManager();
                qm.CommandText = "SELECT T0.\"Code\" FROM \"@DORBEFEN_OTCL\" T0 " +
                    "WHERE (T0.\"U_ValidFrom\" IS NULL OR T0.\"U_ValidFrom\" <= @date) " +
                    "AND (T0.\"U_ValidTo\" IS NULL OR T0.\"U_ValidTo\" >= @date)" + condition;
                qm.AddParameter("date", date.Date);
                return qm.Execute();
            }
        }
    }
}
