/*
 * Runs SystemQueries.RestoreAutoCloseTask with an empty string and always returns an empty Result.
 * Any exception from that call goes to the caller.
 */
using CylaLia.ProcessForce.API.Utils;
using static CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.Actions;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(3.751,false)]
    public class Planning_AutoCloseTask : CylaLia.Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            SystemQueries.RestoreAutoCloseTask("");
            return new Result();
        }
    }
}
