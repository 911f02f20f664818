/*
 * Writes default supplier scorecard weights into the configuration table: 11 for eight of the
 * columns and 12 for U_SSCOvQt. The update applies only where all nine columns are null, so a row
 * where any one of them was already set keeps all its values. The statement is chosen by database
 * type, and the recordset is released in finally on every path, including the early return and
 * exceptions.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Actions
{
    public class SupplierScoreCardDefaultValues : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            Recordset rs = Core.Connection.ConnectionHolder.GetCompany().GetBusinessObject(BoObjectTypes.BoRecordset);
            try
            {
            string sql = string.Empty;
            switch(Core.Connection.ConnectionHolder.DbType)
            {
                case DatabaseType.MSSQL:
                    sql = @"update  ""@DORBEFEN_CONFIG"" set ""U_SSCCmpl""=11, ""U_SSCFQCT""=11, ""U_SSCRet""=11, ""U_SSCOnTime""=11, ""U_SSCEarly""=11,
                            ""U_SSCLate""=11, ""U_SSCEqQt""=11, ""U_SSCUdQt""=11, ""U_SSCOvQt""=12 where ""U_SSCCmpl"" is null and ""U_SSCFQCT"" is null and ""U_SSCRet"" is null and ""U_SSCOnTime"" is null and ""U_SSCEarly"" is null and 
                            ""U_SSCLate"" is null and ""U_SSCEqQt"" is null and ""U_SSCUdQt"" is null and ""U_SSCOvQt"" is null";
                break;
                case DatabaseType.HANA:
                    sql = @"update  ""@DORBEFEN_CONFIG"" set ""U_SSCCmpl""=11, ""U_SSCFQCT""=11, ""U_SSCRet""=11, ""U_SSCOnTime""=11, ""U_SSCEarly""=11,
                            ""U_SSCLate""=11, ""U_SSCEqQt""=11, ""U_SSCUdQt""=11, ""U_SSCOvQt""=12 where ""U_SSCCmpl"" is null and ""U_SSCFQCT"" is null and ""U_SSCRet"" is null and ""U_SSCOnTime"" is null and ""U_SSCEarly"" is null and
                            ""U_SSCLate"" is null and ""U_SSCEqQt"" is null and ""U_SSCUdQt"" is null and ""U_SSCOvQt"" is null";
                break;
                // For a database type other than MSSQL or HANA, no update runs and a new Result is
                // returned.
                default:
                    return new Result();
            }
            // Exceptions are not caught here and pass to the caller.
            rs.DoQuery(sql);
            return new Result();
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(rs);
            }
        }
    }
}
