/*
 * Sets the inherit and serial-inherit flags to 'Y' wherever they are null, on OITB and on
 * @DORBEFEN_OIDT. On a HANA database it does nothing and returns an empty result. Otherwise it
 * runs four updates through one recordset, and a failure becomes a registered error in the
 * returned result instead of an exception.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(1.646, false)]
    internal class ItemDetailsIneritSetToYes : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            var result = new Result();
            // The bracket-quoted table names in the queries below are SQL Server syntax.
            if (ConnectionHolder.DbType == DatabaseType.dst_HANADB) return new Result();
            Recordset oRecordset = (Recordset)ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset);

            try
            {
                var query = "update OITB set U_Inherit='Y' where U_Inherit is null";
                var queryIS = "update OITB set U_InheritSerial='Y' where U_InheritSerial is null";
                var query2 = "update [@DORBEFEN_OIDT] set U_InheritSerial='Y' where U_InheritSerial is null";

                var query3 = "update [@DORBEFEN_OIDT] set U_Inherit='Y' where U_Inherit is null";

                // The updates run in this order, and each one affects only rows where its flag is
                // still null.
                oRecordset.DoQuery(query);
                oRecordset.DoQuery(queryIS);
                oRecordset.DoQuery(query2);
                oRecordset.DoQuery(query3);

                return result;
            }
            catch
            {
                // When one of the four updates throws, the control flow lands here and the updates
                // after it do not run.
                result.Add(new Error(29000003, "Error while updateing Item Details"));
                result.Register("");
            }
            finally
            {
                Memory.ReleaseComObject(oRecordset);
            }
            return result;
        }
    }
}
