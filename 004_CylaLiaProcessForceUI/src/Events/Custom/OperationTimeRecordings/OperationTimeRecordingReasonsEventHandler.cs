/*
 * Drives a form whose grid "EmplTmeRec" is bound to the "Reasons" data table, where each row holds
 * a reason type, code and name. Choosing a reason code opens one of two choose-from-lists, and the
 * row's type decides which. The picked Code and Name are then written back to the same row. Link
 * presses open the matching reason or resource master form. A model kept in FormDataHolder under
 * the form's UniqueID and the key "Model" is rebuilt after a grid edit and saved by the save
 * button.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using System;
using CylaLia.ProcessForce.UI.Events.Base;
using PostSharp.Patterns.Diagnostics;
using NLog;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.UI.Events.Base;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_ReasTimeRec")]
    class OperationTimeRecordingReasonsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The resize layout is built once per handler, so OnFormResizeAfter always has formresizer
        /// set.
        /// </summary>
        public OperationTimeRecordingReasonsEventHandler() {
            InitializeFormResizeInfo();
        }

        [LogIt(LoggingLevel.Debug)]
        public void InitializeFormResizeInfo() {
            // Reads the layout from the form definition XML; formresizer is not declared in this
            // class.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo("UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml");
        }



        [LogIt(LoggingLevel.Debug)]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent) {
            Form _frm = itemEvent.CurrentForm;
            // Only a visible form is laid out again; a hidden one is left as is.
            if (_frm.Visible) {
                formresizer.Resize(ref _frm);
            }
        }

        #region Item Events
        [LogIt(LoggingLevel.Debug)]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent) {
            // Validation without a real change does not rebuild the grid.
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged) {
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
            }
        }

        [LogIt(LoggingLevel.Debug)]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType") {
                Form _frm = itemEvent.CurrentForm;
                // The grid row number is mapped to its data table row, and every read and write
                // below uses that index.
                int rowIndex = (_frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                DataTable dt = _frm.DataSources.DataTables.Item("Reasons");
                // A new type clears the code and name, so a code from the other reason list never
                // stays paired with the new type.
                dt.SetValue("U_ReasonCode", rowIndex, "");
                dt.SetValue("ReasonName", rowIndex, "");
            }
        }

        [LogIt(LoggingLevel.Debug)]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode")) {
                // With no selection there is nothing to copy, and the row keeps its values.
                if (itemEvent.CFL_Event.SelectedObjects == null) {
                    return;
                }

                Form _frm = itemEvent.CurrentForm;
                int rowIndex = (_frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                DataTable dt = _frm.DataSources.DataTables.Item("Reasons");
                // Only the first selected object is used: its Code goes to U_ReasonCode and its
                // Name to ReasonName.
                dt.SetValue("U_ReasonCode", rowIndex, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                dt.SetValue("ReasonName", rowIndex, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
            }
        }

        [LogIt(LoggingLevel.Debug)]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ItemUID == "lnkResCode") {
                // The resource code is looked up from the trimmed ResCode user data source, and
                // stopping the bubble keeps the default link handling from also running.
                FormOpener.OpenMasterDataForm("DORBEFEN_12", ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()), CylaLia.ProcessForce.API.Core.ObjectTypes.Resource);
                SetBubbleEvent(false);
            }
        }

        [LogIt(LoggingLevel.Debug)]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode") {
                Form _frm = itemEvent.CurrentForm;
                Grid wgrid = (_frm.Items.Item("EmplTmeRec").Specific as Grid);
                GridColumn grid = wgrid.Columns.Item("U_ReasonCode");
                int rowIndex = wgrid.GetDataTableRowIndex(itemEvent.Row);
                DataTable dt = _frm.DataSources.DataTables.Item("Reasons");
                // Only "SC" opens the scrap reason form; any other value, empty included, opens
                // the rework reason form.
                string type = dt.GetValue("U_ReasonType", rowIndex).Trim();
                string code = dt.GetValue("U_ReasonCode", rowIndex).Trim();
                FormOpener.OpenMasterDataForm(type == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", code, type == "SC" ? CylaLia.ProcessForce.API.Core.ObjectTypes.ScrapReason : CylaLia.ProcessForce.API.Core.ObjectTypes.ReworkReason);
                SetBubbleEvent(false);
            }
        }

        [LogIt(LoggingLevel.Debug)]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode")) {
                Form _frm = itemEvent.CurrentForm;
                Grid wgrid = (_frm.Items.Item("EmplTmeRec").Specific as Grid);
                GridColumn grid = wgrid.Columns.Item("U_ReasonCode");
                int rowIndex = wgrid.GetDataTableRowIndex(itemEvent.Row);
                DataTable dt = _frm.DataSources.DataTables.Item("Reasons");
                string type = dt.GetValue("U_ReasonType", rowIndex).Trim();
                // A row with no type yet is set to "SC" in the table as well as locally, so the
                // code chosen next matches the stored type.
                if (string.IsNullOrEmpty(type)) {
                    dt.SetValue("U_ReasonType", rowIndex, "SC");
                    type = "SC";
                }
                // Only "SC" picks the scrap list; any other non-empty type falls through
                // to the rework list (DTReasonCode).
                if (type == "SC") {
                    (grid as EditTextColumn).ChooseFromListUID = "SCReasonCode";
                }
                else {
                    (grid as EditTextColumn).ChooseFromListUID = "DTReasonCode";
                }
                (grid as EditTextColumn).ChooseFromListAlias = "Code";
            }
        }

        [LogIt(LoggingLevel.Debug)]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ItemUID == "btnSave") {
                ((OperationTimeRecReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();
            }
            // Item "2" closes the form once its press has been handled.
            if (itemEvent.ItemUID == "2") {
                itemEvent.CurrentForm.Close();
            }
        }
        #endregion

        /// <summary>
        /// BY default when you click edit in grid , new row is being created. We ALSO NEED TO OPEN CFL
        /// ON PRESSING CFL BUTTON. So:
        /// To avoid IRST CLICK , and FIRE CFL BY SECOND Click, we need to add row!
        /// after validate of edit, we also mark that we should rebuild grid!
        /// </summary>
        private void ChechIfWeMustNewRowInGrid(Form frm, int ROW) {
            // This is the same model instance that the save button stores back.
            OperationTimeRecReasonModel rebuildReasonModel = FormDataHolder.GetResource(frm.UniqueID, "Model");

            try {
                frm.Freeze(true);
                // Order matters: form edits are read into the model first, then the model rewrites
                // the form, which adds the extra grid row. The freeze hides the redraw, and the
                // finally block unfreezes the form even when loading throws.
                rebuildReasonModel.LoadFromForm();
                rebuildReasonModel.LoadToForm();
            }
            finally {
                frm.Freeze(false);
            }
        }

        [LogIt(LoggingLevel.Debug)]
        public override bool HandleEvent(ref PItemEvent itemEvent) {
            // Only forms of this type reach the overrides above.
            return (itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRec");
        }

    }
}
