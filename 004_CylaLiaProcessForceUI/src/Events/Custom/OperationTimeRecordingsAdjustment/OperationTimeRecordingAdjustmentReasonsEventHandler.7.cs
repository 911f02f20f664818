/*
 * Handles item events for forms of type "DORBEFEN_ReasTimeRecAdj", whose grid "EmplTmeRec" is
 * bound to the "Reasons" data table, where each row holds a reason type, code and name. Before a
 * choose-from-list opens, the handler picks the list from the row's type and defaults an empty
 * type to "SC". After a choice, it copies the chosen Code and Name into the row, and changing the
 * type clears both. Validating the grid reloads the form model through the form, and the Save
 * button saves that model. The handlers expect that model to be stored in FormDataHolder under the
 * form's UniqueID and the key "Model".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    #region Attributes

    [LogTrace, LogException(MessageLevel.Warning)]

    #endregion

    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]


    internal class OperationTimeRecordingAdjustmentReasonsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Resize info is built once for each handler instance, from the form's XML layout, and is
        /// reused for every resize event.
        /// </summary>
        public OperationTimeRecordingAdjustmentReasonsEventHandler()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            formresizer = new FormResizeInfo("UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var currentForm = itemEvent.CurrentForm;
            // Resizing is skipped while the form is hidden, so only a visible form is laid out
            // again.
            if (currentForm.Visible)
            {
                formresizer.Resize(ref currentForm);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec")
            {
                if (itemEvent.ItemChanged)
                {
                    // Only a real change in the grid triggers the reload, and a validation without
                    // edits leaves the model alone.
                    ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
                }
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Clearing the code and name on a type change keeps a code picked for the old type
            // from staying on the row. For example, switching from "SC" to another type leaves
            // both fields blank.
            if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
            {
                var form = itemEvent.CurrentForm;
                var grid = form.Items.Item("EmplTmeRec").Specific as Grid;
                // The grid row is mapped to its data table row, because the two indexes can differ
                // when the grid is sorted or grouped.
                var rowInDataTable = grid.GetDataTableRowIndex(itemEvent.Row);
                var dataTable = form.DataSources.DataTables.Item("Reasons");

                dataTable.SetValue("U_ReasonCode", rowInDataTable, "");
                dataTable.SetValue("ReasonName", rowInDataTable, "");
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // EndsWith matches both "SCReasonCode" and "DTReasonCode", which
            // OnChooseFromListBefore assigns to the column.
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                var selectedFromChoose = itemEvent.CFL_Event.SelectedObjects;
                // When nothing is selected, the row is left unchanged.
                if (selectedFromChoose == null) return;
                var form = itemEvent.CurrentForm;

                var grid = form.Items.Item("EmplTmeRec").Specific as Grid;
                var rowInDataTable = grid.GetDataTableRowIndex(itemEvent.Row);
                var dataTable = form.DataSources.DataTables.Item("Reasons");
                // Only the first selected object (index 0) is copied into the row.
                dataTable.SetValue("U_ReasonCode", rowInDataTable, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                dataTable.SetValue("ReasonName", rowInDataTable, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                var form = itemEvent.CurrentForm;
                // The trimmed "ResCode" user data source value goes to GetResourceCode with an
                // empty first argument.
                var code = ItemUtils.Technology.GetResourceCode("", form.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim());
                FormOpener.OpenMasterDataForm("DORBEFEN_12", code, ObjectTypes.otProductionResource, false);
                // Cancelling the bubble stops the default link handling, so only the form opened
                // here is shown.
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec")
            {
                if (itemEvent.ColUID == "U_ReasonCode")
                {
                    var form = itemEvent.CurrentForm;
                    var grid = form.Items.Item("EmplTmeRec").Specific as Grid;
                    var column = grid.Columns.Item("U_ReasonCode") as GridColumn;
                    var rowInDataTable = grid.GetDataTableRowIndex(itemEvent.Row);
                    var dataTable = form.DataSources.DataTables.Item("Reasons");

                    string type = dataTable.GetValue("U_ReasonType", rowInDataTable).Trim();
                    string code = dataTable.GetValue("U_ReasonCode", rowInDataTable).Trim();

                    // Type "SC" opens the setup change reason form, and any other value, including
                    // empty, opens the "DORBEFEN_RWReason" downtime reason form.
                    FormOpener.OpenMasterDataForm(type == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", code, type == "SC" ? ObjectTypes.otSetupChangeReason : ObjectTypes.otDowntimeReason, false);
                    SetBubbleEvent(false);
                }
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                var form = itemEvent.CurrentForm;
                var grid = form.Items.Item("EmplTmeRec").Specific as Grid;
                var column = grid.Columns.Item("U_ReasonCode");
                var rowInDataTable = grid.GetDataTableRowIndex(itemEvent.Row);
                var dataTable = form.DataSources.DataTables.Item("Reasons");
                string type = dataTable.GetValue("U_ReasonType", rowInDataTable).Trim();
                // The default is written to both the table and the local variable, so the row's
                // type and the chosen list stay in agreement.
                if (string.IsNullOrEmpty(type))
                {
                    dataTable.SetValue("U_ReasonType", rowInDataTable, "SC");
                    type = "SC";
                }
                if (type == "SC")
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
                ((OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();
            }

            // Item "2" is the form's standard Cancel button, and the form is closed after the
            // default handling has run.
            if (itemEvent.ItemUID == "2")
            {
                itemEvent.CurrentForm.Close();
            }
        }

        private void ChechIfWeMustNewRowInGrid(SAPbouiCOM.Form frm, int ROW)
        {
            var model = (OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(frm.UniqueID, "Model");

            try
            {
                // Freezing stops repainting during the reload, and the finally block unfreezes the
                // form even if loading throws.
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
            // Events from any other form type are ignored by this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRecAdj";
        }
    }
}
