/*
 * Sets U_BaseEntry and U_BaseLine on @DORBEFEN_OTQY rows from the MOR document entry and line
 * number in the matching @DORBEFEN_ATR1 row, in one UPDATE run through QueryManager.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(3.650,false)]
    public class FixBaseEntryInOQTR : SetupCustomAction
    {
        /// <summary>
        /// A row matches when U_SourceEntry equals the ATR1 DocEntry and U_SourceLine equals the
        /// ATR1 U_LineNum. Only rows with U_SourceType 'DORBEFEN_OperTRecAdj' are touched, and
        /// their existing base values are overwritten.
        /// </summary>
        string Query = @"UPDATE T1 SET T1.""U_BaseEntry""=T0.""U_MORDocEntry"", T1.""U_BaseLine""=T0.""U_MORLineNum""
                        FROM
                        ""@DORBEFEN_ATR1"" T0
                        INNER JOIN ""@DORBEFEN_OTQY"" T1 on T1.""U_SourceEntry""=T0.""DocEntry"" and T1.""U_SourceLine""=T0.""U_LineNum""
                        WHERE T1.""U_SourceType""='DORBEFEN_OperTRecAdj'";

        public override Result Run(ProgressBarManager progressBar = null)
        {
            QueryManager queryManager = new QueryManager();
            queryManager.CommandText = Query;

            using (queryManager.Execute(""))
            { 
            
            }

            return new Result();
        }
    }
}
