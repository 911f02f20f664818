/*
 * Copies LineId into U_LineNum on every @DORBEFEN_RSC2 row whose U_LineNum is still 0. Any
 * exception is reported as an error in the returned Result.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;


namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    internal class FillULineNumInRscLinkedTools : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            Result result = new Result();
            try
            {
                // A row with LineId 3 and U_LineNum 0 ends up with U_LineNum 3. Rows with a
                // nonzero U_LineNum keep it, and a null U_LineNum does not match = 0, so it stays
                // null.
                const string query = @"UPDATE xrsc2 SET xrsc2.""U_LineNum"" = xrsc2.""LineId""
                                    FROM ""@DORBEFEN_RSC2"" xrsc2
                                    WHERE xrsc2.""U_LineNum"" = 0";
                QueryManager q = new QueryManager();
                q.CommandText = query;
                // Execute is given the action's Token here, while the other actions pass an empty
                // string.
                using (q.Execute(Token))
                {
                }
            }
            catch (Exception ex)
            {
                // The Result is created before the try, so the error is added to the same object
                // that Run returns.
                result.Add(new Error(ex.Message));
            }
            return result;
        }
    }
}
