/*
 * Handles link-arrow presses in a grid on the batch report form and sends each one to a related
 * form based on the pressed column. Each case maps the pressed grid row to its data table row,
 * reads the key values from that row and asks FormOpener to open a quality control document,
 * additional batch details, a bill of materials or item details. SetBubbleEvent(false) cancels the
 * form's default link handling, except in the ItemCode case when no bill of materials is found.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTesPool.BatchReport
{
    using CylaLia.ProcessForce.API.Documents.QualityControl;
    using static CylaLia.ProcessForce.API.Tools.ItemUtils;
    using CylaLia.ProcessForce.API.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    [EnableEvent("DORBEFEN_QCTBatchRpt")]
    class BatchReportEventHanlder : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before the default link action, so cancelling the event here replaces that action
        /// with the form opened below.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ColUID)
            {
                case "DocNum":
                    {
                        SAPbouiCOM.Grid grid = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
                        // The pressed grid row may not match the data table row, so values are
                        // read through the converted index.
                        var rowIndex = grid.GetDataTableRowIndex(itemEvent.Row);
                        int newDocEntry = grid.DataTable.GetValue("DocEntry", rowIndex);
                        // A DocEntry of zero or less opens nothing, but the default link action is
                        // still cancelled just after.
                        if (newDocEntry > 0)
                        {
                            FormOpener.OpenDocumentForm("DORBEFEN_OQCT", newDocEntry.ToString(), API.Core.ObjectTypes.QualityControl);
                        }
                        SetBubbleEvent(false);
                        break;
                    }
                case "BatchCode":
                    {
                        SAPbouiCOM.Grid grid = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
                        var rowIndex = grid.GetDataTableRowIndex(itemEvent.Row);
                        string itemCode = grid.DataTable.GetValue("ItemCode", rowIndex);
                        string batchCode = grid.DataTable.GetValue("BatchCode", rowIndex);
                        if (!string.IsNullOrEmpty(batchCode))
                        {
                            // Looks up the batch details for this item and batch pair; if the
                            // result is empty, no form is opened.
                            string batchDetailsCode = QualityControlTools.GetAdditionalBatchDetailsCode("", itemCode, batchCode);
                            if (!string.IsNullOrEmpty(batchDetailsCode))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_85", batchDetailsCode, API.Core.ObjectTypes.AdditionalBatchDetails, false);
                            }
                        }
                        SetBubbleEvent(false);
                        break;
                    }
                case "ItemCode":
                    {
                        SAPbouiCOM.Grid grid = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
                        var rowIndex = grid.GetDataTableRowIndex(itemEvent.Row);
                        string itemCode = grid.DataTable.GetValue("ItemCode", rowIndex);
                        string revCode = grid.DataTable.GetValue("RevCode", rowIndex);
                        // The default link action is cancelled only when a bill of materials code
                        // exists for this item and revision; otherwise the grid handles the link
                        // itself.
                        if (!string.IsNullOrEmpty(Technology.GetBomCode("", itemCode, revCode)))
                        {
                            FormOpener.OpenBillOfMaterials(itemCode, revCode);
                            SetBubbleEvent(false);
                        }
                        break;
                    }
                case "RevCode":
                    {
                        SAPbouiCOM.Grid grid = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
                        var rowIndex = grid.GetDataTableRowIndex(itemEvent.Row);
                        string itemCode = grid.DataTable.GetValue("ItemCode", rowIndex);
                        // Opens item details by item code alone, so the revision read on this row
                        // is not passed on.
                        FormOpener.OpenItemDetails(itemCode);
                        SetBubbleEvent(false);
                        break;
                    }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == itemEvent.FormTypeEx;
    }
}
