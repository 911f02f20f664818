/*
 * Runs the stored procedure "DORBEFEN_UpdateCostTypeInJDT1", using CALL on HANA and EXEC on any
 * other database type. Any exception is turned into an Error inside the returned Result, so the
 * failure is reported rather than thrown.
 */
namespace CylaLia.ProcessForce.Database.Actions
{
    using CylaLia.Core.DI.Setup.Actions;
    using CylaLia.Core.DI.Setup.Attributes;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.ProgressBars;
    using CylaLia.Core.Connection;
    using System;

    [ExecuteInstallAction(true)]
    class SetCostTypeInJournalEntryLines : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            try
            {
                SAPbobsCOM.Recordset recordSet = ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset) as SAPbobsCOM.Recordset;
                if (ConnectionHolder.DbType == DatabaseType.Hana)
                    recordSet.DoQuery("CALL \"DORBEFEN_UpdateCostTypeInJDT1\"");
                else
                    recordSet.DoQuery("EXEC \"DORBEFEN_UpdateCostTypeInJDT1\"");
                return new Result();
            }
            catch (Exception ex)
            {
                // Only the exception message is kept, not its type or stack trace.
                var res = new Result();
                res.Add(new Error(ex.Message));
                return res;
            }
        }
    }
}
