using System.Collections.Generic;
using CylaLia.Core.UI.Tools.DataSelector;
using GoodsReceiptPoQcData = CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceiptPo.QcData;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    internal partial class QualityControlTestTools
    {
        /// <summary>
        /// The goods receipt PO's test protocol pick (its line's data as its context menu keeps it): a new
        /// QC test of the picked protocol for the receipt (transaction type PG), its partner, batches and
        /// serial numbers, made as for the other transactions. The receipt's protocol list has no pool
        /// column, so no pool is offered.
        /// </summary>
        internal static void CreateQCTestOrPool(DataSelectotEventArgs evargs, string FormUID, Dictionary<string, GoodsReceiptPoQcData> QualityControlData)
        {
            var qcData = new Dictionary<string, QcData>();
            GoodsReceiptPoQcData line;
            if (QualityControlData.TryGetValue(FormUID, out line))
            {
                qcData[FormUID] = new QcData
                {
                    TransactionType = "PG",
                    ItemCode = line.ItemCode,
                    BpCode = line.BpCode,
                    DocEntry = line.DocEntry,
                    Batches = line.Batches,
                    SerialNo = line.SerialNo,
                    DisableQCPool = true
                };
            }
            CreateQCTestOrPool(evargs, FormUID, qcData);
        }
    }
}
