/*
 * Gives default relation settings to rows of three line tables (@DORBEFEN_RTG1, @DORBEFEN_BOM12
 * and @DORBEFEN_MOR12): U_HasRelations becomes N and U_RelationType becomes NO wherever
 * U_HasRelations is null or empty. The null-handling function is chosen per database and inserted
 * into each template before it runs.
 */
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(version: 2.1913)]
    public class AdvancedRelationsInstall : SetupCustomAction
    {
        /// <summary>
        /// {0} receives the null function name, so the condition reads
        /// ifnull("U_HasRelations",'')='' on HANA and isnull(...) elsewhere.
        /// </summary>
        public const string RTG = @"update ""@DORBEFEN_RTG1"" set ""U_HasRelations""='N',""U_RelationType""='NO' where {0}(""U_HasRelations"",'')=''";
        public const string bom = @"update ""@DORBEFEN_BOM12"" set ""U_HasRelations""='N',""U_RelationType""='NO' where {0}(""U_HasRelations"",'')=''";
        public const string mor = @"update ""@DORBEFEN_MOR12"" set ""U_HasRelations""='N',""U_RelationType""='NO' where {0}(""U_HasRelations"",'')=''";

        public override Core.Exceptions.Result Run(Core.UI.ProgressBars.ProgressBarManager progressBar = null)
        {
            // Only HANA gets ifnull; every other database type gets isnull.
            var ifnull = Core.Connection.ConnectionHolder.DbType == Core.Connection.DatabaseType.hana ? "ifnull" : "isnull";
            SAPbobsCOM.Recordset rs = Core.Connection.ConnectionHolder.GetCompany().GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // The finally block releases the recordset even when one of the updates throws; the
            // exception still reaches the caller, and later updates are skipped.
            try
            {
                rs.DoQuery(string.Format(RTG, ifnull));
                rs.DoQuery(string.Format(bom, ifnull));
                rs.DoQuery(string.Format(mor, ifnull));
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(rs);
            }
            return new Core.Exceptions.Result();
        }
    }
}
