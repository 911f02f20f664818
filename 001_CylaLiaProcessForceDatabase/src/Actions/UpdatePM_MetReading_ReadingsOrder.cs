/*
 * Numbers the closed or processed OMRD meter readings in U_ReadingsOrder by when each document
 * first reached that status. The timing comes from the AMRD history table in one UPDATE ... FROM
 * statement over a derived table.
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
    class UpdatePM_MetReading_ReadingsOrder : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            List<string> queries = new List<string>();

            // The left join looks for an older AMRD log instance of the same document that is
            // already in CL or PR. Keeping only rows where none exists leaves, for each document,
            // the first log entry with either status; its UpdateDate and UpdateTime drive
            // ROW_NUMBER across all documents. For example, documents that first reached CL at
            // 09:00 and 08:00 get 2 and 1. Documents in other statuses keep their value.
            queries.Add(@"UPDATE T4
SET T4.""U_ReadingsOrder"" = T5.""RowNumber""
FROM
	""@DORBEFEN_OMRD"" T4
INNER JOIN
(
SELECT
	ROW_NUMBER() OVER(Order by T2.""UpdateDate"", T2.""UpdateTime"") AS ""RowNumber"", T1.""U_ReadingsOrder"", T1.""DocEntry""
FROM ""@DORBEFEN_OMRD"" T1
	INNER JOIN ""@DORBEFEN_AMRD"" T2 ON T1.""DocEntry"" = T2.""DocEntry""
	LEFT OUTER JOIN ""@DORBEFEN_AMRD"" T3 ON T2.""DocEntry"" = T3.""DocEntry"" AND T3.""U_Status"" IN(N'CL', N'PR') AND T2.""LogInst"" > T3.""LogInst""
WHERE
	T3.""DocEntry"" IS NULL
	AND T2.""U_Status"" IN(N'CL', N'PR')
	AND T1.""U_Status"" IN(N'CL', N'PR')
) t5
on t4.""DocEntry"" = t5.""DocEntry""");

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
