using System;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SchedulingQueries
        {
            // a resource line's setup start and run end (date and hhmm time fields)
            private const string OverloadLineStart = "ADD_SECONDS(T0.\"U_SetupStartDate\", CAST(IFNULL(T0.\"U_SetupStartTime\", 0) / 100 AS INTEGER) * 3600 + MOD(IFNULL(T0.\"U_SetupStartTime\", 0), 100) * 60)";
            private const string OverloadLineEnd = "ADD_SECONDS(T0.\"U_RunEndDate\", CAST(IFNULL(T0.\"U_RunEndTime\", 0) / 100 AS INTEGER) * 3600 + MOD(IFNULL(T0.\"U_RunEndTime\", 0), 100) * 60)";

            /// <summary>
            /// The load of a resource between the start and the end, per manufacturing order: the
            /// minutes ("czas") that the order's active resource lines of the resource take within the
            /// period, from their setup start to their run end as stored; with the resource code and
            /// the order's DocEntry.
            /// </summary>
            public static CTRecordset GetResourceOverload(string token, DateTime start, DateTime end, string rscCode)
            {
                return Overload(token, "T0.\"U_RscCode\" = @p2", start, end, rscCode);
            }

            /// <summary>The load (as GetResourceOverload) of each resource of the resource group.</summary>
            public static CTRecordset GetResourceGroupOverload(string token, DateTime start, DateTime end, string rscGrpCode)
            {
                return Overload(token, "T0.\"U_RscCode\" IN (SELECT R.\"U_RscCode\" FROM \"@DORBEFEN_ORSC\" R WHERE R.\"U_RscGrpCode\" = @p2)", start, end, rscGrpCode);
            }

            private static CTRecordset Overload(string token, string resourceCondition, DateTime start, DateTime end, string code)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T0.\"U_RscCode\", T0.\"DocEntry\", CAST(SUM(SECONDS_BETWEEN(GREATEST(" + OverloadLineStart + ", @p0), LEAST(" + OverloadLineEnd + ", @p1))) / 60 AS INTEGER) AS \"czas\" " +
                    "FROM \"@DORBEFEN_MOR16\" T0 " +
                    "WHERE " + resourceCondition + " AND IFNULL(T0.\"U_Active\", 'Y') <> 'N' AND T0.\"U_SetupStartDate\" IS NOT NULL AND T0.\"U_RunEndDate\" IS NOT NULL " +
                    "AND " + OverloadLineStart + " < @p1 AND " + OverloadLineEnd + " > @p0 " +
                    "GROUP BY T0.\"U_RscCode\", T0.\"DocEntry\" ORDER BY T0.\"DocEntry\"",
                    start, end, code);
                return rs;
            }
        }
    }
}
