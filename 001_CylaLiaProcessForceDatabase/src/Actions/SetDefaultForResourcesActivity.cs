/*
 * Sets U_Activity of every @DORBEFEN_ORSC row that is null or '1' to 'A', with one query per
 * database type. A failure is reported as an Error in the Result rather than thrown.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;
using System;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(3.30532)]
    class SetDefaultForResourcesActivity : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            Result result = new Result();
            string _setDefaultForResourcesActivity = string.Empty;
            switch (ConnectionHolder.DbType)
            {
                // Uses the T-SQL UPDATE alias FROM form. Rows holding any value other than null or
                // '1' are not touched.
                case DatabaseType.SQL: _setDefaultForResourcesActivity = @"UPDATE ORSC SET ORSC.U_Activity = 'A' FROM ""@DORBEFEN_ORSC""  ORSC WHERE ORSC.U_Activity IS NULL or ORSC.U_Activity = '1'"; break;
                // The HANA text aliases the table as xORSC in the same UPDATE ... FROM shape.
                case DatabaseType.SAPHANA: _setDefaultForResourcesActivity = @"UPDATE ""xORSC""  SET ""xORSC"".""U_Activity"" = 'A' FROM ""@DORBEFEN_ORSC""  ""xORSC"" WHERE ""xORSC"".""U_Activity"" IS NULL or ""xORSC"".""U_Activity"" = '1'"; break;
                default: return new Result();
            }
            Recordset _rs = ConnectionHolder.GetCompany(string.Empty).GetBusinessObject(BoObjectTypes.BoRecordset);
            try
            {
                _rs.DoQuery(_setDefaultForResourcesActivity);
            }
            catch (Exception ex)
            {
                result.Add(new Error(ex.Message));
            }
            finally
            {
                Memory.ReleaseComObject(_rs);
            }
            return result;
        }
    }
}
