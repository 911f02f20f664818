/*
 * Fills default inheritance flags where both columns are still null. @DORBEFEN_OIDT rows get
 * U_InheritStatus Y and U_BatchQueue N, and OITB rows get U_InheritStatus Y and U_InheritQueue Y.
 * Rows where either column already has a value are left untouched.
 */
using System.Runtime.InteropServices;
using CylaLia.Core.DI.Setup.Attributes;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(1.7998)]
    class BatchInherienceUpdate : Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Core.Exceptions.Result Run(Core.UI.ProgressBars.ProgressBarManager progressBar = null)
        {
            // The company is requested with the action's Token, and both updates run through this
            // one recordset.
            SAPbobsCOM.Recordset rs = Core.Connection.ConnectionHolder.GetCompany(Token).GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            rs.DoQuery("update \"@DORBEFEN_OIDT\" set \"U_InheritStatus\"='Y',\"U_BatchQueue\"='N' where \"U_InheritStatus\" is null and \"U_BatchQueue\" is null");
            rs.DoQuery("update OITB set \"U_InheritStatus\"='Y' ,\"U_InheritQueue\"='Y' where \"U_InheritStatus\" is null and \"U_InheritQueue\" is null");
            // FinalReleaseComObject after ReleaseComObject brings the runtime wrapper's reference
            // count to zero.
            Marshal.ReleaseComObject(rs);
            Marshal.FinalReleaseComObject(rs);

            return new Core.Exceptions.Result();
        }
    }
}
