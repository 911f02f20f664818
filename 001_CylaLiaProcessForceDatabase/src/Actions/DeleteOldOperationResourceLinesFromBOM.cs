/*
 * Deletes resource lines of "@DORBEFEN_BOM16" that no longer belong to an operation in
 * "@DORBEFEN_BOM12", choosing the SQL by database type. For any other type, an empty result is
 * returned.
 */
namespace CylaLia.ProcessForce.Database.Actions
{
    [Core.DI.Setup.Attributes.ExecuteInstallAction(3.751)]
    class DeleteOldOperationResourceLinesFromBOM : Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Core.Exceptions.Result Run(Core.UI.ProgressBars.ProgressBarManager progressBar = null)
        {
            string sqlCommand = string.Empty;
            switch (Core.Connection.ConnectionHolder.DbType)
            {
                case Core.Connection.DatabaseType.dt_MSSQL:
                    // On MSSQL a line is removed only if its Code exists in "@DORBEFEN_OBOM" and
                    // no BOM12 row has the same Code and U_RtgOprCode. The HANA text instead
                    // compares the U_OprCode, Code and U_RtgCode triple and does not consult OBOM.
                    sqlCommand = "DELETE b16 FROM \"@DORBEFEN_BOM16\" b16 JOIN \"@DORBEFEN_OBOM\" b0 ON b16.\"Code\"=b0.\"Code\" LEFT JOIN \"@DORBEFEN_BOM12\" b12 ON b16.\"Code\"=b12.\"Code\" AND b16.\"U_RtgOprCode\"=b12.\"U_RtgOprCode\" WHERE b12.\"Code\" IS NULL";
                    break;
                case Core.Connection.DatabaseType.dt_HANADB:
                    sqlCommand = "DELETE FROM \"@DORBEFEN_BOM16\" as t0 WHERE(t0.\"U_OprCode\", t0.\"Code\", t0.\"U_RtgCode\") not in (SELECT t1.\"U_OprCode\", t1.\"Code\", t1.\"U_RtgCode\" FROM \"@DORBEFEN_BOM12\" as t1)";
                    break;

                default:
                    return new Core.Exceptions.Result();

            }
            SAPbobsCOM.Recordset recordset;

            // The recordset is obtained outside the try, so a failure there leaves nothing to
            // release. A query error reaches the caller after the release.
            recordset = Core.Connection.ConnectionHolder.GetCompany(string.Empty).GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            try
            {
                recordset.DoQuery(sqlCommand);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(recordset);
            }
            return new Core.Exceptions.Result();
        }
    }
}
