/*
 * Sets the configuration's default property test status to 'T' where it is null, running the
 * statement through QueryManager instead of a recordset.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    internal class UpdateGeneralSettingsDefaultPropertyTestStatus : SetupCustomAction
    {
        string Query = @"UPDATE ""@DORBEFEN_CONFIG"" SET ""U_DefaultPropertyTestStatus"" = N'T' WHERE ""U_DefaultPropertyTestStatus"" IS NULL";
        public override Result Run(ProgressBarManager progressBar = null)
        {
            QueryManager QueryMger = new QueryManager();
            QueryMger.CommandText = Query;
            // The using block only disposes whatever Execute returns; the update needs no result
            // to be read.
            using (QueryMger.Execute())
            {

            }
            return new Core.Exceptions.Result();
        }
    }
}
