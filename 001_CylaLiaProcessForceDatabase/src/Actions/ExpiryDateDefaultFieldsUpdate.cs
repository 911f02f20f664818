/*
 * Fills default values into the expiry-date settings on three tables: rows whose evaluation or
 * type flag is null get that flag set to 'N' and their template field emptied. Run issues the
 * three updates in order through one recordset and releases it afterwards.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(1.8149)]
    internal class ExpiryDateDefaultFieldsUpdate : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            Recordset oRecordset = (Recordset)ConnectionHolder.GetCompany(string.Empty).GetBusinessObject(BoObjectTypes.BoRecordset);
            try
            {
                // Each update touches only rows where the flag is still null, so running it again
                // leaves rows already set unchanged.
                oRecordset.DoQuery(q1);
                oRecordset.DoQuery(q2);
                oRecordset.DoQuery(q3);
            }
            finally
            {
                // This runs even when a query throws, and the exception then reaches the caller
                // because there is no catch.
                Memory.ReleaseComObject(oRecordset);
            }
            return new Result();
        }
        private string q1 = @"update ""@DORBEFEN_CONFIG"" set ""U_AdvExpDetTmpl""='' ,""U_EpDateEval""='N' where ""U_EpDateEval"" is null";
        private string q2 = @"update OITB set ""U_ExpTmpl""='',""U_ExpTyp""='N' where ""U_ExpTyp"" is null";
        private string q3 = @"update ""@DORBEFEN_OIDT"" set ""U_ExpTmpl""='',""U_ExpTyp""='N' where ""U_ExpTyp"" is null";

    }
}
