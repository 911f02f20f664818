/*
 * Initializes supplier template fields on @DORBEFEN_OBTM rows whose U_SuppTemplate is null or
 * empty. On those rows U_SuppCounter becomes 0, U_SuppDateFormat is copied from U_DateFormat, and
 * U_SuppTemplate gets a literal value.
 */
using CylaLia.Core.DI.Setup.Attributes;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(1.8149)]
    class BatchTemplateUpdateValues : Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Core.Exceptions.Result Run(Core.UI.ProgressBars.ProgressBarManager progressBar = null)
        {
            // In SQL, '''''' is a string literal holding two single-quote characters, so the
            // filled template is no longer empty and the row will not match again.
            const string query2 = "Update \"@DORBEFEN_OBTM\" set \"U_SuppCounter\"=0,\"U_SuppDateFormat\" =\"U_DateFormat\",\"U_SuppTemplate\"= '''''' where {0}(\"U_SuppTemplate\",'')=''";

            SAPbobsCOM.Recordset rs = Core.Connection.ConnectionHolder.GetCompany().GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            try
            {
                // {0} becomes ifnull on HANA and isnull on any other database.
                rs.DoQuery(string.Format(query2, Core.Connection.ConnectionHolder.DbType == Core.Connection.DatabaseType.hana ? "ifnull" : "isnull"));
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(rs);
            }

            return new Core.Exceptions.Result();
        }
    }
}
