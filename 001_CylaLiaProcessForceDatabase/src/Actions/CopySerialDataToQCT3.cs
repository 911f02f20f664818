/*
 * Copies supplier serial, batch id and internal serial from OSRI into "@DORBEFEN_QCT3", joining on
 * the system serial number and choosing the SQL text by database type.
 */
namespace CylaLia.ProcessForce.Database.Actions
{
    [Core.DI.Setup.Attributes.ExecuteInstallAction(3.15)]
    class CopySerialDataToQCT3 : Core.DI.Setup.Actions.SetupCustomAction
    {
        public override CylaLia.Core.Exceptions.Result Run(Core.UI.ProgressBars.ProgressBarManager progressBar = null)
        {
            string sql = string.Empty;
            switch (Core.Connection.ConnectionHolder.DbType)
            {

                case Core.Connection.DatabaseType.dt_MSSQL:
                    // The filter joins its tests with AND, so a row is updated only when all three
                    // columns differ from OSRI; a row whose batch id already matches is skipped
                    // even if both serials differ. A null in any compared column makes that test
                    // not true, so such rows are skipped as well.
                    sql =
                        "UPDATE QCT3 SET QCT3.U_SuppSerial = os.SuppSerial, QCT3.U_BatchId = os.BatchId, QCT3.U_IntrSerial = os.IntrSerial FROM \"@DORBEFEN_QCT3\"  QCT3 INNER JOIN OSRI os on os.SysSerial = QCT3.U_SysNumber where QCT3.U_SuppSerial != os.SuppSerial and QCT3.U_BatchId != os.BatchId and QCT3.U_IntrSerial != os.IntrSerial";

                    break;
                case Core.Connection.DatabaseType.dt_HANADB:
                    sql =
                        "UPDATE \"QCT3\"  SET \"QCT3\".\"U_SuppSerial\" = \"os\".\"SuppSerial\", \"QCT3\".\"U_BatchId\" = \"os\".\"BatchId\", \"QCT3\".\"U_IntrSerial\" = \"os\".\"IntrSerial\" FROM \"@DORBEFEN_QCT3\"  \"QCT3\" INNER JOIN \"OSRI\" \"os\" on \"os\".\"SysSerial\" = \"QCT3\".\"U_SysNumber\" where \"QCT3\".\"U_SuppSerial\" != \"os\".\"SuppSerial\" and \"QCT3\".\"U_BatchId\" != \"os\".\"BatchId\" and \"QCT3\".\"U_IntrSerial\" != \"os\".\"IntrSerial\"";
                    break;
                default:
                    return new Core.Exceptions.Result();
            }



            SAPbobsCOM.Recordset recordset = Core.Connection.ConnectionHolder.GetCompany(string.Empty).GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // Any exception from the query is discarded, the recordset is still released, and an
            // empty result is returned, so the caller sees the same outcome either way.
            try
            {
                recordset.DoQuery(sql);
            }
            catch
            {
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(recordset);
            }
            return new CylaLia.Core.Exceptions.Result();
        }
    }
}
