/*
 * Handles item events for one form type, checked in HandleEvent. The form's grid "EmplTmeRec"
 * shows the "Reasons" data table of reason types and codes. A model is kept in FormDataHolder
 * under the form's UniqueID and the key "Model". It is reloaded from and back into the form after
 * a grid edit, and saved when "btnSave" is pressed. Changing the reason type clears the row's code
 * and name. Before a choose-from-list opens, the code column is pointed at the list for that type,
 * and after a pick the code and name are written into the row.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_ReasTimeRec")]
    internal class OperationTimeRecordingReasonsEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingReasonsEventHandler()
        {
            // Builds the resize layout up front so OnFormResizeAfter always finds it set.
            this.InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // Loads the layout used by the formresizer field from the form's XML definition.
            formresizer = new FormResizeInfo("UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form Form = itemEvent.CurrentForm;
            // Resizing is skipped while the form is hidden.
            if (Form.Visible)
                formresizer.Resize(ref Form);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only when a grid cell's value really changed, so leaving a cell without editing
            // does not reload the model.
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
            {
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
            {
                Form frm = itemEvent.CurrentForm;
                // Converts the grid's row number to the matching data table row before reading or
                // writing cells.
                int rowInDataTable = (frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                DataTable dt = frm.DataSources.DataTables.Item("Reasons");
                // The old code and name came from the list for the previous type, so both are
                // blanked.
                dt.SetValue("U_ReasonCode", rowInDataTable, "");
                dt.SetValue("ReasonName", rowInDataTable, "");
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                // Nothing was chosen, so the row stays as it is.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;
                Form frm = itemEvent.CurrentForm;
                int rowInDataTable = (frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                DataTable dt = frm.DataSources.DataTables.Item("Reasons");
                // Only the first selected entry, index 0, is copied into the row.
                dt.SetValue("U_ReasonCode", rowInDataTable, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                dt.SetValue("ReasonName", rowInDataTable, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                // Opens the resource form for the trimmed value of the "ResCode" user data source.
                // Turning bubbling off stops the default link action.
                FormOpener.OpenMasterDataForm("DORBEFEN_12", ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()), ObjectTypes.otResources);
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {
                Form frm = itemEvent.CurrentForm;
                Grid grid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                grid.Columns.Item("U_ReasonCode");
                int rowInDataTable = grid.GetDataTableRowIndex(itemEvent.Row);
                DataTable dt = frm.DataSources.DataTables.Item("Reasons");
                string type = dt.GetValue("U_ReasonType", rowInDataTable).Trim();
                string code = dt.GetValue("U_ReasonCode", rowInDataTable).Trim();
                // Type "SC" opens the scrap reason form. Any other type, including empty, opens
                // the rework reason form.
                FormOpener.OpenMasterDataForm(type == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", code, type == "SC" ? ObjectTypes.otScrapReasonCodes : ObjectTypes.otReworkReasonCodes);
                SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                Form frm = itemEvent.CurrentForm;
                Grid grid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                GridColumn col = grid.Columns.Item("U_ReasonCode");
                int rowInDataTable = grid.GetDataTableRowIndex(itemEvent.Row);
                DataTable dt = frm.DataSources.DataTables.Item("Reasons");
                string type = dt.GetValue("U_ReasonType", rowInDataTable).Trim();
                // A row with no type is set to "SC" in both the data table and the local value, so
                // the stored type matches the list opened below.
                if (string.IsNullOrEmpty(type))
                {
                    dt.SetValue("U_ReasonType", rowInDataTable, "SC");
                    type = "SC";
                }
                // "SC" uses the SCReasonCode list and every other type uses DTReasonCode. Both
                // lists fill the cell from their "Code" field.
                if (type == "SC")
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
                ((OperationTimeRecReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();
            }
            // Pressing item "2" closes the form.
            if (itemEvent.ItemUID == "2")
            {
                itemEvent.CurrentForm.Close();
            }
        }

        private void ChechIfWeMustNewRowInGrid(Form frm, int ROW)
        {
            OperationTimeRecReasonModel model = FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {
                // The form is frozen during the round trip through the model so it is not redrawn
                // halfway. The finally block unfreezes it even if loading throws.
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
            // Limits this handler to events from the "DORBEFEN_ReasTimeRec" form type.
            return (itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRec");
        }
    }
}
