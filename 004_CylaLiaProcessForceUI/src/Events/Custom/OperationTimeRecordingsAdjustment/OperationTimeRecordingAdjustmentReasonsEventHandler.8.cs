/*
 * Handles UI events for the SAP Business One form that edits reasons for operation time recording
 * adjustments. Its main data is the "Reasons" DataTable, shown in the "EmplTmeRec" grid, plus a
 * model object kept in FormDataHolder under the form's UniqueID and the key "Model". When a reason
 * type is chosen, the reason code and name are cleared. The code column's choose-from-list is then
 * pointed at the SC or DT list to match the type, and the picked Code and Name are written back.
 * Validating the grid copies the form into the model and back, and btnSave persists the model.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Common;
using NLog;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    internal class OperationTimeRecordingAdjustmentReasonsEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingAdjustmentReasonsEventHandler() : base()
        {
            InitializeFormResizeInfo();
        }
        public void InitializeFormResizeInfo()
        {
            // Resize layout is built from the form's XML definition, so that path must stay in
            // step with the form file.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo("UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml");
        }

        #region Abstact methods

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            // Resizing runs only while the form is visible.
            if (frm.Visible == true)
                formresizer.Resize(ref frm);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only a changed value in the reasons grid triggers the form-to-model-to-form round
            // trip, which keeps unchanged edits from rebuilding the grid.
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
            {
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A code picked for one reason type would be invalid for the other, so changing
            // U_ReasonType blanks both U_ReasonCode and ReasonName on that row.
            if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
            {
                var grid = itemEvent.CurrentForm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;
                // Converts the grid row into its DataTable row index, so the writes land on the
                // record that row shows.
                var row = grid.GetDataTableRowIndex(itemEvent.Row);
                var oReasonsData = itemEvent.CurrentForm.DataSources.DataTables.Item("Reasons");

                oReasonsData.SetValue("U_ReasonCode", row, "");
                oReasonsData.SetValue("ReasonName", row, "");
            }
        }

        public override void OnChooseFromListAfter(String FormUID, ref PItemEvent itemEvent)
        {
                SAPbouiCOM.Grid grid;
                // EndsWith matches both IDs set in OnChooseFromListBefore, "SCReasonCode" and
                // "DTReasonCode".
                if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
                {
                    // No selected objects means nothing was chosen, so the row is left unchanged.
                    if (itemEvent.CFL_Event.SelectedObjects == null)
                        return;

                    var frm = itemEvent.CurrentForm;
                    grid = frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;

                    var ROW = grid.GetDataTableRowIndex(itemEvent.Row);
                    DataTable data = frm.DataSources.DataTables.Item("Reasons");
                    // Only the first selected record (index 0) is used, for both the code and the
                    // display name.
                    data.SetValue("U_ReasonCode", ROW, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                    data.SetValue("ReasonName", ROW, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
                }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                // The resource code is read from the "ResCode" user data source and trimmed.
                // SetBubbleEvent(false) then stops the default link action after the custom master
                // data form opens.
                FormOpener.OpenMasterDataForm("DORBEFEN_12", ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()), ObjectTypes.Resource, false);
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {
                var frm = itemEvent.CurrentForm;
                var grid = frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;
                var oReasonCode = grid.Columns.Item("U_ReasonCode");
                var ROW = grid.GetDataTableRowIndex(itemEvent.Row);
                DataTable data = frm.DataSources.DataTables.Item("Reasons");
                var reasonType = ((string)data.GetValue("U_ReasonType", ROW)).Trim();
                var reasonCode = ((string)data.GetValue("U_ReasonCode", ROW)).Trim();
                // Only the type "SC" opens the SC reason form. Any other value, including an empty
                // one, opens the RW reason form with ObjectTypes.DTReason.
                FormOpener.OpenMasterDataForm(reasonType == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", reasonCode, reasonType == "SC" ? ObjectTypes.SCReason : ObjectTypes.DTReason, false);
                SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListBefore(String FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                var frm = itemEvent.CurrentForm;
                var grid = frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;
                var oReasonCode = grid.Columns.Item("U_ReasonCode");
                var ROW = grid.GetDataTableRowIndex(itemEvent.Row);
                DataTable data = frm.DataSources.DataTables.Item("Reasons");
                var ReasonType = ((string)data.GetValue("U_ReasonType", ROW)).Trim();
                // An empty reason type defaults to "SC". It is written back to the row so that the
                // list used and the stored type agree.
                if (string.IsNullOrEmpty(ReasonType))
                {
                    data.SetValue("U_ReasonType", ROW, "SC");
                    ReasonType = "SC";
                }

                // The column's choose-from-list is switched per row before the list opens. "SC"
                // uses SCReasonCode and anything else uses DTReasonCode, and the Code alias makes
                // the picked Code fill the cell.
                if (ReasonType == "SC")
                {
                    (oReasonCode as EditTextColumn).ChooseFromListUID = "SCReasonCode";
                }
                else
                {
                    (oReasonCode as EditTextColumn).ChooseFromListUID = "DTReasonCode";
                }

                (oReasonCode as EditTextColumn).ChooseFromListAlias = "Code";
            }
        }


        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Saving goes through the form's model, so the model must have been registered under
            // "Model" before the button is pressed.
            if (itemEvent.ItemUID == "btnSave")
            {
                ((OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();
            }
            // Item "2" closes the form after its press has been processed.
            if (itemEvent.ItemUID == "2")
            {
                itemEvent.CurrentForm.Close();
            }
        }

        #endregion

        #region Supporting Functions

        private void ChechIfWeMustNewRowInGrid(SAPbouiCOM.Form frm, int ROW)
        {
            // The cast assumes the "Model" resource is an OperationTimeRecAdjustmentReasonModel.
            var oResource = (OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {
                // Freezing hides redraws while the grid is rebuilt. The finally block unfreezes
                // the form even if loading throws.
                frm.Freeze(true);
                // The order matters: the edits on the form are read into the model first, then the
                // model's state is pushed back to the form.
                oResource.LoadFromForm();
                oResource.LoadToForm();
            }
            finally
            {
                frm.Freeze(false);
            }
        }
        #endregion
        #region HandleEvent
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events are accepted only from forms whose FormTypeEx matches the type named in
            // EnableEvent.
            var result = itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRecAdj";
            return result;
        }
        #endregion
    }
}
