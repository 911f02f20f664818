/*
 * Sets U_InheritFmla to 'Y' on every item group in OITB where it is null or empty, and leaves
 * groups that hold any other value alone.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;

using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(2.2)]
    public class ItemGroupFormulasDefaults : SetupCustomAction
    {
        public const string RTG = @"update ""OITB"" set ""U_InheritFmla""='Y' where {0}(""U_InheritFmla"",'')=''";

        public override Result Run(Core.UI.ProgressBars.ProgressBarManager progressBar = null)
        {
            // Fills the {0} slot in RTG with ifnull on HANA and isnull otherwise, so a null
            // U_InheritFmla compares as the empty string.
            string nullchecker = ConnectionHolder.DbType == Core.Connection.DatabaseType.dt_HANADB ? "ifnull" : "isnull";
            Recordset recordset1 = ConnectionHolder.GetCompany(string.Empty).GetBusinessObject(BoObjectTypes.BoRecordset);
            try
            {
                recordset1.DoQuery(string.Format(RTG, nullchecker));
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(recordset1);
            }
            return new Result();
        }
    }
}
