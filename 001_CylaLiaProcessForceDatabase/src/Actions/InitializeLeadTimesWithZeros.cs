/*
 * Fills empty lead-time fields on OADP with zero strings: U_ILeadTime gets '0:0:0' and U_RLeadTime
 * gets '0:0'. The query pair is chosen by database type, using isnull for MSSQL and quoted names
 * with ifnull for HANA. Both queries run in order on one DI Recordset, which is released in the
 * finally. Any other database type returns a new Result without changes.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(3d,false)]
    class InitializeLeadTimesWithZeros : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            // isnull(...,'')='' treats a null and an empty U_ILeadTime alike, while a value such
            // as '1:30:0' is left as it is.
            var queryMsSql =
                @"update OADP set U_ILeadTime='0:0:0' where isnull(U_ILeadTime,'')='' ";
            var queryHana =
                @"update OADP set ""U_ILeadTime""='0:0:0' where ifnull(""U_ILeadTime"",'')=''";

            // U_RLeadTime takes a two-part zero, not the three-part one used for U_ILeadTime.
            var queryMsSqlRlt =
                @"update OADP set U_RLeadTime='0:0' where isnull(U_RLeadTime,'')='' ";
            var queryHanaRlt =
                @"update OADP set ""U_RLeadTime""='0:0' where ifnull(""U_RLeadTime"",'')=''";

            string query, queryRlt; 

            if (ConnectionHolder.DbType == Core.Connection.DatabaseType.MSSQL)
            {
                query = queryMsSql;
                queryRlt = queryMsSqlRlt;
            }

            else if (ConnectionHolder.DbType == Core.Connection.DatabaseType.HANA)
            {
                query = queryHana;
                queryRlt = queryHanaRlt;
            }

            else
            {
                return new Result();
            }

            dynamic rec = ConnectionHolder.GetCompany(string.Empty).GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            try
            {
                rec.DoQuery(query);
                // This runs after the first update on the same Recordset; if the first update
                // throws, this one is skipped, but the Recordset is still released.
                rec.DoQuery(queryRlt);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject((object)rec);
            }
            return new Result();
        }
    }
}
