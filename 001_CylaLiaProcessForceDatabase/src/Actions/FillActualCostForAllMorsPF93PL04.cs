/*
 * Runs the same all-MOR costing update as FillActualCostForAllMors. It is registered under
 * ExecuteInstallAction(3.551, false) instead of (3.150, false).
 */
using System;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using static CylaLia.ProcessForce.API.Queries.Query;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(3.551, false)]
    internal class FillActualCostForAllMorsPF93PL04 : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            try
            {
                // The empty connection key is passed, as in the other costing action.
                CostingQueries.UpdateAccountCostingOnAllMORs("");
                return new Result();
            }
            catch (Exception ex)
            {
                // Any exception is reported as one error in the Result rather than thrown.
                Result result = new Result();
                result.Add(new CylaLia.Core.Exceptions.Error(ex.Message));
                return result;
            }
        }
    }
}
