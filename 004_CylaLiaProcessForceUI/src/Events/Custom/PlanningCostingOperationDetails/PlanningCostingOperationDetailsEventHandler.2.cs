/*
 * Handles item events for the form whose type is "DORBEFEN_PLCOPERDTLS". Clicking a folder
 * switches the visible pane. Link buttons and grid link columns open the related production order,
 * item revision, routing, bill of materials, operation or resource. The OK button closes the form.
 * Link handlers read the form's source record and call SetBubbleEvent(false) so the default link
 * action is skipped, and HandleEvent limits all of this to that form type.
 */
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.DataContracts;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.PlanningCostingOperationDetails;
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.R1;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    /// <summary>
    /// This form type string matches the one compared in HandleEvent, so the two must change
    /// together.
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

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // SwitchPanel catches its own exceptions, so the Freeze(false) below is still reached
            // and the form is not left frozen.
            Form oForm = itemEvent.CurrentForm;
            oForm.Freeze(true);
            SwitchPanel(ref itemEvent);
            oForm.Freeze(false);
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The source record is fetched on every item press, before the pressed item is
            // checked, including presses on items handled by none of the branches below.
            var source = PlanningCostingOperationDetailsForm.GetSourceUdo();
            if (itemEvent.ItemUID.Equals("morLnkBtn"))
            {
                // Opens the production order by the source record's DocEntry, and cancels bubbling
                // so only this form opens.
                FormOpener.OpenDocumentForm("DORBEFEN_6", source.DocEntry.ToString(),  ObjectTypes.otProductionOrder);
                this.SetBubbleEvent(false);
            }
            else if (itemEvent.ItemUID.Equals("revLnkBtn"))
            {
                // Resolves the revision record for the source item, which is then opened as item
                // revision master data.
                var itemDetail = API.Tools.ItemUtils.ItemDetails.GetItemDetailCode("", source.U_ItemCode);
                FormOpener.OpenMasterDataForm("DORBEFEN_1", itemDetail, ObjectTypes.otItemRevision, false);
                this.SetBubbleEvent(false);
            }
            else if (itemEvent.ItemUID.Equals("rtgLnkBtn"))
            {
                // With no routing code nothing opens, but bubbling is still cancelled below, so
                // the press has no effect at all.
                if (!string.IsNullOrEmpty(source.U_RtgCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_13", source.U_RtgCode, ObjectTypes.otRouting, false);
                }
                this.SetBubbleEvent(false);
            }
            else if (itemEvent.ItemUID.Equals("itemLnkBtn"))
            {
                // Opens the bill of materials for the source item at the source record's revision.
                FormOpener.OpenBillOfMaterials(source.U_ItemCode, source.U_Revision, false);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Closing happens in the After handler, once the press has finished processing.
            if (itemEvent.ItemUID.Equals("okBtn"))
            {
                itemEvent.CurrentForm.Close();
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The "as" cast yields null when the linked item is not a grid, and then nothing is
            // handled and the event bubbles on.
            Grid grid = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as Grid;
            if (grid != null)
            {
                DataTable dataTable = grid.DataTable;
                if (itemEvent.ColUID.Equals("operCode"))
                {
                    var operCode = dataTable.GetValue("operCode", itemEvent.Row);
                    // Looks up the Code of the @DORBEFEN_OOPR row whose U_OprCode equals the row's
                    // operation code, and uses that Code as the key of the form to open.
                    var operCodeDocEntry = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OOPR", "Code", "U_OprCode", operCode);
                    FormOpener.OpenMasterDataForm("DORBEFEN_14", operCodeDocEntry, ObjectTypes.otOperation);
                    this.SetBubbleEvent(false);
                }
                else if (itemEvent.ColUID.Equals("rscCode"))
                {
                    var rscCode = dataTable.GetValue("rscCode", itemEvent.Row);
                    // Same lookup pattern as the operation column, against @DORBEFEN_ORSC keyed by
                    // U_RscCode.
                    var rscDocEntry = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORSC", "Code", "U_RscCode", rscCode);
                    FormOpener.OpenMasterDataForm("DORBEFEN_12", rscDocEntry, ObjectTypes.otResource);
                    this.SetBubbleEvent(false);
                }
                else if (itemEvent.ColUID.Equals("itemCode"))
                {
                    var itemCode = dataTable.GetValue("itemCode", itemEvent.Row);
                    // The recordset is disposed by the using block. If the item has no bill of
                    // materials, bubbling is left on and the default link action runs.
                    using (CTRecordset queryResult = Technology.GetBillOfMaterialCode("", itemCode))
                    {
                        if (queryResult.RecordCount > 0)
                        {
                            string itemDetails = API.Tools.ItemUtils.ItemDetails.GetDefaultRevision("", itemCode).Code;
                            FormOpener.OpenBillOfMaterials(itemCode, itemDetails);
                            this.SetBubbleEvent(false);
                        }
                    }

                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_PLCOPERDTLS");
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {

                Form oForm = itemEvent.CurrentForm;
                // Each folder sets its own pane level and the matrix that form settings apply to:
                // folder01 gives pane 1 with paRscTime, folder02 gives 2 with paMatCost, folder03
                // gives 3 with paRscCost. Clicks on any other item change nothing.
                if (itemEvent.ItemUID == "folder01")
                {
                    oForm.Freeze(true);

                    oForm.Settings.Enabled = true;
                    oForm.Settings.MatrixUID = "paRscTime";
                    oForm.PaneLevel = 1;
                    oForm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "folder02")
                {
                    oForm.Freeze(true);

                    oForm.Settings.MatrixUID = "paMatCost";
                    oForm.Settings.Enabled = true;
                    oForm.PaneLevel = 2;
                    oForm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "folder03")
                {
                    oForm.Freeze(true);
                    oForm.Settings.MatrixUID = "paRscCost";
                    oForm.Settings.Enabled = true;
                    oForm.PaneLevel = 3;
                    oForm.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                // Failures are reported on the status bar for a long duration rather than thrown
                // to the caller.
                application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }


    }

}
