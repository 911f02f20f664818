using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Generators;

namespace CylaLia.ProcessForce.API.Documents.QualityControl
{
    public static partial class QualityControlTools
    {
        /// <summary>
        /// The absolute entry (OSRN) of the item's serial number with the system number given, the key
        /// the client's serial number details screen opens; 0 when there is none.
        /// </summary>
        public static int GetSerialAbsEntryCode(string token, string itemCode, int sysNumber)
        {
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT \"AbsEntry\" FROM \"OSRN\" WHERE \"ItemCode\" = @p0 AND \"SysNumber\" = @p1", itemCode, sysNumber);
                return rs.RecordCount == 0 ? 0 : Convert.ToInt32(rs.Fields.Item("AbsEntry").Value);
            }
        }

        /// <summary>
        /// The batches (their numbers), lots (lot number with its batch number) and serial numbers
        /// (their system numbers) of the tested item that a QC transaction document moved.
        /// </summary>
        public class QcBatchSerialLotData
        {
            public List<string> Batches { get; } = new List<string>();
            public List<Tuple<string, string>> Lots { get; } = new List<Tuple<string, string>>();
            public List<int> SerialsIDs { get; } = new List<int>();
        }

        /// <summary>
        /// The batches and serial numbers of the item that the transaction document (its entry and
        /// the object type of its transaction type) moved, as the inventory transaction log records
        /// them (OITL by document type and entry, ITL1 with OBTN / OSRN), the batches in number order; the batch
        /// number, when given, keeps that batch only. The lots are those batches' lot numbers
        /// (OBTN.LotNumber, when set). A document type that is not a client object type (the
        /// manufacturing order, the pick receipt) is not in that log: no batches or serial numbers.
        /// </summary>
        public static QcBatchSerialLotData GetBatchLotSerialData(string token, string itemCode, int docEntry, string batchNumber, QCTestDocumentsGenerator.DocumentProperties document)
        {
            var data = new QcBatchSerialLotData();
            if (!int.TryParse(document?.DocumentType, out int docType))
                return data;
            const string moved = "FROM \"OITL\" L JOIN \"ITL1\" I ON I.\"LogEntry\" = L.\"LogEntry\" " +
                "WHERE L.\"DocType\" = @docType AND L.\"DocEntry\" = @docEntry AND L.\"ItemCode\" = @itemCode";
            var qm = new QueryManager();
            qm.CommandText = "SELECT DISTINCT B.\"DistNumber\", IFNULL(B.\"LotNumber\", '') " + moved.Replace(" WHERE ",
                " JOIN \"OBTN\" B ON B.\"ItemCode\" = I.\"ItemCode\" AND B.\"SysNumber\" = I.\"SysNumber\" WHERE ") +
                " AND (@batch = '' OR B.\"DistNumber\" = @batch) ORDER BY B.\"DistNumber\"";
            qm.AddParameter("docType", docType);
            qm.AddParameter("docEntry", docEntry);
            qm.AddParameter("itemCode", itemCode);
            qm.AddParameter("batch", batchNumber ?? string.Empty);
            using (var rs = qm.Execute(token))
            {
                while (!rs.EoF)
                {
                    string batch = Convert.ToString(rs.Fields.Item(0).Value);
                    string lot = Convert.ToString(rs.Fields.Item(1).Value);
                    data.Batches.Add(batch);
                    if (lot != string.Empty)
                        data.Lots.Add(Tuple.Create(lot, batch));
                    rs.MoveNext();
                }
            }
            using (var rs = Queries.ItemDetails.ItemDetailsBaseQuerties.GetDocumentNumbers(token, "OSRN", "SysNumber", docType, itemCode, docEntry))
            {
                while (!rs.EoF)
                {
                    data.SerialsIDs.Add(Convert.ToInt32(rs.Fields.Item(0).Value));
                    rs.MoveNext();
                }
            }
            return data;
        }
    }
}
