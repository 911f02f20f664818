/*
 * Backfills null U_EntryType values with D, first on OEMT rows and then on MIT1 lines. Each line
 * copies the entry type of the OEMT row whose Code equals its U_EMType. The null function is
 * chosen per database type so that the same statement text runs on both HANA and SQL Server.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    class UpdatePM_EM_EntryType : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            List<string> queries = new List<string>();
            var ifNullFunction = ConnectionHolder.DbType == DatabaseType.HANA ? "IFNULL" : "ISNULL";

            // Headers are filled before lines, so the lookup below reads the defaulted header value
            // and not a null.
            queries.Add(@"UPDATE ""@DORBEFEN_OEMT"" SET ""U_EntryType"" = 'D' WHERE ""U_EntryType"" IS NULL");

            // A line whose U_EMType matches no OEMT row gets a null subquery result, which falls
            // back to D. Lines that already have an entry type are skipped.
            queries.Add($@"UPDATE ""@DORBEFEN_MIT1""
SET ""U_EntryType"" = {ifNullFunction}((SELECT t2.""U_EntryType"" FROM ""@DORBEFEN_OEMT"" t2 WHERE t2.""Code"" = ""@DORBEFEN_MIT1"".""U_EMType""), N'D')
WHERE ""U_EntryType"" IS NULL");

            Recordset recordSet = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset);
            try
            {
                foreach (var query in queries)
                {
                    recordSet.DoQuery(query);
                }

                return new Result();
            }
            finally
            {
                recordSet.ReleaseComObject();
            }
        }
    }
}
