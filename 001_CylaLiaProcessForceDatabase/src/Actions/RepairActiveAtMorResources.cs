/*
 * Runs two technology repair queries in order with this action's Token. Any exception becomes a
 * single Error in the result instead of propagating.
 */
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.ProcessForce.API.Enumerators;
using static CylaLia.ProcessForce.API.Queries.Query;
using System;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(3.8221, false)]
    internal class RepairActiveAtMorResources : CylaLia.Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            try
            {
                TechnologyQueries.RepairActiveAtMorResources(this.Token);
                // This runs only if the first repair succeeded, because an exception from the
                // first jumps straight to the catch.
                TechnologyQueries.RepairActiveAtMorResources2(this.Token);
                return new Result();
            }
            catch (Exception ex)
            {
                Result result = new Result();
                result.Add(new Error(ex.Message));
                return result;
            }
        }
    }
}
