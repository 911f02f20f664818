using System;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Documents.QualityControl
{
    /// <summary>
    /// What the quality control screens share about moving a tested item's stock: the kind of
    /// document a transfer makes, its direction, whether the whole tested quantity or a part moves,
    /// and how the item's stock is managed (batches, serial numbers or neither).
    /// </summary>
    public static partial class QualityControlTools
    {
        /// <summary>
        /// The code of the additional batch details record of the item's batch (the batch number
        /// as the user sees it); null when the batch has none.
        /// </summary>
        public static string GetAdditionalBatchDetailsCode(string token, string itemCode, string batch)
        {
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT \"Code\" FROM \"@DORBEFEN_OABT\" WHERE \"U_ItemCode\" = @p0 AND \"U_DistNumber\" = @p1", itemCode, batch);
                return rs.RecordCount == 0 ? null : Convert.ToString(rs.Fields.Item("Code").Value);
            }
        }

        /// <summary>The document a transfer of tested stock makes.</summary>
        public enum DocumentType
        {
            /// <summary>An inventory transfer request (production).</summary>
            Production,
            /// <summary>A stock transfer.</summary>
            StockTaking,
            /// <summary>An inventory transfer request.</summary>
            Transfer,
            ST,
            TR,
        }

        /// <summary>Whether the stock goes to the quality control warehouse or comes back from it.</summary>
        public enum TransferDirection
        {
            ToQCWarehouse,
            FromQCWarehouse,
            Sent,
            Received,
            SOURCE,
            DESTINATION,
        }

        /// <summary>Whether the whole tested quantity moves or a single part of it.</summary>
        public enum TransferType
        {
            Full,
            Single,
            Manufacturing,
            SIMPLE,
            MANUFACTURING,
        }

        /// <summary>How the tested item's stock is managed, and what the user chose of it.</summary>
        public enum ManageType
        {
            None,
            Item,
            Batch,
            Serial,
            SerialAndBatch,
            ByBatches,
            BySerialNumbers,
            NoSpecificSelection,
            BatchItemNotSelected,
            SerialItemNotSelected,
            EmptyBatchStockListError,
            EmptySerialStockListError,
        }
    }
}
