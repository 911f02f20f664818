/*
 * Fills default batch-creation settings for item details and item groups. It runs two UPDATE
 * statements in order through one QueryManager, swapping CommandText between them. Each statement
 * only touches rows where all three target columns are still null. Rows that already carry any of
 * those values keep them, so running the action again leaves filled rows unchanged.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    public class FIllBatchCreationDefaultSettingsForItems : SetupCustomAction
    {
        /// <summary>
        /// Item detail rows get U_InheritFromItmGrp 'Y', U_BatchCreate 'N' and U_GenBatchPoint 'C';
        /// a row with any one of the three set is left alone.
        /// </summary>
        string QueryITDetails = @"UPDATE T0 SET T0.""U_InheritFromItmGrp""= 'Y', T0.""U_BatchCreate""= 'N', T0.""U_GenBatchPoint""= 'C'
                        FROM
                        ""@DORBEFEN_OIDT"" T0 where T0.""U_InheritFromItmGrp"" is null and T0.""U_BatchCreate"" is null and T0.""U_GenBatchPoint"" is null";

        /// <summary>
        /// OITB item groups get the same batch values, but their inherit flag is
        /// U_InheritFromGenSet rather than U_InheritFromItmGrp.
        /// </summary>
        string QueryITGroup = @"UPDATE T0 SET T0.""U_InheritFromGenSet""= 'Y', T0.""U_BatchCreate""= 'N', T0.""U_GenBatchPoint""= 'C'
                        FROM
                        ""OITB"" T0 where T0.""U_InheritFromGenSet"" is null and T0.""U_BatchCreate"" is null and T0.""U_GenBatchPoint"" is null";

        public override Result Run(ProgressBarManager progressBar = null)
        {
            QueryManager queryManager = new QueryManager();
            queryManager.CommandText = QueryITDetails;

            // The using block disposes whatever Execute returns as soon as the statement has run.
            using (queryManager.Execute(""))
            { 
            
            }
            // The same QueryManager is reused, and only the command text changes for the second
            // update.
            queryManager.CommandText = QueryITGroup;

            using (queryManager.Execute(""))
            {

            }
            return new Result();
        }
    }
}
