/*
 * Handles link-arrow clicks in the batch report grid. For the clicked column, it reads key values
 * from that grid row and opens the matching quality control test, batch details, item details or
 * bill of materials form. The DocNum, BatchCode and RevCode branches always cancel the default
 * link handling. The ItemCode branch cancels it only when it opens a form itself.
 */
using System;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTesPool.BatchReport
{
    [EnableEvent("DORBEFEN_QCTBatchRpt")]
    class BatchReportEventHanlder:CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // The column UID picks the target form. Columns not listed fall to default, where
                // the event is left untouched.
                switch (itemEvent.ColUID)
                {
                    case "DocNum":
                        Grid grd1 = (Grid)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
                        // The event row is a grid row, so it is converted to a data table row
                        // index before any value is read from the table.
                        int rw1 = grd1.GetDataTableRowIndex(itemEvent.Row);
                        int docEntry = grd1.DataTable.GetValue("DocEntry", rw1);
                        // A DocEntry of zero or less opens nothing, but the default link is still
                        // suppressed below.
                        if (docEntry > 0)
                        {
                            FormOpener.OpenDocumentForm("DORBEFEN_OQCT", docEntry.ToString(), ObjectTypes.qccitProcessForceQualityControlTest);
                        }
                        SetBubbleEvent(false);
                        break;
                    case "BatchCode":
                        Grid grd2 = (Grid)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
                        int rw2 = grd2.GetDataTableRowIndex(itemEvent.Row);
                        String itemCode = grd2.DataTable.GetValue("ItemCode", rw2);
                        String batchCode = grd2.DataTable.GetValue("BatchCode", rw2);
                        // An empty batch code skips the lookup. An empty lookup result also opens
                        // nothing. In both cases the default link is still cancelled.
                        if (!string.IsNullOrEmpty(batchCode))
                        {
                            String code = QualityControlTools.GetAdditionalBatchDetailsCode(string.Empty, itemCode, batchCode);
                            if (!string.IsNullOrEmpty(code))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_85", code, ObjectTypes.InventoryGenEntry);
                            }
                        }
                        SetBubbleEvent(false);
                        break;
                    case "RevCode":
                        Grid grd3 = (Grid)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
                        int rw3 = grd3.GetDataTableRowIndex(itemEvent.Row);
                        String itemCode1 = grd3.DataTable.GetValue("ItemCode", rw3);
                        
                        // The item details form is opened from the row's ItemCode value. The
                        // RevCode value is not read in this branch.
                        FormOpener.OpenItemDetails(itemCode1);
                        SetBubbleEvent(false);
                        break;
                    case "ItemCode":
                        Grid grd4 = (Grid)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
                        int rw4 = grd4.GetDataTableRowIndex(itemEvent.Row);
                        String itemCode2 = grd4.DataTable.GetValue("ItemCode", rw4);
                        String revCode = grd4.DataTable.GetValue("RevCode", rw4);

                        // The bill of materials form opens only when the lookup for this item and
                        // revision returns a non-empty code. Otherwise SetBubbleEvent is not
                        // called here, and the event continues to any further link handling.
                        if (!string.IsNullOrEmpty(Technology.GetBomCode("", itemCode2, revCode)))
                        {
                            FormOpener.OpenBillOfMaterials(itemCode2, revCode);
                            SetBubbleEvent(false);
                        }
                        break;



                    default:
                        break;
                };

            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == itemEvent.FormTypeEx;
        }

    }
}
