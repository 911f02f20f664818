/*
 * Runs the complaints U_DocNoField repair query and throws away its returned object. A failure is
 * reported as an Error in the result.
 */
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using static CylaLia.ProcessForce.API.Queries.Query;
using System;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(3.30532, false)]
    internal class RepairComplaintsDocNoField : CylaLia.Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            try
            {
                // The empty using block disposes the returned object at once. Empty string is
                // passed here, not this action's Token.
                using (QualityControlQueries.RepairComplaintsU_DocNoField(String.Empty)) { }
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
