/*
 * Sets the Gantt order limit in the configuration to 300 where it is unset. The engine type picks
 * the null function, and the COM recordset is always released.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    internal class SetDefaultLimitForGantt : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            // isnull is used for SQL Server and ifnull for HANA. In both, NULL and 0 become 300,
            // while a value such as 150 stays unchanged.
            string query = "update \"@DORBEFEN_CONFIG\" set \"U_GanttMORLimit\" = 300 where isnull(\"U_GanttMORLimit\", 0) = 0";
            string hanaQuery = "update \"@DORBEFEN_CONFIG\" set \"U_GanttMORLimit\" = 300 where ifnull(\"U_GanttMORLimit\", 0) = 0";

            Result result = new Result();
            SAPbobsCOM.Recordset rs = (SAPbobsCOM.Recordset)ConnectionHolder.GetCompany(this.Token).GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            try
            {
                if (ConnectionHolder.DbType == Core.Connection.DatabaseType.HANA)
                    rs.DoQuery(hanaQuery);
                else
                    rs.DoQuery(query);
                return result;
            }
            catch
            {
            }
            finally
            {
                // Runs on every path, including the early return inside try, so the recordset is
                // released exactly once.
                Memory.ReleaseComObject(rs);
            }
            return result;
        }
    }
}
