/*
 * Writes 'A' into U_PDCBlockTimeType of @DORBEFEN_CONFIG, picking the ifnull text on SAP HANA and
 * the isnull text elsewhere. Query errors are not caught.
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
    public class SetDefaultPDCBlockTimeType : SetupCustomAction
    {
        /// <summary>
        /// Null is mapped to 'A' before the test, so null rows and rows already 'A' match and end
        /// as 'A'. Any other value, such as 'B', is left as it is.
        /// </summary>
        private string Query = "UPDATE \"@DORBEFEN_CONFIG\" SET \"U_PDCBlockTimeType\"= 'A'\r\n                        WHERE isnull(\"U_PDCBlockTimeType\", 'A') = 'A'";

        private string QueryHANA = "UPDATE \"@DORBEFEN_CONFIG\" SET \"U_PDCBlockTimeType\"= 'A'\r\n                        WHERE ifnull(\"U_PDCBlockTimeType\", 'A') = 'A'";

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
