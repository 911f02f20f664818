/*
 * Handles item events for a form whose grid "EmplTmeRec" shows reason rows held in the "Reasons"
 * data table. Combo, choose-from-list and link events read or write the clicked row, after mapping
 * the grid row to its data table row. The reason type of a row picks which list is offered and
 * which master data form a link opens. Saving and grid edits go through a per-form model kept in
 * FormDataHolder under "Model", so that model must be stored for the form's UniqueID before these
 * events run.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using Microsoft.CSharp;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_ReasTimeRec")]
    internal class OperationTimeRecordingReasonsEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingReasonsEventHandler()
        {
            // Resize layout is read once per handler instance, not per event.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            formresizer = new FormResizeInfo("UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Resizing is skipped while the form is hidden.
            if (form.Visible)
                formresizer.Resize(ref form);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only a changed value in the grid triggers the model round trip.
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged)
                if (itemEvent.ColUID == "U_ReasonType")
                {
                    Form form = itemEvent.CurrentForm;
                    // Grid row numbers are turned into data table row numbers before reading or
                    // writing "Reasons", because the two numberings can differ.
                    int ROW = (form.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    DataTable dtReasons = form.DataSources.DataTables.Item("Reasons");

                    // A code and name picked for the old type would not match the new type, so
                    // both are blanked when the type changes.
                    dtReasons.SetValue("U_ReasonCode", ROW, "");
                    dtReasons.SetValue("ReasonName", ROW, "");
                }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                // No selection, as when the list is closed without choosing, leaves the row
                // unchanged.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;
                Form form = itemEvent.CurrentForm;
                int ROW = (form.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                DataTable dtReasons = form.DataSources.DataTables.Item("Reasons");

                // Only the first selected object is used; its Code and Name fill the row.
                dtReasons.SetValue("U_ReasonCode", ROW, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                dtReasons.SetValue("ReasonName", ROW, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                // The resource code is looked up from the trimmed "ResCode" user data source value
                // before the resource form opens.
                FormOpener.OpenMasterDataForm("DORBEFEN_12", ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()), ObjectTypes.ORsc, false);
                // Suppressing the bubble keeps the platform's own link handling from running after
                // the form is opened here.
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {
                Form form = itemEvent.CurrentForm;
                Grid grid = form.Items.Item("EmplTmeRec").Specific as Grid;
                GridColumn column = grid.Columns.Item("U_ReasonCode");
                int ROW = grid.GetDataTableRowIndex(itemEvent.Row);
                DataTable dtReasons = form.DataSources.DataTables.Item("Reasons");

                string strReasonType = dtReasons.GetValue("U_ReasonType", ROW).ToString().Trim();
                string strCode = dtReasons.GetValue("U_ReasonCode", ROW).ToString().Trim();
                // Only "SC" opens the setup reason form; every other value, including an empty
                // one, opens the rework reason form.
                if (strReasonType == "SC")
                    FormOpener.OpenMasterDataForm("DORBEFEN_SCReason", strCode, ObjectTypes.SetupReason, false);
                else
                    FormOpener.OpenMasterDataForm("DORBEFEN_RWReason", strCode, ObjectTypes.ReworkReason, false);
                SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                Form form = itemEvent.CurrentForm;
                Grid grid = form.Items.Item("EmplTmeRec").Specific as Grid;
                GridColumn column = grid.Columns.Item("U_ReasonCode");
                int ROW = grid.GetDataTableRowIndex(itemEvent.Row);
                DataTable dtReasons = form.DataSources.DataTables.Item("Reasons");

                string strReasonType = dtReasons.GetValue("U_ReasonType", ROW).ToString().Trim();
                // An empty type is treated as "SC" and written back to the row, so the list shown
                // and the stored type agree.
                if (string.IsNullOrEmpty(strReasonType))
                {
                    dtReasons.SetValue("U_ReasonType", ROW, "SC");
                    strReasonType = "SC";
                }

                // The column's list is switched on each opening, so one column serves both reason
                // types.
                if (strReasonType == "SC")
                    (column as EditTextColumn).ChooseFromListUID = "SCReasonCode";
                else
                    (column as EditTextColumn).ChooseFromListUID = "DTReasonCode";
                (column as EditTextColumn).ChooseFromListAlias = "Code";
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "btnSave")
            {
                OperationTimeRecReasonModel Model = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model");
                Model.Save();
            }

            // Item "2" closes the form after the press has been handled.
            if (itemEvent.ItemUID == "2")
            {
                itemEvent.CurrentForm.Close();
            }
        }

        /// <summary>
        /// Reads the grid back into the model and then writes the model to the form again, so the
        /// grid reflects the model's state after an edit.
        /// </summary>
        private void ChechIfWeMustNewRowInGrid(Form frm, int ROW)
        {
            OperationTimeRecReasonModel Model = FormDataHolder.GetResource(frm.UniqueID, "Model");

            try
            {
                // Freezing hides the redraw during the reload; the finally block unfreezes the
                // form even if loading throws.
                frm.Freeze(true);
                Model.LoadFromForm();
                Model.LoadToForm();
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type are not handled here.
            return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRec";
        }
    }
}
