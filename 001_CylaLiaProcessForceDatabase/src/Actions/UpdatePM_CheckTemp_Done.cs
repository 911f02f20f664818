/*
 * Resets the Done flag to N on every OTCH row through a single recordset, which is released in the
 * finally block even if the query throws.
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
    class UpdatePM_CheckTemp_Done : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            List<string> queries = new List<string>();

            // There is no WHERE clause, so each run resets every row, including rows set to Y
            // since the previous run.
            queries.Add($@"UPDATE ""@DORBEFEN_OTCH"" SET ""U_Done"" = N'N'");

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
