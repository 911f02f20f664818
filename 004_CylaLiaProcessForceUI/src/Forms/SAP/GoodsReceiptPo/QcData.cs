/*
 * Groups an item code, BP code and document entry with batch strings and integer serial numbers;
 * the constructor makes both lists non-null and empty.
 */
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceiptPo
{
    class QcData
    {
        public string ItemCode { get; set; }
        public string BpCode { get; set; }
        public int DocEntry { get; set; }
        public List<string> Batches { get; set; }
        public List<int> SerialNo { get; set; }

        public QcData()
        {
                Batches = new List<string>();
                SerialNo = new List<int>();
        }
    }
}
