/*
 * Calls CostingQueries.UpdateAccountCostingOnAllMORs once and turns any exception into an error
 * entry in the returned Result instead of letting it escape Run.
 */
using System;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using static CylaLia.ProcessForce.API.Queries.Query;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(3.150,false)]
    internal class FillActualCostForAllMors : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            try
            {
                // A single call covers every MOR; there is no per-order loop or progress reporting
                // here.
                CostingQueries.UpdateAccountCostingOnAllMORs("");
                return new Result();
            }
            catch (Exception ex)
            {
                // The exception message becomes the only error in the Result.
                Result result = new Result();
                result.Add(new CylaLia.Core.Exceptions.Error(ex.Message));
                return result;
            }
        }
    }
}
