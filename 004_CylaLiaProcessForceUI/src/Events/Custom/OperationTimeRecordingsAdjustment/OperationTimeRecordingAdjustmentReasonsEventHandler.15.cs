/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_ReasTimeRecAdj", whose grid
 * "EmplTmeRec" shows rows of the "Reasons" data table. HandleEvent admits only that form type, and
 * the overrides react to resizing, grid validation, combo and choose-from-list selections, link
 * presses and button presses. Reason type and reason code are kept in step: changing the type
 * clears the code and name, the reason-code column is pointed at the list for the row's type
 * before the list opens, and the chosen code and name are written back after it closes. A per-form
 * model stored under "Model" in FormDataHolder is reloaded after grid edits and saved by the save
 * button.
 */
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    class OperationTimeRecordingAdjustmentReasonsEventHandler : ApplicationItemEvent
    {
    
        public OperationTimeRecordingAdjustmentReasonsEventHandler()
        {
            this.InitializeFormResizeInfo();
        }
      
        public void InitializeFormResizeInfo()
        {
            // The layout comes from the form's XML definition and is reused by OnFormResizeAfter
            // on each resize.
            formresizer = new FormResizeInfo("UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml");
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form frm = itemEvent.CurrentForm;
            // A hidden form is not resized.
            if (frm.Visible)
                formresizer.Resize(ref frm);
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only a grid validation that actually changed a value triggers the model reload.
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
            {
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
            }
        }
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged)
            {
                if (itemEvent.ColUID == "U_ReasonType")
                {
                    Form _form = itemEvent.CurrentForm;
                    // The grid row number is mapped to its data table row before writing, so the
                    // values land on the row the user changed.
                    var row = ((Grid)_form.Items.Item("EmplTmeRec").Specific).GetDataTableRowIndex(itemEvent.Row);
                    var dt = _form.DataSources.DataTables.Item("Reasons");
                    // The code and name are cleared because a code picked under the previous type
                    // would no longer match the list used for the new type.
                    dt.SetValue("U_ReasonCode", row, "");
                    dt.SetValue("ReasonName", row, "");

              
                }
                    
            }

        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {


            // This suffix matches both "SCReasonCode" and "DTReasonCode", the two lists that
            // OnChooseFromListBefore can assign.
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                if (itemEvent.CFL_Event.SelectedObjects != null)
                {
                    Form _form = itemEvent.CurrentForm;
                    var row = ((Grid)_form.Items.Item("EmplTmeRec").Specific).GetDataTableRowIndex(itemEvent.Row);
                    var dt = _form.DataSources.DataTables.Item("Reasons");


                    // Only the first selected object (index 0) is copied into the row.
                    dt.SetValue("U_ReasonCode", row, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                    dt.SetValue("ReasonName", row, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));

                }
            }
        }
    
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                // The resource code is read from the "ResCode" user data source and trimmed before
                // it is looked up.
                var shortCode = ProcessForce.API.Tools.ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim());
                CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12", shortCode, CylaLia.ProcessForce.API.Core.ObjectTypes.Resource);
                // Stops the default link action after the resource form is opened.
                this.SetBubbleEvent(false);

            }
            
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {

                Form _form = itemEvent.CurrentForm;

                var grid = _form.Items.Item("EmplTmeRec").Specific as Grid;
            
                var col = grid.Columns.Item("U_ReasonCode");
                var row = grid.GetDataTableRowIndex(itemEvent.Row);
                DataTable dt = _form.DataSources.DataTables.Item("Reasons");
                // GetValue returns an object, so dynamic is used here to call Trim on the stored
                // string.
                string reasonType = (((dynamic)dt.GetValue("U_ReasonType", row)).Trim());
                string reasonCode = (((dynamic)dt.GetValue("U_ReasonCode", row)).Trim());


                // Type "SC" opens the SC reason form; any other value, including an empty one,
                // opens the RW reason form.
                CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm(reasonType == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason"
                    , reasonCode, reasonType == "SC" ? CylaLia.ProcessForce.API.Core.ObjectTypes.SCReason : CylaLia.ProcessForce.API.Core.ObjectTypes.RWReason);
                this.SetBubbleEvent(false);
            }

        }
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                Form _form = itemEvent.CurrentForm;

                var grid = _form.Items.Item("EmplTmeRec").Specific as Grid;

                var col = grid.Columns.Item("U_ReasonCode");
                var row = grid.GetDataTableRowIndex(itemEvent.Row);
                DataTable dt = _form.DataSources.DataTables.Item("Reasons");
                string reasonType = (((dynamic)dt.GetValue("U_ReasonType", row)).Trim());
                // An empty type defaults to "SC" and is written back to the row, so the chosen
                // list and any later link press agree with the stored type.
                if (string.IsNullOrEmpty(reasonType))
                {
                    
                    dt.SetValue("U_ReasonType", row, "SC");
                    reasonType = "SC";

                }

                // Any type other than "SC" uses the "DTReasonCode" list.
                if (reasonType == "SC")
                {
                    ((SAPbouiCOM.EditTextColumn)col).ChooseFromListUID = "SCReasonCode";

                }
                else
                {
                    ((SAPbouiCOM.EditTextColumn)col).ChooseFromListUID = "DTReasonCode";
                }
                ((SAPbouiCOM.EditTextColumn)col).ChooseFromListAlias = "Code";


            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Saving goes through the form's model rather than through the data table directly.
            if (itemEvent.ItemUID == "btnSave")
                ((OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();
            // Item "2" closes the form after its press has been handled.
            if (itemEvent.ItemUID == "2")
                itemEvent.CurrentForm.Close();

        }

        private void ChechIfWeMustNewRowInGrid(Form frm, int ROW)
        {


            // The model is looked up by the form's unique ID, so each open form uses its own
            // model.
            OperationTimeRecAdjustmentReasonModel model = FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {
                // The form stays frozen while the model reads from and rewrites the form, and the
                // finally block unfreezes it even if loading throws.
                frm.Freeze(true);
                model.LoadFromForm();
                model.LoadToForm();
            }
            finally
            {
                frm.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from other form types are not passed to this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRecAdj";
        }
    }
}
