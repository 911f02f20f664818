/*
 * Clears U_MnfOrdDocEntry on OWOR rows that point at an @DORBEFEN_OMOR document, when the OWOR
 * status is 'L' and the OMOR status is not 'CL'.
 */
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(3.551,false)]
    public class FixMorWOR_StatusIsssues : SetupCustomAction
    {
        /// <summary>
        /// OWOR rows whose linked OMOR is 'CL', or whose own status is not 'L', keep their link. A
        /// null OMOR status fails the &lt;&gt; test, so those rows are left alone too.
        /// </summary>
        string Query = @"update t1 set ""U_MnfOrdDocEntry""=null
from ""@DORBEFEN_OMOR"" t0
inner join ""OWOR"" t1 on t0.""DocEntry""=t1.""U_MnfOrdDocEntry""
where t0.""U_Status""<>'CL' and t1.""Status""='L'";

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
