/*
 * Marks rows in five @DORBEFEN_MOR line tables as having U_Origin 'BOM' wherever that field is
 * null. The queries are held in static strings. Run skips HANA and returns an empty result there.
 * On other databases it executes the queries in order through one recordset, which is released in
 * finally. A failure is reported as error 29000004 in the returned result.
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
    [ExecuteInstallAction(1.701, false)]
    public class ManufacturingOrderPhantomUpdate : SetupCustomAction
    {
        /// <summary>
        /// N'BOM' is a Unicode literal, and together with the bracketed table names it is SQL
        /// Server syntax.
        /// </summary>
        private static string coproductsUpdateQuery = "UPDATE [@DORBEFEN_MOR1] SET U_Origin = N'BOM' WHERE U_Origin IS NULL";
        private static string phantomsUpdateQuery = "UPDATE [@DORBEFEN_MOR2] SET U_Origin = N'BOM' WHERE U_Origin IS NULL";
        private static string itemsUpdateQuery = "UPDATE [@DORBEFEN_MOR3] SET U_Origin = N'BOM' WHERE U_Origin IS NULL";
        private static string scrapsUpdateQuery = "UPDATE [@DORBEFEN_MOR4] SET U_Origin = N'BOM' WHERE U_Origin IS NULL";
        private static string operationsUpdateQuery = "UPDATE [@DORBEFEN_MOR12] SET U_Origin = N'BOM' WHERE U_Origin IS NULL";

        public override Result Run(ProgressBarManager progressBar = null)
        {
            var result = new Result();
            // This returns a fresh empty result, so a HANA run reports success without touching
            // data.
            if (ConnectionHolder.DbType == DatabaseType.dst_HANADB) return new Result();
            Recordset oRecordset = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;

            try
            {
                // Every statement filters on IS NULL, so a second run changes only rows that still
                // have no origin.
                oRecordset.DoQuery(coproductsUpdateQuery);
                oRecordset.DoQuery(phantomsUpdateQuery);
                oRecordset.DoQuery(itemsUpdateQuery);
                oRecordset.DoQuery(scrapsUpdateQuery);
                oRecordset.DoQuery(operationsUpdateQuery);

                return result;
            }
            catch
            {
                // The first failing query ends the sequence, and the queries after it are not
                // executed.
                result.Add(new Error(29000004, "Error while updateing Manufacturing Order Phantom "));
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
