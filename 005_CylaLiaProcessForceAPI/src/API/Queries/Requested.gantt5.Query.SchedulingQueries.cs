using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SchedulingQueries
        {
            /// <summary>
            /// The relations (DORBEFEN_OMAR rows) in which one of the manufacturing orders is the
            /// parent or the child, as <see cref="GetAllRelationsBulk"/> reads them (U_ChildDocEntry, U_ParentDocEntry among others).
            /// </summary>
            public static CTRecordset GetAllExtendedRelationsBetweenListOfMors(string token, List<string> docEntries)
            {
                return GetAllRelationsBulk(token, docEntries == null ? null : docEntries.Select(d => System.Convert.ToInt32(d)).ToList());
            }

            /// <summary>
            /// The open maintenance orders (not closed or cancelled) of the maintainable items that
            /// stand for the resource: DocEntry, DocNum and the scheduled start and end
            /// (U_SchStartDate, U_SchStartTime, U_SchEndDate, U_SchEndTime).
            /// </summary>
            public static CTRecordset GetLoadAvalibliForResourceFromMO(string token, string rscCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T0.\"DocEntry\", T0.\"DocNum\", T0.\"U_SchStartDate\", T0.\"U_SchStartTime\", T0.\"U_SchEndDate\", T0.\"U_SchEndTime\" " +
                    "FROM \"@DORBEFEN_OMTR\" T0 INNER JOIN \"@DORBEFEN_OMIT\" T1 ON T1.\"Code\" = T0.\"U_MICode\" " +
                    "WHERE T1.\"U_ResourceCode\" = @p0 AND COALESCE(T0.\"U_MOStatus\", '') NOT IN (@p1, @p2) " +
                    "AND T0.\"U_SchStartDate\" IS NOT NULL AND T0.\"U_SchEndDate\" IS NOT NULL ORDER BY T0.\"DocEntry\"",
                    rscCode, "CL", "CN");
                return rs;
            }

            /// <summary>The resources (DORBEFEN_ORSC): their key (Code) and resource code (U_RscCode).</summary>
            public static CTRecordset GEtAllWorkResources(string token)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT T0.\"Code\", T0.\"U_RscCode\" FROM \"@DORBEFEN_ORSC\" T0 ORDER BY T0.\"U_RscCode\"");
                return rs;
            }

            /// <summary>The codes of the resources the manufacturing orders' routing operations use (DORBEFEN_MOR16).</summary>
            public static CTRecordset GetResourcesForSchedulingBackground(string token = "", IEnumerable<int> docentrys = null)
            {
                var rs = new CTRecordset(token);
                List<int> entries = docentrys == null ? new List<int>() : docentrys.Distinct().ToList();
                if (entries.Count == 0)
                    return rs;
                string parameters = string.Join(", ", entries.Select((d, i) => "@p" + i));
                rs.DoQuery(
                    "SELECT DISTINCT T0.\"U_RscCode\" FROM \"@DORBEFEN_MOR16\" T0 WHERE T0.\"DocEntry\" IN (" + parameters + ") AND COALESCE(T0.\"U_RscCode\", '') <> ''",
                    entries.Cast<object>().ToArray());
                return rs;
            }

            /// <summary>
            /// The sales orders the manufacturing orders are made for (their DORBEFEN_MOR6 lines):
            /// DocEntry, DocNum, CardCode, CardName, Ref1.
            /// </summary>
            public static CTRecordset GetSalesOrderReferences(string token, IEnumerable<int> docentrys)
            {
                var rs = new CTRecordset(token);
                List<int> entries = docentrys.Distinct().ToList();
                if (entries.Count == 0)
                    return rs;
                string parameters = string.Join(", ", entries.Select((d, i) => "@p" + i));
                rs.DoQuery(
                    "SELECT T0.\"DocEntry\", T0.\"DocNum\", T0.\"CardCode\", T0.\"CardName\", T0.\"Ref1\" FROM \"ORDR\" T0 " +
                    "WHERE T0.\"DocEntry\" IN (SELECT T1.\"U_DocEntry\" FROM \"@DORBEFEN_MOR6\" T1 WHERE T1.\"DocEntry\" IN (" + parameters + "))",
                    entries.Cast<object>().ToArray());
                return rs;
            }

            /// <summary>
            /// The tasks at the shop floor (the time recording entries, DORBEFEN_OTRT): U_BaseEntry,
            /// U_RscCode, U_RscLine, U_EmplID, Started (Y while the entry has a log line with no end,
            /// DORBEFEN_TRT1, else N), and that log line's U_StartDate and U_StartTime.
            /// </summary>
            public static CTRecordset GetPDCTasks(string token)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T0.\"U_BaseEntry\", T0.\"U_RscCode\", T0.\"U_RscLine\", T0.\"U_EmplID\", " +
                    "CASE WHEN T1.\"Code\" IS NULL THEN @p0 ELSE @p1 END AS \"Started\", T1.\"U_StartDate\", T1.\"U_StartTime\" " +
                    "FROM \"@DORBEFEN_OTRT\" T0 LEFT JOIN \"@DORBEFEN_TRT1\" T1 ON T1.\"Code\" = T0.\"Code\" AND T1.\"U_EndDate\" IS NULL",
                    "N", "Y");
                return rs;
            }
        }
    }
}
