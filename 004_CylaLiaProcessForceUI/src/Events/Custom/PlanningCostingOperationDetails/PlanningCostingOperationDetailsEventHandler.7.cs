/*
 * Handles item events for forms of type "DORBEFEN_PLCOPERDTLS". Clicks on folder items switch the
 * visible pane and the grid that form settings target. Link buttons open the related manufacturing
 * order, item detail, routing or bill of material, using fields from the source UDO returned by
 * PlanningCostingOperationDetailsForm. Link arrows in grid columns turn the clicked row's value
 * into a master data code before opening that form. Where a link is handled, SetBubbleEvent(false)
 * is called, so the default link action does not also run.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.PlanningCostingOperationDetails;



namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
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

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is frozen around SwitchPanel so that the pane change and the settings
            // update are redrawn once, not step by step.
            var form = itemEvent.CurrentForm;
            form.Freeze(true);
            SwitchPanel(ref itemEvent);
            form.Freeze(false);
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The UDO is fetched before the ItemUID is checked, so it is read on every item press,
            // including presses on unrelated items.
            var udo = PlanningCostingOperationDetailsForm.GetSourceUdo();
            if (itemEvent.ItemUID.Equals("morLnkBtn"))
            {
                FormOpener.OpenDocumentForm("DORBEFEN_6", udo.DocEntry.ToString(), API.Core.ObjectTypes.ManufacturingOrder);
                SetBubbleEvent(false);
            }
            else if (itemEvent.ItemUID.Equals("revLnkBtn"))
            {
                var itemCode = ItemDetails.GetItemDetailCode("", udo.U_ItemCode);
                FormOpener.OpenMasterDataForm("DORBEFEN_1", itemCode, API.Core.ObjectTypes.ItemDetail, false);
                SetBubbleEvent(false);
            }
            else if (itemEvent.ItemUID.Equals("rtgLnkBtn"))
            {
                // An empty routing code opens nothing, but the bubble flag is still cleared below,
                // so the press does nothing at all.
                if (!string.IsNullOrEmpty(udo.U_RtgCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_13", udo.U_RtgCode, API.Core.ObjectTypes.Technology, false);
                }
                SetBubbleEvent(false);
            }
            else if (itemEvent.ItemUID.Equals("itemLnkBtn"))
            {
                FormOpener.OpenMasterDataForm("DORBEFEN_2", udo.U_BOMCode, API.Core.ObjectTypes.BillOfMaterial, false);
                SetBubbleEvent(false);
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("okBtn"))
            {
                itemEvent.CurrentForm.Close();
            }

        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The cast yields null when the linked item is not a Grid, and the handler then leaves
            // the event untouched.
            var grid = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as Grid);
            if (grid == null) return;
            var dt = grid.DataTable;

            if (itemEvent.ColUID.Equals("operCode"))
            {
                var itemCode = dt.GetValue("operCode", itemEvent.Row);
                // The grid shows the operation code, but the master form is opened by Code. The
                // query is given "Code" as the field to return and matches the grid value against
                // U_OprCode in @DORBEFEN_OOPR.
                var code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OOPR", "Code", "U_OprCode", itemCode);
                FormOpener.OpenMasterDataForm("DORBEFEN_14", code, API.Core.ObjectTypes.Operation);
                SetBubbleEvent(false);
            }
            else if (itemEvent.ColUID.Equals("rscCode"))
            {
                var rscCode = dt.GetValue("rscCode", itemEvent.Row);
                // The resource link uses the same lookup, matching the grid value against
                // U_RscCode in @DORBEFEN_ORSC.
                var code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORSC", "Code", "U_RscCode", rscCode);
                FormOpener.OpenMasterDataForm("DORBEFEN_12", code, API.Core.ObjectTypes.Resource);
                SetBubbleEvent(false);
            }
            else if (itemEvent.ColUID.Equals("itemCode"))
            {
                var itemCode = dt.GetValue("itemCode", itemEvent.Row);
                // The recordset is disposed by the using block. A form opens only when it holds at
                // least one row. Otherwise the bubble flag stays set and default link handling
                // continues.
                using (CTRecordset recordSet = Technology.GetBillOfMaterialCode("", itemCode))
                {
                    if (recordSet.RecordCount > 0)
                    {
                        // The BOM code is looked up from both the item and its default revision,
                        // so the link opens the default revision's bill of material.
                        string defaultRevision = ItemDetails.GetDefaultRevision("", itemCode);
                        var code = Technology.GetBomCode("", itemCode, defaultRevision);

                        FormOpener.OpenMasterDataForm("DORBEFEN_2", code, API.Core.ObjectTypes.BillOfMaterial);
                        SetBubbleEvent(false);
                    }
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returning true only for this form type keeps the overrides above from running on
            // other forms.
            return itemEvent.FormTypeEx.Equals("DORBEFEN_PLCOPERDTLS");
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "folder01")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    // Each folder sets MatrixUID to the grid of its pane, so form settings apply
                    // to the grid that is visible: "paRscTime" on pane 1, "paMatCost" on pane 2,
                    // "paRscCost" on pane 3.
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
                // A failure is shown as a long error message on the status bar and is not rethrown
                // to the caller.
                application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }

       
    }
}
