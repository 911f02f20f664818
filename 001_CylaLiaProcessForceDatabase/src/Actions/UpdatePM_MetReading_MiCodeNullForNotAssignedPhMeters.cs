/*
 * Clears U_MICode on OMRD rows whose U_Meter is P and whose U_MeterType is null, using one
 * recordset released in the finally block.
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
    class UpdatePM_MetReading_MiCodeNullForNotAssignedPhMeters : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            List<string> queries = new List<string>();

            // Rows with any other U_Meter value, or with a meter type set, keep their MICode. A
            // rerun changes nothing further.
            queries.Add($@"UPDATE ""@DORBEFEN_OMRD"" SET ""U_MICode"" = NULL WHERE ""U_Meter"" = N'P' and ""U_MeterType"" IS NULL");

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
