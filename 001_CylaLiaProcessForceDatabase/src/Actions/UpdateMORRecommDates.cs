/*
 * Fills missing recommendation start and end dates and times on manufacturing orders in one
 * UPDATE, with the HANA or SQL Server text chosen by database type. The update only touches orders
 * that are not in status CL, that have a required date and that have at least one blank
 * recommendation date. It also requires a line in @DORBEFEN_IDT1 that matches the order's item
 * code and revision.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(4.444, true)]
    internal class UpdateMORRecommDates : CylaLia.Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            // Planned dates win when present. Otherwise the end falls back to the required date,
            // and the start is that end minus the lead time in days, or the end itself when the
            // lead time is null. For example, a required date of the 10th with no planned dates
            // and a lead time of 3 gives an end of the 10th and a start of the 7th.
            var sqlHana = @"UPDATE
					t0
				SET
					t0.""U_RecommendationEndDate"" = COALESCE(t0.""U_PlannedEndDate"", t0.""U_RequiredDate""),
					t0.""U_RecommendationEndTime"" = COALESCE(t0.""U_PlannedEndTime"", t0.""U_RequiredTime""),
					t0.""U_RecommendationStartDate"" = COALESCE(t0.""U_PlannedStartDate"", ADD_DAYS(COALESCE(t0.""U_PlannedEndDate"", t0.""U_RequiredDate""), -1 * COALESCE(t1.""U_LeadTime"", 0))),
					t0.""U_RecommendationStartTime"" = COALESCE(t0.""U_PlannedStartTime"", 0)
				FROM
					""@DORBEFEN_OMOR"" t0
				INNER JOIN ""@DORBEFEN_IDT1"" t1 on t0.""U_ItemCode"" = t1.""U_ParentItemCode"" AND t0.""U_Revision"" = t1.""U_Code""
				WHERE
					t0.""U_Status"" <> 'CL'
				AND
					(
					COALESCE(t0.""U_RecommendationStartDate"", '') = ''
					OR
					COALESCE(t0.""U_RecommendationEndDate"", '') = ''
					)
				AND
					COALESCE(t0.""U_RequiredDate"", '') <> ''";
            // This is the same statement, with DATEADD in place of ADD_DAYS.
            var sqlSql = @"UPDATE
					t0
				SET
					t0.""U_RecommendationEndDate"" = COALESCE(t0.""U_PlannedEndDate"", t0.""U_RequiredDate""),
					t0.""U_RecommendationEndTime"" = COALESCE(t0.""U_PlannedEndTime"", t0.""U_RequiredTime""),
					t0.""U_RecommendationStartDate"" = COALESCE(t0.""U_PlannedStartDate"", DATEADD(DAY, -1 * COALESCE(t1.""U_LeadTime"", 0), COALESCE(t0.""U_PlannedEndDate"", t0.""U_RequiredDate""))),
					t0.""U_RecommendationStartTime"" = COALESCE(t0.""U_PlannedStartTime"", 0)
				FROM
					""@DORBEFEN_OMOR"" t0
				INNER JOIN ""@DORBEFEN_IDT1"" t1 on t0.""U_ItemCode"" = t1.""U_ParentItemCode"" AND t0.""U_Revision"" = t1.""U_Code""
				WHERE
					t0.""U_Status"" <> 'CL'
				AND
					(
					COALESCE(t0.""U_RecommendationStartDate"", '') = ''
					OR
					COALESCE(t0.""U_RecommendationEndDate"", '') = ''
					)
				AND
					COALESCE(t0.""U_RequiredDate"", '') <> ''";
            var sql = ConnectionHolder.DbType == DatabaseType.HANA ? sqlHana : sqlSql;
            Recordset rs = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset);
            try
            {
                // There is no catch here, so a failing query propagates to the caller; the
                // recordset is still released.
                rs.DoQuery(sql);
                return new Result();
            }
            finally
            {
                rs.ReleaseComObject();
            }
        }
    }
}
