/*
 * Deletes rows of "@DORBEFEN_BOM14" that have no matching row in "@DORBEFEN_BOM12", choosing the
 * SQL text by database type. For any other type, nothing is deleted and an empty result is
 * returned.
 */
namespace CylaLia.ProcessForce.Database.Actions
{
    [Core.DI.Setup.Attributes.ExecuteInstallAction(3.751)]
    class DeletBindOerationIOFromNotExistOperation : Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Core.Exceptions.Result Run(Core.UI.ProgressBars.ProgressBarManager progressBar = null)
        {
            string sqlCommand = string.Empty;
            switch (Core.Connection.ConnectionHolder.DbType)
            {
                case Core.Connection.DatabaseType.dt_MSSQL:
                    // On MSSQL a row is matched on U_OprCode and Code only, while the HANA text
                    // also requires U_RtgCode to match, so the two statements can delete different
                    // sets of rows.
                    sqlCommand = "DELETE t0 FROM \"@DORBEFEN_BOM14\" as t0 left outer join \"@DORBEFEN_BOM12\" as t1 on t0.\"U_OprCode\" = t1.\"U_OprCode\" and t0.\"Code\" = t1.\"Code\" WHERE isnull(t1.\"U_OprCode\",'') = ''";
                    break;
                case Core.Connection.DatabaseType.dt_HANADB:
                    sqlCommand = "DELETE FROM \"@DORBEFEN_BOM14\" as t0 WHERE(t0.\"U_OprCode\", t0.\"Code\", t0.\"U_RtgCode\") not in (SELECT t1.\"U_OprCode\", t1.\"Code\", t1.\"U_RtgCode\" FROM \"@DORBEFEN_BOM12\" as t1)";
                    break;

                default:
                    return new Core.Exceptions.Result();

            }
            // Starting at null lets the finally block skip the release when getting the company or
            // the recordset throws. Exceptions are not caught and reach the caller.
            SAPbobsCOM.Recordset recordset = null;

            try
            {
                recordset = Core.Connection.ConnectionHolder.GetCompany(string.Empty).GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                recordset.DoQuery(sqlCommand);
            }
            finally
            {
                if (recordset != null)
                {
                    Core.DI.Tools.Memory.ReleaseComObject(recordset);
                }
            }

            return new Core.Exceptions.Result();
        }
    }
}
