/*
 * Runs the DORBEFEN_TempTablesCleanUp database procedure, using the call syntax of the connected
 * engine. For an unknown engine type it returns without touching the database.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    public class RemoveTempTables : CylaLia.Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            string s = string.Empty;

            switch (ConnectionHolder.DbType)
            {
                // SQL Server runs the procedure with exec, and HANA runs it with call and a quoted
                // name.
                case Core.Connection.DatabaseType.MSQL:
                    s = "exec DORBEFEN_TempTablesCleanUp";
                    break;

                case Core.Connection.DatabaseType.HANA:
                    s = "call \"DORBEFEN_TempTablesCleanUp\"()";
                    break;
                // Any other engine gets an empty Result and runs no query.
                default:
                    return new Result();
            }
            var rs = ConnectionHolder.GetCompany(string.Empty).GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            rs.DoQuery(s);
            return new Result();
        }
    }
}
