/*
 * Sets U_Sequence to ten times U_LineNum on four quality control line tables, with one update per
 * table, run in list order through a single recordset released in the finally block.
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
    class UpdateQualityControlLineSequences : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            List<string> queries = new List<string>();

            queries.Add(@"UPDATE ""@DORBEFEN_TCL2"" SET ""U_Sequence"" = (10 * COALESCE(""U_LineNum"", 0))");
            queries.Add(@"UPDATE ""@DORBEFEN_TCL6"" SET ""U_Sequence"" = (10 * COALESCE(""U_LineNum"", 0))");
            queries.Add(@"UPDATE ""@DORBEFEN_QCT1"" SET ""U_Sequence"" = (10 * COALESCE(""U_LineNum"", 0))");
            queries.Add(@"UPDATE ""@DORBEFEN_QCT8"" SET ""U_Sequence"" = (10 * COALESCE(""U_LineNum"", 0))");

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
