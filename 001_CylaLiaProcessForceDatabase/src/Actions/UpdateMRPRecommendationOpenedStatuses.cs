/*
 * Remaps the opened flag on the MRP recommendation table from Y/N to A/C with two plain updates
 * run through one recordset, which is released in the finally block even if a query throws.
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
    class UpdateMRPRecommendationOpenedStatuses : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            List<string> queries = new List<string>();

            // Neither new value matches the other statement's filter, so the order of the two
            // updates does not matter, and a rerun finds no Y or N rows left to change.
            queries.Add(@"UPDATE ""@DORBEFEN_OMRC"" SET ""U_Opened"" = 'A' WHERE ""U_Opened"" = 'Y'");
            queries.Add(@"UPDATE ""@DORBEFEN_OMRC"" SET ""U_Opened"" = 'C' WHERE ""U_Opened"" = 'N'");

            Recordset recordSet = ConnectionHolder.GetCompany(Token).GetBusinessObject(BoObjectTypes.BoRecordset);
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
