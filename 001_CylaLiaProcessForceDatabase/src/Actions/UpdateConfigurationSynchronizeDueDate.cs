/*
 * Sets the configuration's U_SynchDueDate to 'R' where it is still null, so re-running the action
 * keeps any value already chosen.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;
using System;
using CylaLia.Core.DI.Setup.Attributes;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(1.8136, false)]
    public class UpdateConfigurationSynchronizeDueDate : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            Recordset rs = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset);
            try
            {
                string query = "update \"@DORBEFEN_CONFIG\" set \"U_SynchDueDate\" = 'R' where \"U_SynchDueDate\" is null";
                rs.DoQuery(query);
                return new Result();
            }
            finally
            {
                // Runs after the return value is built or after an exception is thrown, so the COM
                // recordset is released on both paths; exceptions still reach the caller.
                Memory.ReleaseComObject(rs);
            }
        }
    }
}
