using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.TechnologyQueries
{
    // The simple production planning's queries (its transferer's reads). A judgement: an order is planned on the
    // days from its planned start to its planned end; a plan is keyed by its Code, its lines by that Code.
    public partial class BaseTechnologyQueries
    {
        /// <summary>The manufacturing orders (DORBEFEN_OMOR) planned on the day (yyyyMMdd): DocEntry, by DocEntry.</summary>
        public CTRecordset GetSimpleManufacturingOrderDocEntries(string token, string date)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT \"DocEntry\" FROM \"@DORBEFEN_OMOR\" WHERE \"U_PlannedStartDate\" <= TO_DATE(@p0, 'YYYYMMDD') " +
                "AND \"U_PlannedEndDate\" >= TO_DATE(@p0, 'YYYYMMDD') ORDER BY \"DocEntry\"", date);
            return rs;
        }

        /// <summary>The simple production plans (DORBEFEN_OSPP) of the day (yyyyMMdd): Code.</summary>
        public CTRecordset GetSimpleProductionPlanningCodes(string token, string date)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT \"Code\" FROM \"@DORBEFEN_OSPP\" WHERE \"U_SppDate\" = TO_DATE(@p0, 'YYYYMMDD') ORDER BY \"Code\"", date);
            return rs;
        }

        /// <summary>The operations the plan assigns (DORBEFEN_SPP1): the order's DocEntry, the operation code and the plan's date.</summary>
        public CTRecordset GetAssignedOperations(string token, string sppCode)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT T1.\"U_MorDocEntry\", T1.\"U_OprCode\", T0.\"U_SppDate\" FROM \"@DORBEFEN_OSPP\" T0 " +
                "JOIN \"@DORBEFEN_SPP1\" T1 ON T1.\"Code\" = T0.\"Code\" WHERE T0.\"Code\" = @p0 ORDER BY T1.\"LineId\"", sppCode);
            return rs;
        }
    }
}
