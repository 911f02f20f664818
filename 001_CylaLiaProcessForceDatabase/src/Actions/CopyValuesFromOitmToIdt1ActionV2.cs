/*
 * Fills blank planning settings on "@DORBEFEN_IDT1" rows from the item master OITM, joined on
 * ItemCode equal to U_ParentItemCode. Each of the nine columns keeps its own value and takes the
 * OITM value only when it counts as blank. The single statement is sent unchanged for every
 * database type.
 */
namespace CylaLia.ProcessForce.Database.Actions
{
    [Core.DI.Setup.Attributes.ExecuteInstallAction(4.4124, true)]
    class CopyValuesFromOitmToIdt1ActionV2 : Core.DI.Setup.Actions.SetupCustomAction
    {

        public override CylaLia.Core.Exceptions.Result Run(CylaLia.Core.UI.ProgressBars.ProgressBarManager progressBar = null)
        {
            // Blank is tested in three ways: the two method columns use nullif, so both null and
            // '' count; U_ILeadTime is coalesced to '0', so null or '0' count; U_LeadTime is
            // coalesced to 0; the remaining columns test only for null. For example, a null
            // U_LeadTime becomes 0 and takes OITM LeadTime, while 5 is kept. With no WHERE clause,
            // every joined row is written, with its own values kept where nothing was blank.
            string sql = "\r\nupdate\r\n\tt1\r\nset\r\n\tt1.\"U_PlanningMethod\" = case\r\n\t\t\t\t\t\t\t\twhen nullif(t1.\"U_PlanningMethod\",'') is null then t0.\"PlaningSys\"\r\n\t\t\t\t\t\t\t\telse t1.\"U_PlanningMethod\"\r\n\t\t\t\t\t\t\tend,\r\n\tt1.\"U_ProcurementMethod\" = case\r\n\t\t\t\t\t\t\t\twhen nullif(t1.\"U_ProcurementMethod\",'') is null then t0.\"PrcrmntMtd\"\r\n\t\t\t\t\t\t\t\telse t1.\"U_ProcurementMethod\"\r\n\t\t\t\t\t\t\tend,\r\n\tt1.\"U_ILeadTime\" = case\r\n\t\t\t\t\t\t\t\twhen COALESCE(t1.\"U_ILeadTime\",'0') = '0' then t0.\"U_ILeadTime\"\r\n\t\t\t\t\t\t\t\telse t1.\"U_ILeadTime\"\r\n\t\t\t\t\t\t\tend,\r\n\tt1.\"U_LeadTime\" = case\r\n\t\t\t\t\t\t\t\twhen COALESCE(t1.\"U_LeadTime\",0) = 0 then t0.\"LeadTime\"\r\n\t\t\t\t\t\t\t\telse t1.\"U_LeadTime\"\r\n\t\t\t\t\t\t\tend,\r\n\tt1.\"U_ToleranceDays\" = case\r\n\t\t\t\t\t\t\t\twhen t1.\"U_ToleranceDays\" is null then t0.\"ToleranDay\"\r\n\t\t\t\t\t\t\t\telse t1.\"U_ToleranceDays\"\r\n\t\t\t\t\t\t\tend,\r\n\tt1.\"U_MinOrderQty\" = case\r\n\t\t\t\t\t\t\t\twhen t1.\"U_MinOrderQty\" is null then t0.\"MinOrdrQty\"\r\n\t\t\t\t\t\t\t\telse t1.\"U_MinOrderQty\"\r\n\t\t\t\t\t\t\tend,\r\n\tt1.\"U_MaxOrderQty\" = case\r\n\t\t\t\t\t\t\t\twhen t1.\"U_MaxOrderQty\" is null then t0.\"U_MaxOrdrQty\"\r\n\t\t\t\t\t\t\t\telse t1.\"U_MaxOrderQty\"\r\n\t\t\t\t\t\t\tend,\r\n\tt1.\"U_OrderInterval\" = case\r\n\t\t\t\t\t\t\t\twhen t1.\"U_OrderInterval\" is null then t0.\"OrdrIntrvl\"\r\n\t\t\t\t\t\t\t\telse t1.\"U_OrderInterval\"\r\n\t\t\t\t\t\t\tend,\r\n\tt1.\"U_OrderMultiple\" = case\r\n\t\t\t\t\t\t\t\twhen t1.\"U_OrderMultiple\" is null then t0.\"OrdrMulti\"\r\n\t\t\t\t\t\t\t\telse t1.\"U_OrderMultiple\"\r\n\t\t\t\t\t\t\tend\r\nfrom\r\n\t\"OITM\" as t0\r\n\tinner join\r\n\t\t\"@DORBEFEN_IDT1\" as t1\r\n\t\ton\tt0.\"ItemCode\" = t1.\"U_ParentItemCode\"\r\n";
            // The recordset is obtained before the try block and released in the finally block.
            SAPbobsCOM.Recordset recordset = Core.Connection.ConnectionHolder.GetCompany(Token).GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            try
            {
                // A failed update is passed on to the caller.
                recordset.DoQuery(sql);
            }
            catch (System.Exception)
            {
                throw;
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(recordset);
            }


            return new Core.Exceptions.Result();
        }
    }
}
