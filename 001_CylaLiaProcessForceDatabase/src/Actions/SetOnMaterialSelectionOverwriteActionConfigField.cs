/*
 * Sets U_OMSOAMth in @DORBEFEN_CONFIG to N'B' where it is null, running the query through
 * QueryManager. Any exception becomes an Error in the returned Result.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(3.97070, true)]
    class SetOnMaterialSelectionOverwriteActionConfigField :  SetupCustomAction
    {
        
        public override Result Run(ProgressBarManager progressBar = null)
        {
            // Only null is replaced, so an empty string is kept. The text uses no
            // database-specific functions, so it serves every database type.
            string sql = @"UPDATE ""@DORBEFEN_CONFIG"" SET ""U_OMSOAMth"" = N'B' WHERE ""U_OMSOAMth"" IS NULL";
            
            try
            {
                var manager = new QueryManager();
                manager.CommandText = sql;
                using (manager.Execute()) { }
                return new Result();
            }
            catch (Exception ex)
            {
                var result = new Result();
                result.Add(new Error(ex.Message));
                return result;
            }
        }
    }
}
