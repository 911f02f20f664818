/*
 * Handles SAP Business One UI item events for forms of type "DORBEFEN_PLCOPERDTLS", which
 * HandleEvent uses as its filter. Clicking a folder tab switches the visible pane and points the
 * form settings at that pane's grid. Header link buttons read their keys from the source UDO and
 * open the related manufacturing order, item, routing or bill of materials. Link arrows in grid
 * columns either look up the master data code in a user table or first check that a bill of
 * materials exists, and then open the linked form. Once a target form is opened, the default link
 * handling is cancelled with SetBubbleEvent(false).
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.PlanningCostingOperationDetails;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    [EnableEvent("DORBEFEN_PLCOPERDTLS")]
    public class PlanningCostingOperationDetailsEventHandler : ApplicationItemEvent
    {
        public PlanningCostingOperationDetailsEventHandler() { }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            #region ProcessEvent
            var form = itemEvent.CurrentForm;
            // Freezing the form suppresses redraws while SwitchPanel changes the pane. SwitchPanel
            // catches its own exceptions, so Freeze(false) here still runs if the switch fails.
            form.Freeze(true);
            SwitchPanel(ref itemEvent);
            form.Freeze(false);
            #endregion

        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            #region ProcessEvent
            // Header values come from the source UDO, not from form items. The UDO is fetched
            // before the ItemUID checks, so this runs for every pressed item.
            var form = PlanningCostingOperationDetailsForm.GetSourceUdo();
            if (itemEvent.ItemUID.Equals("morLnkBtn"))
            {
                FormOpener.OpenDocumentForm("DORBEFEN_6", form.DocEntry.ToString(), ObjectTypes.ManufacturingOrder);
                SetBubbleEvent(false);
            }
            else if (itemEvent.ItemUID.Equals("revLnkBtn"))
            {
                // The item code is converted through GetItemDetailCode before the item master data
                // form is opened.
                var itemcode = ItemUtils.ItemDetails.GetItemDetailCode("", form.U_ItemCode);
                FormOpener.OpenMasterDataForm("DORBEFEN_1", itemcode, ObjectTypes.Item);
                SetBubbleEvent(false);
            }
            else if (itemEvent.ItemUID.Equals("rtgLnkBtn"))
            {
                // Routing opens only when U_RtgCode is non-empty, but the event is cancelled in
                // either case.
                if (!String.IsNullOrEmpty(form.U_RtgCode))
                    FormOpener.OpenMasterDataForm("DORBEFEN_13", form.U_RtgCode, ObjectTypes.Routing);
                SetBubbleEvent(false);
            }
            else if (itemEvent.ItemUID.Equals("itemLnkBtn"))
            {
                // The bill of materials is identified by both the item code and the revision
                // stored on the UDO.
                FormOpener.OpenBillOfMaterials(form.U_ItemCode, form.U_Revision);
                SetBubbleEvent(false);
            }
            #endregion
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            #region ProcessEvent
            // Closing in the After handler lets the button's own press processing finish first.
            if (itemEvent.ItemUID.Equals("okBtn"))
                itemEvent.CurrentForm.Close();
            #endregion

        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            #region ProcessEvent
            // Only Grid items are handled. For any other item type the method returns without
            // cancelling, so the default link behaviour proceeds.
            Grid mat = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as Grid;
            if (mat == null)
                return;
            var datatable = mat.DataTable;
            if (itemEvent.ColUID.Equals("operCode"))
            {
                dynamic operCode = datatable.GetValue("operCode", itemEvent.Row);
                // The grid holds the operation code, but the master data form is keyed by the
                // table's Code. This query maps the value to the Code whose U_OprCode matches it.
                var code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OOPR", "Code", "U_OprCode", operCode);
                FormOpener.OpenMasterDataForm("DORBEFEN_14", code, ObjectTypes.OPERATIONTYPE);
                SetBubbleEvent(false);
            }
            else if (itemEvent.ColUID.Equals("rscCode"))
            {
                dynamic rscCode = datatable.GetValue("rscCode", itemEvent.Row);
                var code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORSC", "Code", "U_RscCode", rscCode);
                FormOpener.OpenMasterDataForm("DORBEFEN_12", code, ObjectTypes.Resource);
                SetBubbleEvent(false);
            }
            else if (itemEvent.ColUID.Equals("itemCode"))
            {
                dynamic itemcode = datatable.GetValue("itemCode", itemEvent.Row);
                // The bill of materials form opens only when the lookup returns rows. Otherwise
                // the event still bubbles. The using block disposes the recordset either way.
                using (CTRecordset recordSet = ItemUtils.Technology.GetBillOfMaterialCode("", itemcode))
                {
                    if (recordSet.RecordCount > 0)
                    {
                        // Despite its name, itemCode holds the item's default revision.
                        var itemCode = (string)ItemUtils.ItemDetails.GetDefaultRevision("", itemcode);
                        FormOpener.OpenBillOfMaterials(itemcode, itemCode);
                        SetBubbleEvent(false);
                    }
                }
            }
            #endregion

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            #region ProcessEvent
            bool result = itemEvent.FormTypeEx.Equals("DORBEFEN_PLCOPERDTLS");
            #endregion

            return result;
        }




        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // folder01, folder02 and folder03 map to pane levels 1, 2 and 3. Each also sets
                // MatrixUID to the grid on that pane. Any other clicked item changes nothing.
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
                // Failures are shown as a long-lived error on the status bar instead of
                // propagating.
                application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }

    }
}
