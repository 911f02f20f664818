/*
 * Fills an empty default cost type with N'AC', first in the configuration table and then in
 * "@DORBEFEN_ITC1". One QueryManager is reused, and the queries run one after the other.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using System;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    public class SetDefaultCostTypeInConfigAndItemCosting : Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            Result result = new Result();

            try
            {
                // The COALESCE treats NULL and empty string alike, so only unset values change and
                // existing cost types stay as they are.
                const string configQuery = "UPDATE \"@DORBEFEN_CONFIG\" SET \"U_DfltCostType\" = N'AC' WHERE COALESCE(\"U_DfltCostType\", N'') = N''";
                const string resourcesQuery = "UPDATE \"@DORBEFEN_ITC1\" SET \"U_Type\" = N'AC' WHERE COALESCE(\"U_Type\", N'') = N''";

                QueryManager qm = new QueryManager();
                qm.CommandText = configQuery;
                using (var rs = qm.Execute(Token)) { }

                // If the configuration update throws, control jumps to the catch and this second
                // update never runs.
                qm.CommandText = resourcesQuery;
                using (var rs = qm.Execute(Token)) { }
            }
            catch (Exception ex)
            {
                result.Add(new Error(ex.Message));
            }
            return result;
        }
    }
}
