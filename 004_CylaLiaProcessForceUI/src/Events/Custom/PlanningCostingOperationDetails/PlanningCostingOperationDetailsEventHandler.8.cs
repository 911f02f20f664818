/*
 * Handles item events of the operation-details form for planning and costing. Link buttons and
 * grid link columns open the related manufacturing order, item detail, routing, bill of materials,
 * operation or resource forms. Folder tabs switch the visible pane and the grid that form settings
 * apply to, and the OK button closes the form. Link handling runs in the before-phase and sets the
 * bubble flag to false when it opens a form, so the default link action does not also run.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.PlanningCostingOperationDetails;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    using CylaLia.Core.UI.Attributes;

    /// <summary>
    /// This attribute and HandleEvent both name the same form type string, so changing one without
    /// the other would route events inconsistently.
    /// </summary>
    [EnableEvent("DORBEFEN_PLCOPERDTLS")]
    public class PlanningCostingOperationDetailsEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Every click on the form reaches here. SwitchPanel reacts only to the three folder items,
        /// so other clicks just freeze and unfreeze the form.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            form.Freeze(true);
            SwitchPanel(ref itemEvent);
            form.Freeze(false);
        }

        public override void OnItemPressedBefore(String FormUID, ref PItemEvent itemEvent)
        {
            // The source manufacturing order is fetched before the item UID is checked, so this
            // call runs on every item press, including presses on items that are not link buttons.
            IManufacturingOrder mo = PlanningCostingOperationDetailsForm.GetSourceUdo();
            if (itemEvent.ItemUID.Equals("morLnkBtn"))
            {
                FormOpener.OpenDocumentForm("DORBEFEN_6", mo.DocEntry.ToString(), API.Core.ObjectTypes.OT_MANUFACTURING_ORDER);
                SetBubbleEvent(false);
            }
            else if (itemEvent.ItemUID.Equals("revLnkBtn"))
            {
                // The item detail form is keyed by an item detail code, so the order's item code
                // is first resolved to that code.
                String itemDetailCode = ItemDetails.GetItemDetailCode("", mo.U_ItemCode);
                FormOpener.OpenMasterDataForm("DORBEFEN_1", itemDetailCode, API.Core.ObjectTypes.OT_ITEM_DETAIL, false);
                SetBubbleEvent(false);
            }
            else if (itemEvent.ItemUID.Equals("rtgLnkBtn"))
            {
                // When the order has no routing code, no form opens. The bubble flag is still set
                // to false, so the default action is suppressed either way.
                if (!String.IsNullOrEmpty(mo.U_RtgCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_13", mo.U_RtgCode, API.Core.ObjectTypes.OT_TECHNOLOGY, false);
                }
                SetBubbleEvent(false);
            }
            else if (itemEvent.ItemUID.Equals("itemLnkBtn"))
            {
                FormOpener.OpenMasterDataForm("DORBEFEN_2", mo.U_BOMCode, API.Core.ObjectTypes.OT_BILL_OF_MATERIAL, false);
                SetBubbleEvent(false);
            }
        }

        public override void OnItemPressedAfter(String FormUID, ref PItemEvent itemEvent)
        {
            // This runs in the after-phase, so the default press handling for the OK button has
            // completed before the form is closed.
            if (itemEvent.ItemUID.Equals("okBtn"))
            {
                itemEvent.CurrentForm.Close();
            }
        }

        public override void OnMatrixLinkPressedBefore(String FormUID, ref PItemEvent itemEvent)
        {
            // If the pressed item is not a Grid, the cast yields null and the event is left to
            // default handling.
            Grid grid = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as Grid;
            if (grid == null) return;
            DataTable dataTable = grid.DataTable;
            if (itemEvent.ColUID.Equals("operCode"))
            {
                dynamic operCode = dataTable.GetValue("operCode", itemEvent.Row);
                // Turns the operation code shown in the grid into the Code key of @DORBEFEN_OOPR by
                // matching U_OprCode, because the operation form is opened by that key.
                dynamic operCodeVal = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OOPR", "Code", "U_OprCode", operCode);
                FormOpener.OpenMasterDataForm("DORBEFEN_14", operCodeVal, API.Core.ObjectTypes.OT_OPERATION);
                SetBubbleEvent(false);
                return;
            } else if (itemEvent.ColUID.Equals("rscCode"))
            {
                dynamic rscCode = dataTable.GetValue("rscCode", itemEvent.Row);
                // Same lookup for resources: the grid shows U_RscCode, and the resource form is
                // opened by the matching Code in @DORBEFEN_ORSC.
                dynamic rscCodeVal = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORSC", "Code", "U_RscCode", rscCode);
                FormOpener.OpenMasterDataForm("DORBEFEN_12", rscCodeVal, API.Core.ObjectTypes.OT_RESOURCE);
                SetBubbleEvent(false);
                return;

            } else if(itemEvent.ColUID.Equals("itemCode"))
            {
                dynamic itemCode = dataTable.GetValue("itemCode", itemEvent.Row);
                // A bill of materials form is opened only if the item has a bill of materials
                // record. Otherwise the bubble flag stays true and the default link behaviour
                // proceeds. The recordset is disposed when the using block ends.
                using (CTRecordset recordset = Technology.GetBillOfMaterialCode("", itemCode))
                {
                    if (recordset.RecordCount > 0)
                    {
                        // The item's default revision is used to pick which bill of materials code
                        // to open for this item.
                        string bomCode = ItemDetails.GetDefaultRevision("", itemCode);
                        dynamic itemDetailCode = Technology.GetBomCode("", itemCode, bomCode);
                        FormOpener.OpenMasterDataForm("DORBEFEN_2", itemDetailCode, API.Core.ObjectTypes.OT_BILL_OF_MATERIAL);
                        SetBubbleEvent(false);
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Restricts this handler to events raised by the operation-details form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx.Equals("DORBEFEN_PLCOPERDTLS");

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                // Each folder maps to one pane level and one settings grid: folder01 maps to pane
                // 1 with paRscTime, folder02 to pane 2 with paMatCost, and folder03 to pane 3 with
                // paRscCost.
                if (itemEvent.ItemUID == "folder01")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "paRscTime";
                    form.PaneLevel = 1;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "folder02")
                {
                    form.Freeze(true);
                    form.Settings.MatrixUID = "paMatCost";
                    form.Settings.Enabled = true;
                    form.PaneLevel = 2;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "folder03")
                {
                    form.Freeze(true);
                    form.Settings.MatrixUID = "paRscCost";
                    form.Settings.Enabled = true;
                    form.PaneLevel = 3;
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Any exception while switching panes is shown on the status bar instead of being
                // rethrown, so the caller's final Freeze(false) still runs.
                application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }
    }
}
