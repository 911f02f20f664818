/*
 * Sets U_ADOConnTimeout and U_ADOCommandTimeout in @DORBEFEN_CONFIG to 300 on every row where the
 * value is null or 0. Nonzero values are kept, so a rerun changes nothing further.
 */
using CylaLia.ProcessForce.API.Utils;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.DI.Database;
using SAPbobsCOM;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(4.4418, false)]
    class SetConfigDefaultSQLTimeoutsValues : CylaLia.Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            QueryManager qm = new QueryManager();
            foreach (string fieldname in new string[] { "U_ADOConnTimeout", "U_ADOCommandTimeout" }) {
                qm.CommandText = string.Format(@"UPDATE ""@DORBEFEN_CONFIG"" SET ""{0}""=300 WHERE COALESCE(""{1}"",0)=0", fieldname, fieldname);
                // The update runs inside Execute, and the object it returns is only disposed.
                using (qm.Execute("")) 
                { 
                
                }
            }
            return new Result();
        }
    }
}
