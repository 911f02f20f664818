/*
 * Fills U_Sequence as ten times U_LineNum on five quality control line tables, TPT1 plus the four
 * handled by UpdateQualityControlLineSequences, but only where the sequence is still null. The
 * queries run in list order through one recordset, which is released in the finally block even if
 * a query throws.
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
    class UpdateQualityControlLineSequences2 : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            List<string> queries = new List<string>();

            // The IS NULL filter keeps existing sequences, including any that have been reordered,
            // and makes a rerun change nothing. A row with line number 4 and no sequence gets 40,
            // and a null line number gives 0.
            queries.Add(@"UPDATE ""@DORBEFEN_TPT1"" SET ""U_Sequence"" = (10 * COALESCE(""U_LineNum"", 0)) WHERE ""U_Sequence"" IS NULL");
            queries.Add(@"UPDATE ""@DORBEFEN_TCL2"" SET ""U_Sequence"" = (10 * COALESCE(""U_LineNum"", 0)) WHERE ""U_Sequence"" IS NULL");
            queries.Add(@"UPDATE ""@DORBEFEN_TCL6"" SET ""U_Sequence"" = (10 * COALESCE(""U_LineNum"", 0)) WHERE ""U_Sequence"" IS NULL");
            queries.Add(@"UPDATE ""@DORBEFEN_QCT1"" SET ""U_Sequence"" = (10 * COALESCE(""U_LineNum"", 0)) WHERE ""U_Sequence"" IS NULL");
            queries.Add(@"UPDATE ""@DORBEFEN_QCT8"" SET ""U_Sequence"" = (10 * COALESCE(""U_LineNum"", 0)) WHERE ""U_Sequence"" IS NULL");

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
