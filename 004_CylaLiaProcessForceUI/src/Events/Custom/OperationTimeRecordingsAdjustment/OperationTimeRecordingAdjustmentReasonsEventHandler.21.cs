/*
 * Handles item events for the form whose type is "DORBEFEN_ReasTimeRecAdj", where a grid named
 * "EmplTmeRec" shows rows of the "Reasons" data table, each with a reason type, a reason code and
 * a reason name. Each row's reason type decides which choose-from-list fills the code and which
 * master data form its link opens. A changed type clears the row's code and name. A changed value
 * in the grid runs the form's model, held in FormDataHolder under "Model", through a read and a
 * reload. The save button calls the model's Save.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.ArgObjects;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    class OperationTimeRecordingAdjustmentReasonsEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingAdjustmentReasonsEventHandler()
        {
            // The resize info is built in the constructor so that it is ready before the first
            // resize event arrives.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            formresizer = new FormResizeInfo($"UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // A form that is not visible is left as it is.
            if (form.Visible)
                formresizer.Resize(ref form);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Validate events from other items, or ones with no changed value, do nothing.
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The old code and name are cleared because they came from the list of the previous
            // reason type.
            if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
            {
                Form frm = itemEvent.CurrentForm;
                // The grid row is mapped to its data table row with GetDataTableRowIndex before
                // writing.
                int row2 = (frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                var dt = frm.DataSources.DataTables.Item("Reasons");
                dt.SetValue("U_ReasonCode", row2, "");
                dt.SetValue("ReasonName", row2, "");
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // EndsWith matches both "SCReasonCode" and "DTReasonCode", the two lists that
            // OnChooseFromListBefore can attach.
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                // With no selection the row is left unchanged.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;
                Form frm = itemEvent.CurrentForm;
                int row = (frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                var dt = frm.DataSources.DataTables.Item("Reasons");
                // Only the first selected object (index 0) is written.
                dt.SetValue("U_ReasonCode", row, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                dt.SetValue("ReasonName", row, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                // The trimmed "ResCode" value goes through GetResourceCode with an empty first
                // argument. Turning off the bubble stops the default press handling.
                FormOpener.OpenMasterDataForm("DORBEFEN_12", CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()), ObjectTypes.ResourceMasterData, false);
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {
                Form frm = itemEvent.CurrentForm;
                var grid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                var col = grid.Columns.Item("U_ReasonCode");
                int row = grid.GetDataTableRowIndex(itemEvent.Row);
                var dt = frm.DataSources.DataTables.Item("Reasons");
                string reasonType = dt.GetValue("U_ReasonType", row).Trim();
                string code = dt.GetValue("U_ReasonCode", row).Trim();
                // Type "SC" opens the scheduling reason form. Any other value opens the downtime
                // reason form.
                FormOpener.OpenMasterDataForm((reasonType == "SC") ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", code, (reasonType == "SC") ? ObjectTypes.SchedulingReason : ObjectTypes.DowntimeReason, false);
                SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                Form frm = itemEvent.CurrentForm;
                var grid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                var col = grid.Columns.Item("U_ReasonCode");
                int row = grid.GetDataTableRowIndex(itemEvent.Row);
                var dt = frm.DataSources.DataTables.Item("Reasons");
                string reasonType = dt.GetValue("U_ReasonType", row).Trim();
                // An empty type defaults to "SC" and is written back, so the row keeps the same
                // type that picks the list.
                if (string.IsNullOrEmpty(reasonType))
                {
                    dt.SetValue("U_ReasonType", row, "SC");
                    reasonType = "SC";
                }
                if (reasonType == "SC")
                    (col as EditTextColumn).ChooseFromListUID = "SCReasonCode";
                else
                    (col as EditTextColumn).ChooseFromListUID = "DTReasonCode";
                (col as EditTextColumn).ChooseFromListAlias = "Code";
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The model comes from FormDataHolder under the form's UniqueID and the key "Model".
            if (itemEvent.ItemUID == "btnSave")
            {
                (FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model") as OperationTimeRecAdjustmentReasonModel)
                    .Save();
            }
            // Item "2" closes the form after its press.
            if (itemEvent.ItemUID == "2")
            {
                itemEvent.CurrentForm.Close();
            }
        }

        private void ChechIfWeMustNewRowInGrid(Form frm, int ROW)
        {
            var model = FormDataHolder.GetResource(frm.UniqueID, "Model") as OperationTimeRecAdjustmentReasonModel;
            try
            {
                // The form is frozen so the reload is not redrawn step by step. The finally block
                // unfreezes it even if loading throws.
                frm.Freeze(true);
                // The form is read into the model first. Reloading without that read would
                // overwrite the value just edited.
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
            // Returns true only for the "DORBEFEN_ReasTimeRecAdj" form type, so events from other
            // forms are not handled here.
            return (itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRecAdj");
        }
    }
}
