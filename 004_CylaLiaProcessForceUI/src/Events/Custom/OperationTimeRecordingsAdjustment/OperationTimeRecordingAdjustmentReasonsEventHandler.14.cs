/*
 * Drives a form of type "DORBEFEN_ReasTimeRecAdj" whose "EmplTmeRec" grid is bound to the
 * "Reasons" data table, and whose model is kept in FormDataHolder under the key "Model". Each grid
 * row's reason type steers the row's reason code: "SC" uses the stoppage list and form, and any
 * other type uses the downtime ones. Changing the type clears the code and name, and picking from
 * the list fills them. A changed grid reloads the model, "btnSave" saves it, and form resizes
 * follow a layout file.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    class OperationTimeRecordingAdjustmentReasonsEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingAdjustmentReasonsEventHandler()
        {
            // The resize info is built here so that formresizer is set before OnFormResizeAfter
            // uses it.
            InitializeFormResizeInfo();
        }

        [Log]
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path names the form's XML layout, which FormResizeInfo reads to place items
                // on resize.
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo("UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var currentForm = itemEvent.CurrentForm;

                // A hidden form is not resized.
                if (currentForm.Visible)
                    formresizer.Resize(ref currentForm);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only a real change in the grid triggers the reload, so a validate that changed
                // nothing does not rebuild the grid.
                if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
                {
                    ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
                {

                    var frm = itemEvent.CurrentForm;
                    // The grid row is turned into its data table row so that the write lands on
                    // the data behind the row the user sees.
                    var row = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                    var dt = frm.DataSources.DataTables.Item("Reasons");
                    // The old code and name belong to the previous type's list, so they are
                    // blanked when the type changes.
                    dt.SetValue("U_ReasonCode", row, "");
                    dt.SetValue("ReasonName", row, "");
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
                {
                    // SelectedObjects is null when the user closes the list without choosing, and
                    // then the row is left unchanged.
                    if (itemEvent.CFL_Event.SelectedObjects != null)
                    {

                        var frm = itemEvent.CurrentForm;
                        var row = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                        var dt = frm.DataSources.DataTables.Item("Reasons");
                        // Only the first selected record (index 0) is used, even if several were
                        // chosen.
                        dt.SetValue("U_ReasonCode", row, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                        dt.SetValue("ReasonName", row, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "lnkResCode")
                {
                    // The resource code typed in the "ResCode" user data source is trimmed and
                    // resolved before the resource master form opens.
                    var resourceCode = ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim());
                    FormOpener.OpenMasterDataForm("DORBEFEN_12", resourceCode, CylaLia.ProcessForce.API.Core.ObjectTypes.Resource);

                    // Stopping the bubble keeps the default link handling from running after this
                    // form was opened.
                    SetBubbleEvent(false);
                }


            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
                {
                    var frm = itemEvent.CurrentForm;
                    var grid = frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;
                    var col = grid.Columns.Item("U_ReasonCode");
                    var row = grid.GetDataTableRowIndex(itemEvent.Row);
                    var dt = frm.DataSources.DataTables.Item("Reasons");

                    string reasonType = dt.GetValue("U_ReasonType", row).Trim();
                    string reasonCode = dt.GetValue("U_ReasonCode", row).Trim();

                    // A type of "SC" opens the stoppage code form, and any other value, empty
                    // included, opens the downtime code form.
                    FormOpener.OpenMasterDataForm(reasonType == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", reasonCode, reasonType == "SC" ? ObjectTypes.StoppageCodes : ObjectTypes.DowntimeCodes);

                    SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // This runs before the list opens, so the column is pointed at the right list for
                // this row's type first.
                if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
                {

                    var frm = itemEvent.CurrentForm;
                    var grid = frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;
                    var col = grid.Columns.Item("U_ReasonCode");
                    var row = grid.GetDataTableRowIndex(itemEvent.Row);
                    var dt = frm.DataSources.DataTables.Item("Reasons");

                    string reasonType = dt.GetValue("U_ReasonType", row).Trim();
                    if (string.IsNullOrEmpty(reasonType))
                    {
                        // An empty type is written back as "SC", so the grid shows the type whose
                        // list is about to open.
                        dt.SetValue("U_ReasonType", row, "SC");
                        reasonType = "SC";
                    }

                    if (reasonType == "SC")
                        (col as SAPbouiCOM.EditTextColumn).ChooseFromListUID = "SCReasonCode";
                    else (col as SAPbouiCOM.EditTextColumn).ChooseFromListUID = "DTReasonCode";

                    (col as SAPbouiCOM.EditTextColumn).ChooseFromListAlias = "Code";



                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {


                // Saving goes through the model held for this form in FormDataHolder.
                if (itemEvent.ItemUID == "btnSave")
                {
                    ((OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save(); ;

                }

                // Item "2" closes the form without saving.
                if (itemEvent.ItemUID == "2")
                {
                    itemEvent.CurrentForm.Close();


                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// The model is read from the form and then written back, so the grid is rebuilt from the
        /// model's current state after an edit.
        /// </summary>
        private void ChechIfWeMustNewRowInGrid(SAPbouiCOM.Form frm, int ROW)
        {
            OperationTimeRecAdjustmentReasonModel model = FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {

                // Freezing hides the redraws while the grid is rebuilt, and the finally block
                // unfreezes the form even if loading throws.
                frm.Freeze(true);
                model.LoadFromForm();
                model.LoadToForm();

            }
            finally
            {
                frm.Freeze(false);
            }
        }
               [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            

            // The handler reports a match only for forms of its own type.
            return  itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRecAdj";
        }
    }
}
