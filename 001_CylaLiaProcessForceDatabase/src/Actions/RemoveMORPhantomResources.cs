/*
 * Deletes rows of "@DORBEFEN_MOR16" that have no row in "@DORBEFEN_MOR12" with the same DocEntry,
 * U_RtgCode, U_RtgOprCode and U_OprCode. The SQL text is chosen by engine type, and both versions
 * run through one recordset from the default company connection.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    internal class RemoveMORPhantomResources : CylaLia.Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            string query = string.Empty;

            if (ConnectionHolder.DbType == Core.Connection.DatabaseType.HANA)
            {
                // HANA form: the subquery collects the (DocEntry, LineId) pairs of unmatched rows,
                // and the DELETE removes rows by tuple IN. Example: a MOR16 row with DocEntry 5
                // and operation 10 whose route has no MOR12 counterpart gets a NULL t1.DocEntry,
                // which COALESCE turns into 0, so the row is deleted.
                query = "DELETE\r\n                          FROM\r\n                          \t\"@DORBEFEN_MOR16\" t0\r\n                          WHERE(\"DocEntry\", \"LineId\") IN(\r\n                          SELECT\r\n                             t0.\"DocEntry\", t0.\"LineId\"\r\n                          FROM\r\n                             \"@DORBEFEN_MOR16\" t0\r\n                             LEFT OUTER JOIN \"@DORBEFEN_MOR12\" t1 on t0.\"DocEntry\" = t1.\"DocEntry\" and t0.\"U_RtgCode\" = t1.\"U_RtgCode\" and t0.\"U_RtgOprCode\" = t1.\"U_RtgOprCode\" and t0.\"U_OprCode\" = t1.\"U_OprCode\"\r\n                          WHERE\r\n                             COALESCE(t1.\"DocEntry\", 0) = 0)";
            }
            else
                query = "DELETE\r\n                        t0\r\n                        FROM\r\n                        \t\"@DORBEFEN_MOR16\" t0\r\n                        \r\n                            LEFT OUTER JOIN \"@DORBEFEN_MOR12\" t1 on t0.\"DocEntry\" = t1.\"DocEntry\" and t0.\"U_RtgCode\" = t1.\"U_RtgCode\" and t0.\"U_RtgOprCode\" = t1.\"U_RtgOprCode\" and t0.\"U_OprCode\" = t1.\"U_OprCode\"\r\n                        WHERE\r\n                            COALESCE(t1.\"DocEntry\", 0) = 0";

            // The result is an empty Result; whether any rows were deleted is not reported.
            var rs = ConnectionHolder.GetCompany(string.Empty).GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            rs.DoQuery(query);
            return new Result();
        }
    }
}
