/*
 * Sets U_QCAction to N and U_QCStatus to P on @DORBEFEN_OABT rows where both are null. The query
 * text is chosen per database: bracket quoting for SQL Server and double-quoted identifiers for
 * HANA. Any other database type returns without running anything.
 */
using CylaLia.Core.DI.Setup.Attributes;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(1.7819)]
    class BatchTemplateActionType : Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Core.Exceptions.Result Run(Core.UI.ProgressBars.ProgressBarManager progressBar = null)
        {
            string query = string.Empty;
            // The two queries differ only in identifier quoting; their filter and values are the
            // same.
            switch (Core.Connection.ConnectionHolder.DbType)
            {
                case Core.Connection.DatabaseType.mssql:
                    query = "update [@DORBEFEN_OABT] set U_QCAction='N' , U_QCStatus='P' where U_QCAction is null and U_QCStatus is null";
                    break;

                case Core.Connection.DatabaseType.hana:
                    query = "update \"@DORBEFEN_OABT\" set \"U_QCAction\"='N' , \"U_QCStatus\"='P' where \"U_QCAction\" is null and \"U_QCStatus\" is null";
                    break;

                default:
                    // For an unlisted database type, no recordset is created and an empty Result
                    // is returned.
                    return new Core.Exceptions.Result();
            }

            SAPbobsCOM.Recordset rs = Core.Connection.ConnectionHolder.GetCompany().GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // The recordset is released in finally even if the update throws.
            try
            {
                rs.DoQuery(query);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(rs);
            }

            return new Core.Exceptions.Result();
        }
    }
}
