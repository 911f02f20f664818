/*
 * Rewrites the journal reference on OMOR rows from the journal's Number to its TransId, once per
 * database, guarded by a flag in the config table. The flag is read first; if it is not Y, the
 * rewrite runs and then the flag is set to Y, so later runs skip the rewrite. Database types other
 * than SQL Server and HANA return an empty result without touching any data.
 */
using System.Linq;
using CylaLia.Core.DI.Tools;
using CylaLia.Core;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(1.8139, false)]
    class UpdateOMORTransID : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            string checkUpdatingTransID = @"select ""U_UpdateTransID"" from ""@DORBEFEN_CONFIG"" ";
            string checked_query = string.Empty;
            string update_query = string.Empty;

            switch (ConnectionHolder.DbType)
            {
                case DatabaseType.MSSQL:
                    // The join matches on OJDT.Number and writes OJDT.TransId into the same
                    // column, so a second pass would treat TransIds as Numbers; the config flag
                    // prevents that.
                    update_query = @"update T0 set t0.U_JrnlTransId =t1.TransId
from [@DORBEFEN_OMOR] t0 inner join ojdt t1 on t0.U_JrnlTransId=t1.Number";
                    checked_query = @"update [@DORBEFEN_CONFIG] set U_UpdateTransID='Y'";
                    break;
                case DatabaseType.HANA:
                    // Like the SQL Server branch, only rows with a matching journal are updated;
                    // rows with no matching OJDT row keep their value.
                    update_query = @"UPDATE ""@DORBEFEN_OMOR""  t0 set ""U_JrnlTransId""=(select   ""TransId"" from ""OJDT"" where ""Number"" =t0.""U_JrnlTransId"" ) where exists (select 1 from ""OJDT"" where ""Number"" =t0.""U_JrnlTransId"" )";
                    checked_query = @"update ""@DORBEFEN_CONFIG"" set ""U_UpdateTransID""='Y'";
                    break;
                default:
                    return new Result();
            }

            Recordset recordSet = ConnectionHolder.GetCompany(string.Empty).GetBusinessObject(BoObjectTypes.BoRecordset);

            try
            {
            // Field 0 of the first config row is read. The flag is written only after the rewrite
            // succeeds, so if the rewrite throws, the flag stays unset and the rewrite is tried
            // again on the next run.
            recordSet.DoQuery(checkUpdatingTransID);
            var obj = recordSet.Fields.Item(0).Value;
            if (obj != "Y")
            {
                recordSet.DoQuery(update_query);
                recordSet.DoQuery(checked_query);
            }
            }
            finally
            {
                Memory.ReleaseComObject(recordSet);
            }
            return new Result();

        }
    }
}
