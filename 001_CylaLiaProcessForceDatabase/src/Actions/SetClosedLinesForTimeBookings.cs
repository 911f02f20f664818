/*
 * Copies the U_Closed flag from the header tables "@DORBEFEN_OOTR" and "@DORBEFEN_OATR" onto every
 * line of "@DORBEFEN_OTR1" and "@DORBEFEN_ATR1" with the same DocEntry, overwriting whatever the
 * lines held. One statement text is used whatever the database type.
 */
namespace CylaLia.ProcessForce.Database.Actions
{
    using CylaLia.Core.DI.Setup.Actions;
    using CylaLia.Core.DI.Setup.Attributes;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.ProgressBars;
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Tools;

    [ExecuteInstallAction(true)]
    class SetClosedLinesForTimeBookings : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            var otr1 = @"UPDATE T0 SET T0.""U_Closed"" = T1.""U_Closed"" FROM ""@DORBEFEN_OTR1"" T0 INNER JOIN ""@DORBEFEN_OOTR"" T1 on T0.""DocEntry"" = T1.""DocEntry""";
            var atr1 = @"UPDATE T0 SET T0.""U_Closed"" = T1.""U_Closed"" FROM ""@DORBEFEN_ATR1"" T0 INNER JOIN ""@DORBEFEN_OATR"" T1 on T0.""DocEntry"" = T1.""DocEntry""";
            SAPbobsCOM.Recordset recordSet = ConnectionHolder.GetCompany().GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // Errors from either update are passed on to the caller. If the first fails, the second
            // is skipped and no success is reported.
            try
            {
                recordSet.DoQuery(otr1);
                recordSet.DoQuery(atr1);
            }
            catch(System.Exception)
            {
                throw;
            }
            finally
            {
                // The COM recordset is released in every case, whether the updates succeed or
                // throw.
                Memory.ReleaseComObject(recordSet);
            }

            return new Result();
        }
    }
}
