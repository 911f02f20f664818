/*
 * Handles the user events of the form that edits reasons for operation time recording adjustments;
 * the form's data lives in a grid "EmplTmeRec" bound to the "Reasons" data table. Each reason row
 * has a type and a code: picking a type clears the code, and the type decides which
 * choose-from-list and which master data form serve the code. Grid edits and the save button both
 * go through a model that is stored per form UniqueID under "Model". The reload after an edit must
 * read the form into the model before writing the model back.
 */
using System;
using System.Data;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    internal class OperationTimeRecordingAdjustmentReasonsEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingAdjustmentReasonsEventHandler()
        {
            // The resize info is built once per handler instance and then reused by every resize
            // event.
            InitializeFormResizeInfo();
        }

        #region Init

        public void InitializeFormResizeInfo()
        {
            formresizer = new FormResizeInfo("UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml");
        }

        #endregion Init

        #region Event handling

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            // Skips resizing while the form is hidden.
            if (frm.Visible == true)
                formresizer.Resize(ref frm);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only a real value change in the reasons grid triggers the model round trip.
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A code belongs to one type's list, so changing the type blanks both the code and its
            // name rather than leave a mismatched pair.
            if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
            {
                var frm = itemEvent.CurrentForm;
                var grid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                // Grid row numbers can differ from data table rows, so every write goes through
                // the converted index.
                var row = grid.GetDataTableRowIndex(itemEvent.Row);
                var tblReasons = frm.DataSources.DataTables.Item("Reasons");
                tblReasons.SetValue("U_ReasonCode", row, "");
                tblReasons.SetValue("ReasonName", row, "");
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // EndsWith matches both "SCReasonCode" and "DTReasonCode", the two lists the column is
            // switched between.
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                // With no selection the row is left unchanged.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;

                var frm = itemEvent.CurrentForm;
                var grid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                var row = grid.GetDataTableRowIndex(itemEvent.Row);
                var tblReasons = frm.DataSources.DataTables.Item("Reasons");

                // Only the first selected object is used.
                tblReasons.SetValue("U_ReasonCode", row, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                tblReasons.SetValue("ReasonName", row, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                // The resource code is read from the "ResCode" user data source, trimmed, and
                // resolved before the form opens.
                FormOpener.OpenMasterDataForm(
                            "DORBEFEN_12",
                            ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()),
                            ObjectTypes.Resource,
                            false);
                // Cancels the default link handling so that only the form opened above appears.
                this.SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {
                var frm = itemEvent.CurrentForm;
                var reasExceedsExpr = frm.Items.Item("EmplTmeRec").Specific as Grid;
                var fieldReasExceed = reasExceedsExpr.Columns.Item("U_ReasonCode");
                var row = reasExceedsExpr.GetDataTableRowIndex(itemEvent.Row);
                var tblExceeds = frm.DataSources.DataTables.Item("Reasons");

                string reasonType = tblExceeds.GetValue("U_ReasonType", row).Trim();
                string reasonCode = tblExceeds.GetValue("U_ReasonCode", row).Trim();
                // Only the type "SC" opens the SC reason form; any other value, including blank,
                // opens the rework reason form.
                FormOpener.OpenMasterDataForm(
                             reasonType == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason",
                             reasonCode,
                             reasonType == "SC" ? ObjectTypes.DORBEFEN_OTRecordingSCAdjustmentReason : ObjectTypes.DORBEFEN_OTRecordingReworkAdjustmentReason,
                             false);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                var frm = itemEvent.CurrentForm;
                var grid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                var col = grid.Columns.Item("U_ReasonCode");
                var row = grid.GetDataTableRowIndex(itemEvent.Row);
                var tblReasons = frm.DataSources.DataTables.Item("Reasons");

                string reasonType = tblReasons.GetValue("U_ReasonType", row).Trim();
                // A blank type is written back as "SC" so that the row shows the type whose list
                // is about to open.
                if (string.IsNullOrEmpty(reasonType))
                {
                    tblReasons.SetValue("U_ReasonType", row, "SC");
                    reasonType = "SC";
                }

                // This runs before the list opens, so the one code column can serve both reason
                // types by swapping its list UID each time.
                if (reasonType == "SC")
                    (col as EditTextColumn).ChooseFromListUID = "SCReasonCode";
                else
                    (col as EditTextColumn).ChooseFromListUID = "DTReasonCode";
                (col as EditTextColumn).ChooseFromListAlias = "Code";
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "btnSave")
            {
                // The model is looked up by this form's UniqueID; if the stored resource is not
                // this model type, the cast throws.
                var model = (OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model");
                model.Save();
            }
            // Not an else branch: both item checks run on every press.
            if (itemEvent.ItemUID == "2")
            {
                itemEvent.CurrentForm.Close();
            }
        }

        #endregion Event handling

        #region Other methods

        private void ChechIfWeMustNewRowInGrid(Form frm, int ROW)
        {

            var cc = (OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {
                // Freezing stops the form from redrawing between the two loads; the finally block
                // unfreezes it even if either load throws.
                frm.Freeze(true);
                cc.LoadFromForm();
                cc.LoadToForm();
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The handler acts only on forms whose FormTypeEx matches the form type this class
            // handles.
            return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRecAdj";
        }

        #endregion Other methods
    }
}
