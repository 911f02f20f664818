/*
 * Handles SAP Business One item events for forms of type DORBEFEN_ReasTimeRecAdj, where the grid
 * EmplTmeRec is bound to the data table Reasons and each row holds a reason type, a reason code
 * and a reason name. The handler uses the reason type of a row in three places: to pick which
 * choose-from-list serves the code column, to clear a stale code when the type changes, and to
 * pick which master data form a code link opens. Validating a changed grid value sends the form
 * through the model kept in FormDataHolder under the form's UniqueID and the key "Model". The save
 * button hands the data to the same model.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    /// <summary>
    /// Same form type string that HandleEvent filters on.
    /// </summary>
    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    internal class OperationTimeRecordingAdjustmentReasonsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The resizer is built once per handler instance, from the form's XML layout.
        /// </summary>
        public OperationTimeRecordingAdjustmentReasonsEventHandler() => InitializeFormResizeInfo();

        public void InitializeFormResizeInfo() {
            this.formresizer = new FormResizeInfo(@"UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent) {
            Form frm = itemEvent.CurrentForm;
            // Hidden forms are skipped, so only a visible form is resized.
            if (frm.Visible)
                this.formresizer.Resize(ref frm);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent) {
            // Only an actual change in the grid reloads the model, so leaving an unchanged cell
            // does nothing.
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
            {
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm ,itemEvent.Row);
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent) {
            if(itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
            {
                Form frm = itemEvent.CurrentForm;
                // The visible grid row is mapped to its data table row, because the grid's row
                // order may differ from the data table's.
                int grid_index = (frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);

                DataTable dt = frm.DataSources.DataTables.Item("Reasons");
                // A code chosen under the old type belongs to the other reason list, so code and
                // name are cleared together.
                dt.SetValue("U_ReasonCode", grid_index, "");
                dt.SetValue("ReasonName", grid_index, "");
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent) {
            // EndsWith matches both SCReasonCode and DTReasonCode, the two lists assigned in
            // OnChooseFromListBefore.
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                // SelectedObjects is null when the list closes without a selection, and then the
                // row keeps its values.
                if (itemEvent.CFL_Event.SelectedObjects != null)
                {
                    Form frm = itemEvent.CurrentForm;
                    int grid_index = (frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);

                    DataTable dt = frm.DataSources.DataTables.Item("Reasons");
                    // Only the first selected object, at index 0, is written to the row.
                    dt.SetValue("U_ReasonCode", grid_index, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                    dt.SetValue("ReasonName", grid_index, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
                }
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                // The trimmed ResCode value is passed through GetResourceCode before the resource
                // master form opens; turning off bubbling stops the default link handling.
                string ResCode = ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim());
                FormOpener.OpenMasterDataForm("DORBEFEN_12", ResCode, ObjectTypes.otResource);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {
                Form frm = itemEvent.CurrentForm;
                Grid oGrid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                var oEditTextColumn = oGrid.Columns.Item("U_ReasonCode");
                int grid_index = oGrid.GetDataTableRowIndex(itemEvent.Row);
                DataTable dt = frm.DataSources.DataTables.Item("Reasons");

                // For example, type "SC" opens the stoppage reason form; any other type, empty
                // included, opens the rework reason form.
                string reasontype_sc_dt = (string)dt.GetValue("U_ReasonType", grid_index).Trim();
                string reasoncode = (string)dt.GetValue("U_ReasonCode", grid_index).Trim();

                FormOpener.OpenMasterDataForm(reasontype_sc_dt == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", reasoncode, reasontype_sc_dt == "SC"? ObjectTypes.otstoppageReasons : ObjectTypes.otReworkReasons);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                Form frm = itemEvent.CurrentForm;
                Grid oGrid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                var oEditTextColumn = oGrid.Columns.Item("U_ReasonCode");
                int grid_index = oGrid.GetDataTableRowIndex(itemEvent.Row);
                DataTable dt = frm.DataSources.DataTables.Item("Reasons");

                string reasontype_sc_dt = (string)dt.GetValue("U_ReasonType", grid_index).Trim();
                // An empty type defaults to "SC" and is written back, so a later link press on the
                // row uses the same type as the list.
                if(String.IsNullOrEmpty(reasontype_sc_dt)) {
                    dt.SetValue("U_ReasonType", grid_index, "SC");
                    reasontype_sc_dt = "SC";
                }
                // Any type other than "SC" uses the DTReasonCode list; the alias Code makes the
                // list match the column value against the Code field.
                if (reasontype_sc_dt == "SC")
                {
                    (oEditTextColumn as EditTextColumn).ChooseFromListUID = "SCReasonCode";
                } else
                {
                    (oEditTextColumn as EditTextColumn).ChooseFromListUID = "DTReasonCode";
                }
                (oEditTextColumn as EditTextColumn).ChooseFromListAlias = "Code";
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ItemUID == "btnSave")
            {
                ((OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();
            }
            // Item "2" is the form's cancel button, and the form closes after the press.
            if (itemEvent.ItemUID == "2")  // Cancel
            {
                itemEvent.CurrentForm.Close();
            }
        }

        private void ChechIfWeMustNewRowInGrid(SAPbouiCOM.Form frm, int ROW)
        {
            OperationTimeRecAdjustmentReasonModel ov = (OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(frm.UniqueID, "Model");

            // Freezing stops repaints while the model reads the form and then writes back to it;
            // finally unfreezes even if either load throws.
            try
            {
                frm.Freeze(true);
                ov.LoadFromForm();
                ov.LoadToForm();
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Every event is handled only for this form type; all others are ignored.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
            => itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRecAdj";
    }
}
