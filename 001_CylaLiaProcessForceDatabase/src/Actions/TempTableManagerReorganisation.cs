/*
 * On engines other than SQL Server, empties "@DORBEFEN_OTTM" entirely. On SQL Server it does
 * nothing, and both paths return Result.OK.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using System.Linq;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    public class TempTableManagerReorganisation : CylaLia.Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            if (CylaLia.Core.Connection.ConnectionHolder.DbType == Core.Connection.DatabaseType.MSQL)
                return Result.OK;

            QueryManager qm = new QueryManager();
            qm.CommandText = "delete from \"@DORBEFEN_OTTM\"";
            // The empty using block only disposes the object returned by Execute.
            using (qm.Execute(Token))
            {
            }
            return Result.OK;
        }
    }
}
