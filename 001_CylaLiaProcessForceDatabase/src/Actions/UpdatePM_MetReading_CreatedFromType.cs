/*
 * Fills U_CreatedFromType on OMRD rows: rows with a positive maintenance order checkpoint line
 * number become MOC, and every remaining null becomes MIM.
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
    class UpdatePM_MetReading_CreatedFromType : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            List<string> queries = new List<string>();

            // The MOC update has no null filter and runs first, so it overwrites any existing
            // value on linked rows. A row whose checkpoint line number is 0 or null keeps its
            // value, or becomes MIM if that value is null.
            queries.Add(@"UPDATE ""@DORBEFEN_OMRD"" SET ""U_CreatedFromType"" = N'MOC' WHERE ""U_MaintenanceOrderCheckpointLineNum"" > 0");
            queries.Add(@"UPDATE ""@DORBEFEN_OMRD"" SET ""U_CreatedFromType"" = N'MIM' WHERE ""U_CreatedFromType"" IS NULL");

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
