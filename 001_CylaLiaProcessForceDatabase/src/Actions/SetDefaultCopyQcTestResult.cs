/*
 * Fills the U_CopyQCRsltToBatch setting of @DORBEFEN_CONFIG with 'N' wherever it is null or empty.
 * It picks the null-test function by database type and returns an empty Result, and query errors
 * are not caught here.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(3.751)]
    public class SetDefaultCopyQcTestResult : SetupCustomAction
    {
        /// <summary>
        /// isnull is the SQL Server form, and QueryHANA differs only in using ifnull. Rows that
        /// already hold a value are left alone.
        /// </summary>
        private string Query = "UPDATE \"@DORBEFEN_CONFIG\" SET \"U_CopyQCRsltToBatch\"= 'N'\n                        WHERE isnull(\"U_CopyQCRsltToBatch\", '') = ''";

        private string QueryHANA = "UPDATE \"@DORBEFEN_CONFIG\" SET \"U_CopyQCRsltToBatch\"= 'N'\n                        WHERE ifnull(\"U_CopyQCRsltToBatch\", '') = ''";

        public override Result Run(ProgressBarManager progressBar = null)
        {
            QueryManager manager = new QueryManager();
            if (ConnectionHolder.DbType == DatabaseType.SAPHANA)
                manager.CommandText = QueryHANA;
            else
                manager.CommandText = Query;
            using (manager.Execute()) { }
            return new Result();
        }
    }


}
