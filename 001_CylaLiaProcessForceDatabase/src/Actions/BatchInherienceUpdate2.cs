/*
 * Runs the batch inheritance update provided by SystemQueries, using this action's token, under
 * install version 4.4413, and returns an empty Result.
 */
using CylaLia.Core.DI.Setup.Attributes;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(4.4413)]
    class BatchInherienceUpdate2 : Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Core.Exceptions.Result Run(Core.UI.ProgressBars.ProgressBarManager progressBar = null)
        {
            API.Queries.Query.SystemQueries.BatchInherienceUpdate(Token);
            return new Core.Exceptions.Result();
        }
    }
}
