/*
 * Reacts to item events on the planning and costing operation details form. Link buttons read the
 * source UDO and open the related manufacturing order, item, routing or bill of materials. Grid
 * link columns turn the code shown in a row into the key the master-data form needs before opening
 * it. Folder clicks pick which grid the form settings apply to and which pane is shown, and the OK
 * button closes the form. After opening a target form, the before-events call
 * SetBubbleEvent(false) so the default link handling does not also run.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.PlanningCostingOperationDetails;
using SAPbouiCOM;
using System;
using Grid = SAPbouiCOM.Grid;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    /// <summary>
    /// Handles item events only for forms of type DORBEFEN_PLCOPERDTLS; HandleEvent repeats the same
    /// filter on FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_PLCOPERDTLS")]
    public class PlanningCostingOperationDetailsEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Takes no action after load or resize; each catch only rethrows, so the event pipeline
        /// sees any exception unchanged.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {


            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnClickAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // The outer freeze wraps SwitchPanel, which freezes and unfreezes again inside;
                // SwitchPanel catches its own exceptions, so this unfreeze still runs when a pane
                // switch fails.
                var form = itemEvent.CurrentForm;
                form.Freeze(true);

                SwitchPanel(ref itemEvent);

                form.Freeze(false);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnItemPressedBefore(String FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // The source UDO is fetched before ItemUID is checked, so it is read on every item
                // press, including items no branch handles.
                var operUDO = PlanningCostingOperationDetailsForm.GetSourceUdo();
                if (itemEvent.ItemUID.Equals("morLnkBtn"))
                {
                    API.UI.FormOpener.OpenDocumentForm("DORBEFEN_6", operUDO.DocEntry.ToString(), API.Core.ObjectTypes.ManufacturingOrder);
                    // Cancelling the event after the form opens keeps the default button
                    // processing from running as well.
                    SetBubbleEvent(false);
                }
                else if (itemEvent.ItemUID.Equals("revLnkBtn")) // Product Link button
                {
                    // U_ItemCode is passed through GetItemDetailCode before the item master-data
                    // form is opened with the result.
                    var itemCode = API.Tools.ItemUtils.ItemDetails.GetItemDetailCode("", operUDO.U_ItemCode);
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_1", itemCode, API.Core.ObjectTypes.ItemMasterData);
                    SetBubbleEvent(false);
                }
                else if (itemEvent.ItemUID.Equals("rtgLnkBtn")) // Routing Link button
                {
                    // With no routing code set, no form opens, yet the event is still cancelled
                    // below.
                    if (!string.IsNullOrEmpty(operUDO.U_RtgCode))
                    {
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_13", operUDO.U_RtgCode, API.Core.ObjectTypes.Routing);
                    }
                    SetBubbleEvent(false);
                }
                else if (itemEvent.ItemUID.Equals("itemLnkBtn")) // BillOfMaterial Link button
                {
                    // The bill of materials opens for the item and revision stored on the UDO, not
                    // for values read from the form.
                    API.UI.FormOpener.OpenBillOfMaterials(itemCode: operUDO.U_ItemCode, BOMrevision: operUDO.U_Revision);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {


            try
            {
                // Closing in the after-event lets the default handling of the OK press finish
                // before the form goes away.
                if (itemEvent.ItemUID.Equals("okBtn"))
                    itemEvent.CurrentForm.Close();
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // The `as` cast gives null when the pressed item is not a Grid; the method then
                // returns without cancelling, so the default link behaviour continues.
                var matrix = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as Grid;

                if (matrix == null)
                    return;

                var dt = matrix.DataTable;
                if (itemEvent.ColUID.Equals("operCode"))
                {
                    // The value is read from the clicked row of the grid's DataTable and is held
                    // as dynamic, so its runtime type decides how it is passed on.
                    dynamic operationCode = dt.GetValue("operCode", itemEvent.Row);
                    // The grid holds the operation code, while the master-data form is opened by
                    // the row's Code, so the code is translated through @DORBEFEN_OOPR first.
                    dynamic operationID = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty,
                            "@DORBEFEN_OOPR", "Code", "U_OprCode", operationCode);
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_14", operationID, API.Core.ObjectTypes.Operation);
                    SetBubbleEvent(false);
                }
                else if (itemEvent.ColUID.Equals("rscCode"))
                {
                    dynamic resourceCode = dt.GetValue("rscCode", itemEvent.Row);
                    // Same translation for resources: the U_RscCode shown in the grid is mapped to
                    // the Code of @DORBEFEN_ORSC before opening the form.
                    dynamic metricResourceID = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty,
                            "@DORBEFEN_ORSC", "Code", "U_RscCode", resourceCode);
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12", metricResourceID, API.Core.ObjectTypes.MetricResource);
                    SetBubbleEvent(false);
                }
                else if (itemEvent.ColUID.Equals("itemCode"))
                {
                    dynamic itemCode = dt.GetValue("itemCode", itemEvent.Row);
                    // The using block disposes the recordset once the check is done; when it has
                    // no rows nothing opens and the event is left to bubble.
                    using (Core.DI.Database.CTRecordset technology = API.Tools.ItemUtils.Technology.GetBillOfMaterialCode(string.Empty,itemCode))
                    {
                        if (technology.RecordCount > 0)
                        {
                            // The form opens at the item's default revision, since the grid row
                            // gives only the item code.
                            string revision = API.Tools.ItemUtils.ItemDetails.GetDefaultRevision(string.Empty,itemCode);
                            API.UI.FormOpener.OpenBillOfMaterials(itemCode, revision);
                            SetBubbleEvent(false);
                        }                    
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns true only when the event's form type is exactly DORBEFEN_PLCOPERDTLS, so events
        /// from any other form are left to other handlers.
        /// </summary>
        public override bool HandleEvent(ref Core.UI.Events.PItemEvent itemEvent)
        {
            // string.Equals here is ordinal and case-sensitive, so a form type differing only in
            // letter case is not handled.
            if (!itemEvent.FormTypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
                return false;

            return true;
        }

        private void SwitchPanel(ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;

                // Each folder sets the grid the form settings act on and the pane to show:
                // folder01 gives pane 1 with paRscTime, folder02 pane 2 with paMatCost, folder03
                // pane 3 with paRscCost; any other item leaves the form unchanged.
                if (itemEvent.ItemUID =="folder01")//RESource
	            {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "paRscTime";
                    form.PaneLevel = 1;
                    form.Freeze(false);
	            }
                else if (itemEvent.ItemUID == "folder02")//Material Cost
	            {
                    form.Freeze(true);
                    form.Settings.MatrixUID = "paMatCost";
                    form.Settings.Enabled = true;
                    form.PaneLevel = 2;
                    form.Freeze(false);
	            }
                else if (itemEvent.ItemUID == "folder03")//Resource Cost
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
                // Errors go to the status bar as a long error message instead of being thrown, so
                // the caller's click handling goes on.
                application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }
    }
}
