/*
 * Handles the item events of the time-recording adjustment reasons form, whose grid "EmplTmeRec"
 * is bound to the "Reasons" data table. Each row holds a reason type, a reason code and a reason
 * name. Choosing a type clears that row's code and name. Before a code lookup opens, the row's
 * type picks which choose-from-list the code column uses. After the lookup, the chosen code and
 * name are written back to the row. The form's model is kept in FormDataHolder under the form's
 * UniqueID and the key "Model"; the handler uses it to refresh the grid after an edit and to save
 * on the save button.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    internal class OperationTimeRecordingAdjustmentReasonsEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingAdjustmentReasonsEventHandler() : base()
        {
            // The resize layout is loaded once, when the handler is constructed, and is then
            // reused for every resize of this form type.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            formresizer = new Core.UI.Tools.FormResizeInfo("UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            // A resize is applied only while the form is visible.
            if (frm.Visible)
                formresizer.Resize(ref frm);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The grid is refreshed only when a cell value has actually changed, not on every
            // validation.
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
            {
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
            {
                Form SBO_Form = itemEvent.CurrentForm;
                // The grid's visual row is mapped to its data table row, so the values are written
                // to the record the user sees even when display order and storage order differ.
                int col = (SBO_Form.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                var emplTmeRecords = SBO_Form.DataSources.DataTables.Item("Reasons");
                // A code picked under the old type belongs to the other reason list, so both the
                // code and its name are blanked when the type changes.
                emplTmeRecords.SetValue("U_ReasonCode", col, "");
                emplTmeRecords.SetValue("ReasonName", col, "");
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                // With no selected objects, the row is left unchanged.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;

                var SBO_Form = itemEvent.CurrentForm;
                int col = (SBO_Form.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                var emplTmeRecords = SBO_Form.DataSources.DataTables.Item("Reasons");
                // Only the first selected object is used, so picking several entries still fills a
                // single code and name.
                emplTmeRecords.SetValue("U_ReasonCode", col, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                emplTmeRecords.SetValue("ReasonName", col, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                // The resource code is read from the "ResCode" user data source and resolved
                // through the technology lookup before the master data form opens. Cancelling the
                // bubble then suppresses the default link handling.
                FormOpener.OpenMasterDataForm("DORBEFEN_12", ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()), ObjectTypes.Technology, false);
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {
                Form frm = itemEvent.CurrentForm;
                var col = (frm.Items.Item("EmplTmeRec").Specific as Grid).Columns.Item("U_ReasonCode");
                var row = (frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                var tbl = frm.DataSources.DataTables.Item("Reasons");
                var typ = tbl.GetValue("U_ReasonType", row).ToString().Trim();
                var idt = tbl.GetValue("U_ReasonCode", row).ToString().Trim();
                // Reason type "SC" opens the scrap reason master data; any other value,
                // including empty, opens the rework reason form with the same code.
                FormOpener.OpenMasterDataForm(typ == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", idt, typ == "SC" ? ObjectTypes.ScrapReason : ObjectTypes.ReworkReason, false);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Runs before the lookup opens, so the column's list binding is already set for this row
        /// when the list appears.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                Form frm = itemEvent.CurrentForm;
                var col = (frm.Items.Item("EmplTmeRec").Specific as Grid).Columns.Item("U_ReasonCode");
                var row = (frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                var tbl = frm.DataSources.DataTables.Item("Reasons");
                var typ = tbl.GetValue("U_ReasonType", row).ToString().Trim();

                if (string.IsNullOrEmpty(typ))
                {
                    // An empty reason type is treated as scrap ("SC") and written back to the row,
                    // so the chosen code and the stored type stay consistent when the user picks a
                    // code before a type.
                    tbl.SetValue("U_ReasonType", row, "SC");
                    typ = "SC";
                }

                // The shared code column switches its choose-from-list per row, so scrap and
                // rework codes come from different lists depending on the row's reason type.
                if (typ == "SC")
                {

                    (col as EditTextColumn).ChooseFromListUID = "SCReasonCode";
                }
                else
                {
                    (col as EditTextColumn).ChooseFromListUID = "DTReasonCode";

                }

                (col as EditTextColumn).ChooseFromListAlias = "Code";
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "btnSave")
            {
                ((OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();
            }

            // Item "2" closes the form after the press has been processed.
            if (itemEvent.ItemUID == "2")
            {
                itemEvent.CurrentForm.Close();
            }
        }

        private void ChechIfWeMustNewRowInGrid(Form frm, int ROW)
        {
            OperationTimeRecAdjustmentReasonModel model = FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {
                // The form is frozen so that reading the grid into the model and writing it back
                // is not redrawn step by step. The finally block unfreezes it even if loading
                // throws.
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
            // Events are handled only for forms of type "DORBEFEN_ReasTimeRecAdj"; for every other
            // form this returns false.
            var result = itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRecAdj";
            return result;
        }
    }
}
