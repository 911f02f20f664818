using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;

namespace CylaLia.ProcessForce.API.Documents.QualityControl
{
    // Written from its caller: the QC test screen's transfers to and from the QC warehouse
    // (QualityControlTestEventHandler.4.2, CreateTransfer with its "You can also" entry), which open the
    // batch or serial selection when the test names its batches or serial numbers, make the transfer at
    // once for an item managed by neither, and warn when a managed item's test names none.
    public static partial class QualityControlTools
    {
        // A judgement: the handler's other CreateTransfer version reads other answers (Batch, Serial,
        // SerialAndBatch, empty stock lists); this gives the answers of the version with the entry's title.
        public static ManageType GetItemManageType(IQualityControlTest2 qcTest)
        {
            bool batches, serials;
            using (var rs = new CTRecordset(qcTest.Token))
            {
                rs.DoQuery("SELECT \"ManBtchNum\", \"ManSerNum\" FROM \"OITM\" WHERE \"ItemCode\" = @p0", qcTest.U_ItemCode ?? string.Empty);
                batches = rs.RecordCount > 0 && (string)rs.Fields.Item("ManBtchNum").Value == "Y";
                serials = rs.RecordCount > 0 && (string)rs.Fields.Item("ManSerNum").Value == "Y";
            }
            if (batches)
                return qcTest.Batches.Count > 0 ? ManageType.ByBatches : ManageType.BatchItemNotSelected;
            if (serials)
                return qcTest.SerialNumbers.Count > 0 ? ManageType.BySerialNumbers : ManageType.SerialItemNotSelected;
            return ManageType.NoSpecificSelection;
        }
    }
}
