using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.ItemDetails
{
    /// <summary>Queries of an item's item details (@DORBEFEN_OIDT) and its revisions (@DORBEFEN_IDT1).</summary>
    public partial class ItemDetailsBaseQuerties
    {
        /// <summary>The item's active revisions (status ACT) valid today; see the overload.</summary>
        public CTRecordset GetValidItemRevisions(string token, string itemCode)
        {
            return GetValidItemRevisions(token, itemCode, new List<string> { "ACT" });
        }

        /// <summary>
        /// The item's revisions (Code, Description) whose status is one of the given ones and whose
        /// validity (U_ValidFrom..U_ValidTo, either end open) covers today; the default revision
        /// first, then in line order.
        /// </summary>
        public CTRecordset GetValidItemRevisions(string token, string itemCode, List<string> availableStatuses)
        {
            var values = new List<object> { itemCode };
            values.AddRange(availableStatuses);
            string statuses = string.Join(", ", availableStatuses.Select((s, i) => "@p" + (i + 1)));
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT T1.\"U_Code\" AS \"Code\", T1.\"U_Description\" AS \"Description\" FROM \"@DORBEFEN_OIDT\" T0 " +
                "INNER JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                "WHERE T0.\"U_ItemCode\" = @p0 AND T1.\"U_Status\" IN (" + statuses + ") " +
                "AND (T1.\"U_ValidFrom\" IS NULL OR T1.\"U_ValidFrom\" <= CURRENT_DATE) " +
                "AND (T1.\"U_ValidTo\" IS NULL OR T1.\"U_ValidTo\" >= CURRENT_DATE) " +
                "ORDER BY CASE WHEN T1.\"U_Default\" = 'Y' THEN 0 ELSE 1 END, T1.\"LineId\"", values.ToArray());
            return rs;
        }

        /// <summary>The batch numbers (DistNumber) of the item received in the goods receipt (OIGN, object 59).</summary>
        public CTRecordset GetBatchDataGoodsReceipt(string token, string itemCode, int docEntry)
        {
            return GetDocumentNumbers(token, "OBTN", "DistNumber", 59, itemCode, docEntry);
        }

        /// <summary>The serial numbers (SysNumber) of the item received in the goods receipt (OIGN, object 59).</summary>
        public CTRecordset GetSerialDataGoodsReceipt(string token, string itemCode, int docEntry)
        {
            return GetDocumentNumbers(token, "OSRN", "SysNumber", 59, itemCode, docEntry);
        }

        /// <summary>The batch numbers (DistNumber) of the item received in the goods receipt PO (OPDN, object 20).</summary>
        public CTRecordset GetBatchData(string token, string itemCode, int docEntry)
        {
            return GetDocumentNumbers(token, "OBTN", "DistNumber", 20, itemCode, docEntry);
        }

        /// <summary>The serial numbers (SysNumber) of the item received in the goods receipt PO (OPDN, object 20).</summary>
        public CTRecordset GetSerialData(string token, string itemCode, int docEntry)
        {
            return GetDocumentNumbers(token, "OSRN", "SysNumber", 20, itemCode, docEntry);
        }

        // The batches (OBTN) or serials (OSRN) of the item that the document's inventory
        // transactions (OITL/ITL1) moved: one column, one row each.
        internal static CTRecordset GetDocumentNumbers(string token, string numbersTable, string column, int docType, string itemCode, int docEntry)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT DISTINCT T2.\"" + column + "\" FROM \"OITL\" T0 INNER JOIN \"ITL1\" T1 ON T1.\"LogEntry\" = T0.\"LogEntry\" " +
                "INNER JOIN \"" + numbersTable + "\" T2 ON T2.\"ItemCode\" = T1.\"ItemCode\" AND T2.\"SysNumber\" = T1.\"SysNumber\" " +
                "WHERE T0.\"DocType\" = @p0 AND T0.\"DocEntry\" = @p1 AND T0.\"ItemCode\" = @p2", docType, docEntry, itemCode);
            return rs;
        }
    }
}
