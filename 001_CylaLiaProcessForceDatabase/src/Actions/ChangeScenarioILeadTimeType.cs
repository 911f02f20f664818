/*
 * Changes the ILeadTime column of @DORBEFEN_SCE3 to alphanumeric (db_Alpha) using the action's
 * Token. A false result triggers one DI reconnect and retry. A second false, or any exception,
 * returns a Result holding one Error; otherwise an empty Result is returned.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using System;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    internal class ChangeScenarioILeadTimeType : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            try
            {
                // No type check runs first, so the change is attempted on every invocation of Run.
                bool changeResult = ColumnOperationsTools.ChangeParameterOfSomeColumn(base.Token, "@DORBEFEN_SCE3", "ILeadTime", (int)CylaLia.Core.DI.SAPbobsCOM.BoFieldTypes.db_Alpha);
                if (!changeResult)
                {
                    ConnectionHolder.UIDIConnection.ReconnectDI();
                    changeResult = ColumnOperationsTools.ChangeParameterOfSomeColumn(base.Token, "@DORBEFEN_SCE3", "ILeadTime", (int)CylaLia.Core.DI.SAPbobsCOM.BoFieldTypes.db_Alpha);
                }
                if (!changeResult)
                    throw new Exception(string.Format("Parameters table {0} of column have been not changed.", "@DORBEFEN_SCE3"));
            }
            catch (Exception ex)
            {
                Result result = new Result();
                result.Add(new Error(ex.Message));
                return result;
            }
            return new Result();
        }
    }
}
