/*
 * Copies the configuration flag U_EnableCreateClosedQCTests into U_CloseQcTests on every
 * "@DORBEFEN_TCL9" row, and reports any exception as an Error in the result.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using System;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    internal class SetDefaultCloseTestsValueInQCProtocolFrequency : Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            Result result = new Result();

            try
            {
                SAPbobsCOM.Recordset rs = (SAPbobsCOM.Recordset)ConnectionHolder.GetCompany(Token).GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                // With no WHERE clause, every row is overwritten. A NULL flag becomes N'N', but if
                // "@DORBEFEN_CONFIG" has no rows the scalar subquery yields NULL and the column is
                // set to NULL.
                rs.DoQuery("Update \"@DORBEFEN_TCL9\" set \"U_CloseQcTests\" = (Select COALESCE(\"U_EnableCreateClosedQCTests\", N'N') from \"@DORBEFEN_CONFIG\")");
                return result;
            }
            catch (Exception ex)
            {
                result.Add(new Error(ex.Message));
                return result;
            }
        }
    }
}
