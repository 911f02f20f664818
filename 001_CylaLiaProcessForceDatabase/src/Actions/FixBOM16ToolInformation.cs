/*
 * Calls SystemQueries.FixBOM16Tools once and returns a new Result; an exception from that call is
 * not caught here.
 */
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using static CylaLia.ProcessForce.API.Queries.Query;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    public class FixBOM16ToolInformation : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            SystemQueries.FixBOM16Tools("");
            return new Result();
        }
    }
}
