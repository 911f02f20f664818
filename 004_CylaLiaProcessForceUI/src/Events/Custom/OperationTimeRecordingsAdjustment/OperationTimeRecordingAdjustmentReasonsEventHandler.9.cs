/*
 * Handles item events for the reasons form used to adjust operation time recordings. The
 * "EmplTmeRec" grid shows the "Reasons" data table, and each row's reason type picks the
 * choose-from-list and master data form used for its reason code. A model is stored for each form
 * in FormDataHolder under "Model". After a grid edit, that model is read from the form and written
 * back to it, and the save button saves it. Handlers that open a linked master data form call
 * SetBubbleEvent(false) to stop the default handling.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    class OperationTimeRecordingAdjustmentReasonsEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingAdjustmentReasonsEventHandler()
        {
            InitializeFormResizeInfo();
        }

        [Log]
        public void InitializeFormResizeInfo(){
            // The resizer is built from the form's XML layout. OnFormResizeAfter uses it each time
            // the form is resized.
            formresizer = new FormResizeInfo("UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml");
        }

        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            // The resizer runs only on a visible form, so resize events for a hidden form change
            // nothing.
            if (frm.Visible)
                formresizer.Resize(ref frm);
        }

        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The validate event also fires when nothing changed, so ItemChanged keeps an
            // unchanged cell from starting a reload.
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
            {
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
            }
        }

        [Log]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
            {
                var frm = itemEvent.CurrentForm;
                // The grid row number is turned into a data table row index, because the two can
                // differ when the grid is sorted or collapsed.
                var row = ((frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row));
                var Reasons = frm.DataSources.DataTables.Item("Reasons");
                // Changing the type clears the code and name, since a code picked for the old type
                // comes from the other list.
                Reasons.SetValue("U_ReasonCode", row, "");
                Reasons.SetValue("ReasonName", row, "");
            }
        }

        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // EndsWith matches both "SCReasonCode" and "DTReasonCode", the two list IDs that
            // OnChooseFromListBefore assigns.
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                // SelectedObjects is null when the list closes without a choice, so the row is
                // left unchanged.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;
                var frm = itemEvent.CurrentForm;
                var row = ((frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row));
                var Reasons = frm.DataSources.DataTables.Item("Reasons");
                // Code and name are taken from the first selected record only.
                Reasons.SetValue("U_ReasonCode", row, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                Reasons.SetValue("ReasonName", row, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
            }
        }

        [Log]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                // The resource code comes from the trimmed "ResCode" user data source and is
                // resolved by GetResourceCode before the form opens.
                FormOpener.OpenMasterDataForm("DORBEFEN_12", CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()), ObjectTypes.ResourceCode);
                SetBubbleEvent(false);
            }
        }

        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {
                var frm = itemEvent.CurrentForm;
                var evGrid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                var CodeColumn = evGrid.Columns.Item("U_ReasonCode");
                var row = evGrid.GetDataTableRowIndex(itemEvent.Row);
                var Reasons = frm.DataSources.DataTables.Item("Reasons");
                string reasonType = Reasons.GetValue("U_ReasonType", row).Trim();
                string reasonCode = Reasons.GetValue("U_ReasonCode", row).Trim();
                // Type "SC" opens the scrap reason form, and any other value, including empty,
                // opens the downtime reason form.
                FormOpener.OpenMasterDataForm(reasonType == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", reasonCode, reasonType == "SC" ? CylaLia.ProcessForce.API.Core.ObjectTypes.ScrapReason : CylaLia.ProcessForce.API.Core.ObjectTypes.DowntimeReason);

                SetBubbleEvent(false);
            }
        }

        [Log]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                var frm = itemEvent.CurrentForm;
                var evGrid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                var CodeColumn = evGrid.Columns.Item("U_ReasonCode");
                var row = evGrid.GetDataTableRowIndex(itemEvent.Row);
                var Reasons = frm.DataSources.DataTables.Item("Reasons");
                string reasonType = Reasons.GetValue("U_ReasonType", row).Trim();
                // An empty type defaults to "SC" and is written back, so the row's type matches
                // the list about to open.
                if (string.IsNullOrEmpty(reasonType))
                {
                    Reasons.SetValue("U_ReasonType", row, "SC");
                    reasonType = "SC";
                }
                // The column's list is switched before it opens, so each row searches the list for
                // its own type. The alias "Code" matches the "Code" value that
                // OnChooseFromListAfter reads.
                if (reasonType == "SC")
                    (CodeColumn as EditTextColumn).ChooseFromListUID = "SCReasonCode";
                else (CodeColumn as EditTextColumn).ChooseFromListUID = "DTReasonCode";
                (CodeColumn as EditTextColumn).ChooseFromListAlias = "Code";
            }
        }

        [Log]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "btnSave")
            {
                // The cast requires a model already registered for this form's UniqueID under
                // "Model".
                var model = (OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model");
                model.Save();
            }
            if (itemEvent.ItemUID == "2")
            {
                // Item "2" closes the form.
                itemEvent.CurrentForm.Close();
            }
        }

        private void ChechIfWeMustNewRowInGrid(Form frm, int ROW)
        {
            var model = (OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {
                // Freezing stops the form from redrawing during the reload, and the finally block
                // unfreezes it even if loading throws.
                frm.Freeze(true);
                // Edits are read into the model before it writes back to the form, so the form is
                // not overwritten with stale model data.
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
            // Only forms of type "DORBEFEN_ReasTimeRecAdj" are handled by this class.
            return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRecAdj";
        }
    }
}
