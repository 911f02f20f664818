/*
 * Handles item events for the planning costing operation details form. Link buttons use the
 * manufacturing order from PlanningCostingOperationDetailsForm.GetSourceUdo to open its document,
 * item, routing or bill of materials forms. Grid link columns look up the clicked row's code and
 * open the matching master data form. Folder clicks switch the pane, and the ok button closes the
 * form.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.UI.Forms.Custom.PlanningCostingOperationDetails;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    /// <summary>
    /// Events are enabled for this form type, and HandleEvent checks the same string again for each
    /// event.
    /// </summary>
    [EnableEvent("DORBEFEN_PLCOPERDTLS")]
    public class PlanningCostingOperationDetailsEventHandler : ApplicationItemEvent
    {
        public PlanningCostingOperationDetailsEventHandler()
        {
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        /// <summary>
        /// Every click passes through here; SwitchPanel ignores any item other than the three
        /// folders, so the freeze only wraps a pane change or nothing.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var q = itemEvent.CurrentForm;
            q.Freeze(true);
            SwitchPanel(ref itemEvent);
            q.Freeze(false);
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The source order is fetched on every press, before the item is checked, including
            // presses on items no branch handles.
            IManufacturingOrder manufacturingOrder = PlanningCostingOperationDetailsForm.GetSourceUdo();
            if (itemEvent.ItemUID.Equals("morLnkBtn"))
            {
                FormOpener.OpenDocumentForm("DORBEFEN_6", manufacturingOrder.DocEntry.ToString(), ObjectTypes.ManufacturingOrder);
                // Turning bubbling off after the form opens stops the default handling of the
                // press.
                this.SetBubbleEvent(false);
            }
            else if (itemEvent.ItemUID.Equals("revLnkBtn"))
            {
                // Resolves the code for the item form from the order's U_ItemCode, with an empty
                // string as the first argument.
                var itemCode = ItemDetails.GetItemDetailCode("", manufacturingOrder.U_ItemCode); 
                FormOpener.OpenMasterDataForm("DORBEFEN_1", itemCode, ObjectTypes.Item, false);
                this.SetBubbleEvent(false);
            }
            else if (itemEvent.ItemUID.Equals("rtgLnkBtn"))
            {
                // The routing form opens only when the order has a routing code, but bubbling is
                // turned off either way.
                if (!string.IsNullOrEmpty(manufacturingOrder.U_RtgCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_13", manufacturingOrder.U_RtgCode, ObjectTypes.Routing, false);
                }
                this.SetBubbleEvent(false);
            }
            else if (itemEvent.ItemUID.Equals("itemLnkBtn"))
            {
                FormOpener.OpenBillOfMaterials(manufacturingOrder.U_ItemCode, manufacturingOrder.U_Revision, false);
                this.SetBubbleEvent(false);
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs after default handling, so the press has already been processed when the form
            // closes.
            if (itemEvent.ItemUID.Equals("okBtn"))
            {
                itemEvent.CurrentForm.Close();
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The item is cast to Grid; if it is not a grid, the method returns and the event
            // keeps bubbling.
            var matrix = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as Grid;
            if (matrix == null)
            {
                return;
            }

            var datatable = matrix.DataTable;

            if (itemEvent.ColUID.Equals("operCode"))
            {
                var operCode = datatable.GetValue("operCode", itemEvent.Row);
                // Finds Code in @DORBEFEN_OOPR where U_OprCode equals the row's value, and opens
                // the operation form with that code.
                var udov = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OOPR", "Code", "U_OprCode", operCode);
                FormOpener.OpenMasterDataForm("DORBEFEN_14", udov, ObjectTypes.Operation);
                this.SetBubbleEvent(false);
            }
            else if (itemEvent.ColUID.Equals("rscCode"))
            {
                var rscCode = datatable.GetValue("rscCode", itemEvent.Row);
                // Same lookup as for operations, reading Code by U_RscCode in @DORBEFEN_ORSC.
                var udov = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORSC", "Code", "U_RscCode", rscCode);
                FormOpener.OpenMasterDataForm("DORBEFEN_12", udov, ObjectTypes.Resource);
                this.SetBubbleEvent(false);
            }
            else if (itemEvent.ColUID.Equals("itemCode"))
            {
                var itemCode = datatable.GetValue("itemCode", itemEvent.Row);
                using (CTRecordset queryResults = Technology.GetBillOfMaterialCode("", itemCode))
                {
                    // The bill of materials opens only if the item has one. With no rows, bubbling
                    // stays on and the default link behaviour runs.
                    if (queryResults.RecordCount > 0)
                    {
                        string RevisionCode = ItemDetails.GetDefaultRevision("", itemCode);
                        FormOpener.OpenBillOfMaterials(itemCode, RevisionCode);
                        this.SetBubbleEvent(false);
                    }
                }                                            
            }
        }

        /// <summary>
        /// Returns true only for this form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_PLCOPERDTLS");
        }



        /// <summary>
        /// Maps folder01, folder02 and folder03 to pane levels 1, 2 and 3. It points
        /// Settings.MatrixUID at the grid shown on that pane, so form settings apply to it.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;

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
                // Any error is shown as a long status bar message and not rethrown, so the click
                // event still completes.
                this.application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }
    }
}
