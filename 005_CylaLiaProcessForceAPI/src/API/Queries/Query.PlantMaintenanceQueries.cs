// Plant maintenance report queries, written from their callers (the PM schedules and maintainable
// items structure report screens) over the tables 001 declares.

using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class PlantMaintenanceQueries
        {
            /// <summary>
            /// The PM schedule lines that service the maintainable item: the schedule (Code, its
            /// scope, supervisor, creator and out-of-service flag as PMOutOfService) and the line
            /// (line code, starting date and time, deactivation date, out-of-service flag as
            /// LineOutOfService), by schedule and line.
            /// </summary>
            public static CTRecordset GetPMSchedulesForReport(string token, string miCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T0.\"Code\", T1.\"U_LineCode\", T0.\"U_PMScope\", T0.\"U_OutOfService\" AS \"PMOutOfService\", " +
                    "T1.\"U_OutOfService\" AS \"LineOutOfService\", T0.\"U_Supervisor\", T0.\"UserSign\", " +
                    "T1.\"U_StartingDate\", T1.\"U_StartingTime\", T1.\"U_DeactivatedDate\" " +
                    "FROM \"@DORBEFEN_OPMS\" T0 INNER JOIN \"@DORBEFEN_PMS1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                    "WHERE T1.\"U_MICode\" = @p0 ORDER BY T0.\"Code\", T1.\"LineId\"",
                    miCode);
                return rs;
            }

            /// <summary>
            /// The whole structure the maintainable item belongs to: from the top item above it
            /// (the one with no parent) down through every child, each with its Level (0 at the
            /// top) and its parent's code and name (Code-1, Name-1); parents come before their
            /// children.
            /// </summary>
            public static CTRecordset GetMIsForStructureReport(string token, string miCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "WITH RECURSIVE \"Up\" (\"Code\", \"Parent\") AS (" +
                    "SELECT T0.\"Code\", T0.\"U_ParentMICode\" FROM \"@DORBEFEN_OMIT\" T0 WHERE T0.\"Code\" = @p0 " +
                    "UNION SELECT T1.\"Code\", T1.\"U_ParentMICode\" FROM \"@DORBEFEN_OMIT\" T1 INNER JOIN \"Up\" U ON T1.\"Code\" = U.\"Parent\"), " +
                    "\"Down\" (\"Code\", \"Name\", \"Level\", \"Parent\", \"Path\") AS (" +
                    "SELECT T2.\"Code\", T2.\"Name\", 0, CAST(NULL AS VARCHAR(50)), CAST(T2.\"Code\" AS VARCHAR(4000)) FROM \"@DORBEFEN_OMIT\" T2 " +
                    "INNER JOIN \"Up\" U ON U.\"Code\" = T2.\"Code\" WHERE COALESCE(T2.\"U_ParentMICode\", '') = '' " +
                    "UNION ALL SELECT T3.\"Code\", T3.\"Name\", D.\"Level\" + 1, D.\"Code\", CAST(D.\"Path\" || '/' || T3.\"Code\" AS VARCHAR(4000)) " +
                    "FROM \"@DORBEFEN_OMIT\" T3 INNER JOIN \"Down\" D ON T3.\"U_ParentMICode\" = D.\"Code\" WHERE D.\"Level\" < 100) " +
                    "SELECT D.\"Code\", D.\"Name\", D.\"Level\", D.\"Parent\" AS \"Code-1\", P.\"Name\" AS \"Name-1\" " +
                    "FROM \"Down\" D LEFT JOIN \"@DORBEFEN_OMIT\" P ON P.\"Code\" = D.\"Parent\" ORDER BY D.\"Path\"",
                    miCode);
                return rs;
            }

            /// <summary>
            /// The maintenance orders of the maintainable item, with what their PM schedule gave
            /// them: when a schedule code is given only that schedule's orders, and when a schedule
            /// line id is given (not 0) only that line's. Each row has the order's fields, the
            /// DocNum of its source order (SourceMODocNum, 0 without one), the schedule line's code
            /// and the last order the line produced (U_LastMODocEntry); by DocEntry.
            /// </summary>
            public static CTRecordset GetMaintenanceOrdersForReport(string token, string miCode, string pmScheduleCode, int pmScheduleLineId)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T0.\"DocEntry\", T0.\"DocNum\", T0.\"U_TemplateMO\", T0.\"U_MICode\", T0.\"U_MIName\", T0.\"U_MIClassCode\", " +
                    "T0.\"U_MICategoryCode\", T0.\"U_SourceMO\", COALESCE(T2.\"DocNum\", 0) AS \"SourceMODocNum\", T0.\"U_MIExclude\", " +
                    "T0.\"U_MOType\", T0.\"U_MOStatus\", T0.\"U_MOPriority\", T0.\"U_MOClassCode\", T0.\"U_MOCategoryCode\", " +
                    "T0.\"U_PMSchedule\", T0.\"U_PmSchType\", T1.\"U_LineCode\", COALESCE(T1.\"U_LastMODocEntry\", 0) AS \"U_LastMODocEntry\", " +
                    "T0.\"U_PmSchTriggerDate\", T0.\"U_PmSchTriggerTime\", T0.\"U_PmSchEMType\", T0.\"U_PmSchMeterUnit\", " +
                    "T0.\"U_PmSchTimeBased\", T0.\"U_PmSchMeterBased\", T0.\"U_PmSchTriggeredBy\" " +
                    "FROM \"@DORBEFEN_OMTR\" T0 " +
                    "LEFT JOIN \"@DORBEFEN_PMS1\" T1 ON T1.\"Code\" = T0.\"U_PMSchedule\" AND T1.\"LineId\" = T0.\"U_PmSchLineId\" " +
                    "LEFT JOIN \"@DORBEFEN_OMTR\" T2 ON CAST(T2.\"DocEntry\" AS VARCHAR(100)) = T0.\"U_SourceMO\" " +
                    "WHERE T0.\"U_MICode\" = @p0 AND (@p1 = '' OR T0.\"U_PMSchedule\" = @p1) AND (@p2 = 0 OR T0.\"U_PmSchLineId\" = @p2) " +
                    "ORDER BY T0.\"DocEntry\"",
                    miCode, pmScheduleCode ?? string.Empty, pmScheduleLineId);
                return rs;
            }
        }
    }
}
