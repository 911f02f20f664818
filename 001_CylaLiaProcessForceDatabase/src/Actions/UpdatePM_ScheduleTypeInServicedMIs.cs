/*
 * Fills null U_PMType on PMS1 lines from the OPMS row with the same Code, falling back to F,
 * through one recordset released in the finally block.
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
    class UpdatePM_ScheduleTypeInServicedMIs : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            List<string> queries = new List<string>();

            // The left join keeps lines that have no matching OPMS row, and COALESCE gives them F,
            // as it does when the OPMS row's own type is null. Lines that already have a type are
            // skipped.
            queries.Add($@"UPDATE t1
SET t1.""U_PMType"" = COALESCE(t2.""U_PMType"", N'F')
FROM ""@DORBEFEN_PMS1"" t1
LEFT JOIN ""@DORBEFEN_OPMS"" t2 on t1.""Code"" = t2.""Code""
WHERE t1.""U_PMType"" IS NULL");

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
