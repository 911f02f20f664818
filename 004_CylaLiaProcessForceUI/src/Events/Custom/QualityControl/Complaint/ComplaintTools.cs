/*
 * Builds SQL text that lists the batch or serial numbers linked to one document line item, picking
 * the SQL dialect from ConnectionHolder.DbType. Both query builders nest the same way: the OITL
 * log entries for the item, DocEntry and DocType lead to ITL1 rows, whose SysNumber values filter
 * OBTN or OSRN. GetSapDocumentType turns the caller's two-letter code into the DocType number.
 * EscapeSqlLiteral prepares the item code before it goes into the text.
 */
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Complaint
{
    internal class ComplaintTools
    {
        /// <summary>
        /// The escaped item code fills both {0} slots, in the outer filter and in the OITL
        /// subquery, so one escaped value governs both.
        /// </summary>
        internal static string GetBatchSqlQuery(string itemCode, int docEntry, string docType)
        {
            switch (ConnectionHolder.DbType)
            {
                case DatabaseType.MSSQL:
                    return string.Format("SELECT SysNumber, DistNumber FROM OBTN WHERE ItemCode = N'{0}' AND SysNumber IN ( SELECT SysNumber FROM ITL1 WHERE LogEntry IN ( SELECT LogEntry FROM OITL WHERE ItemCode = N'{0}' AND DocEntry = {1} AND DocType = {2} ) )", EscapeSqlLiteral(itemCode), docEntry, GetSapDocumentType(docType));

                // Every type other than MSSQL gets double-quoted identifiers and a lowercase n
                // prefix, with the same filter logic as the MSSQL branch.
                default:
                    return string.Format("SELECT \"SysNumber\", \"DistNumber\" FROM OBTN WHERE \"ItemCode\" = n'{0}' AND \"SysNumber\" IN (SELECT \"SysNumber\" FROM ITL1 WHERE \"LogEntry\" IN (SELECT \"LogEntry\" FROM OITL WHERE \"ItemCode\" = n'{0}' AND \"DocEntry\" = {1} AND \"DocType\" = {2}))", EscapeSqlLiteral(itemCode), docEntry, GetSapDocumentType(docType));
            }
        }

        /// <summary>
        /// Uses the same nesting as the batch query but reads OSRN and also returns MnfSerial and
        /// LotNumber.
        /// </summary>
        internal static string GetSerialNoSqlQuery(string itemCode, int docEntry, string docType)
        {
            switch (ConnectionHolder.DbType)
            {
                case DatabaseType.MSSQL:
                    return string.Format("SELECT SysNumber, DistNumber,MnfSerial,LotNumber FROM OSRN WHERE ItemCode = N'{0}' AND SysNumber IN ( SELECT SysNumber FROM ITL1 WHERE LogEntry IN ( SELECT LogEntry FROM OITL WHERE ItemCode = N'{0}' AND DocEntry = {1} AND DocType = {2} ) )", EscapeSqlLiteral(itemCode), docEntry, GetSapDocumentType(docType));

                default:
                    return string.Format("SELECT \"SysNumber\", \"DistNumber\" , \"MnfSerial\" , \"LotNumber\"  FROM OSRN WHERE \"ItemCode\" = n'{0}' AND \"SysNumber\" IN (SELECT \"SysNumber\" FROM ITL1 WHERE \"LogEntry\" IN (SELECT \"LogEntry\" FROM OITL WHERE \"ItemCode\" = n'{0}' AND \"DocEntry\" = {1} AND \"DocType\" = {2}))", EscapeSqlLiteral(itemCode), docEntry, GetSapDocumentType(docType));
            }
        }

        /// <summary>
        /// For example, "SI" gives 13, which becomes DocType = 13 in the query. "MN" and "MO" both
        /// give -1, and any other code, null included, falls through to 0.
        /// </summary>
        internal static int GetSapDocumentType(string transType)
        {
            switch (transType)
            {
                case "PG":
                    return 20;

                case "PP":
                    return 22;

                case "PI":
                    return 18;

                case "PR":
                    return 21;

                case "SS":
                    return 17;

                case "SD":
                    return 15;

                case "SI":
                    return 13;

                case "SR":
                    return 16;

                case "GR":
                    return 59;

                case "MN":
                case "MO":
                    return -1;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its N'...' literal, for example a'b
        /// becomes a''b. Null is returned unchanged, and string.Format then writes it as empty
        /// text.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
