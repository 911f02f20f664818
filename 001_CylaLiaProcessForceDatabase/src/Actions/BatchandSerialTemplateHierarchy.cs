/*
 * On non-HANA databases, sets U_InheritBatch and U_InheritSerial on OITB and @DORBEFEN_OIDT rows
 * where U_InheritBatch is null. U_InheritBatch becomes Y when U_BtchTmpl is empty, and N
 * otherwise. U_InheritSerial becomes Y only when it is empty and otherwise keeps its value. A
 * failure returns a Result carrying error 29000001.
 */
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.UI.ProgressBars;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(1.646)]
    public class BatchandSerialTemplateHierarchy : Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Core.Exceptions.Result Run(ProgressBarManager progressBar = null)
        {
            Core.Exceptions.Result result = new Core.Exceptions.Result();

            // On HANA, an empty Result is returned before any recordset is created.
            if (Core.Connection.ConnectionHolder.DbType == Core.Connection.DatabaseType.hana) return new Core.Exceptions.Result();
            SAPbobsCOM.Recordset rs = Core.Connection.ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            try
            {
                // Example: a row with U_BtchTmpl 'T1' and a null U_InheritSerial ends up with
                // U_InheritBatch N and U_InheritSerial Y. coalesce works on both database types,
                // so no function name is swapped in.
                rs.DoQuery("update OITB set \"U_InheritBatch\" =  CASE  when coalesce(\"U_BtchTmpl\" ,'')='' then 'Y' else 'N'end ,\"U_InheritSerial\" =  CASE  when coalesce(\"U_InheritSerial\",'')='' then 'Y' else \"U_InheritSerial\" end  where \"U_InheritBatch\" is null");
                rs.DoQuery("update \"@DORBEFEN_OIDT\" set \"U_InheritBatch\" =  CASE  when coalesce(\"U_BtchTmpl\" ,'')='' then 'Y' else 'N'end ,\"U_InheritSerial\"=  CASE  when coalesce(\"U_InheritSerial\",'')='' then 'Y' else \"U_InheritSerial\" end  where \"U_InheritBatch\" is null");
                // The finally block still runs after this return, so the recordset is released on
                // success as well.
                return result;
            }
            catch
            {
                // The original exception is discarded; only the fixed code and text reach the
                // Result.
                result.Add(new Core.Exceptions.Error(29000001, "Error while Updateing Template Hierarchy"));
                result.Register("");
                return result;
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(rs);
            }
        }
    }
}
