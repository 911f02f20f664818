/*
 * Handles item events for forms of type DORBEFEN_ReasTimeRecAdj, whose grid EmplTmeRec shows the
 * "Reasons" data table, one row per reason with a type, a code and a name. Choosing a reason type
 * clears that row's code and name. Opening the code chooser defaults an empty type to "SC", points
 * the column at the matching chooser, and the picked Code and Name are written back. Grid edits
 * and saving go through a model stored per form in FormDataHolder under "Model", so it must be
 * registered before these events run.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    internal class OperationTimeRecordingAdjustmentReasonsEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingAdjustmentReasonsEventHandler()
        {
            // Builds the resize layout once, when the handler is created, so OnFormResizeAfter can
            // reuse it for every resize.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(@"UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            // Hidden forms are skipped and keep their current layout.
            if (frm.Visible)
                formresizer.Resize(ref frm);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A validation that leaves the cell value unchanged does nothing, so the model is
            // reloaded only after a real edit.
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
            {
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged)
            {
                if (itemEvent.ColUID == "U_ReasonType")
                {
                    var frm = itemEvent.CurrentForm;
                    var grid = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid);
                    // The event row is a grid row; GetDataTableRowIndex maps it to the data table
                    // row, and the two can differ when the grid is sorted or collapsed.
                    int RowIndex = grid.GetDataTableRowIndex(itemEvent.Row);
                    var dataTable = frm.DataSources.DataTables.Item("Reasons");
                    // The old code and name belong to the previous type's list, so both are
                    // blanked rather than left under the new type.
                    dataTable.SetValue("U_ReasonCode", RowIndex, "");
                    dataTable.SetValue("ReasonName", RowIndex, "");
                }
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Matches any chooser whose UID ends in ReasonCode, which covers both SCReasonCode and
            // DTReasonCode set in OnChooseFromListBefore.
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                // No selection, such as a cancelled chooser, leaves the row unchanged.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;

                var frm = itemEvent.CurrentForm;
                var grid = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid);

                int RowIndex = grid.GetDataTableRowIndex(itemEvent.Row);

                var dataTable = frm.DataSources.DataTables.Item("Reasons");
                // Only the first selected object, at index 0, is copied into the row.
                dataTable.SetValue("U_ReasonCode", RowIndex, (itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0)));
                dataTable.SetValue("ReasonName", RowIndex, (itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0)));
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                var ResourceCode = Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim());
                API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12", ResourceCode, CylaLia.ProcessForce.API.Core.ObjectTypes.ntResources, false);
                // Stops the default link handling, so only the resource form opened here appears.
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {
                var frm = itemEvent.CurrentForm;
                var col = ((SAPbouiCOM.Grid)frm.Items.Item("EmplTmeRec").Specific).Columns.Item("U_ReasonCode");
                var dataTable = frm.DataSources.DataTables.Item("Reasons");
                int RowIndex = ((SAPbouiCOM.Grid)frm.Items.Item("EmplTmeRec").Specific).GetDataTableRowIndex(itemEvent.Row);

                string modelType = dataTable.GetValue("U_ReasonType", RowIndex).ToString().Trim();
                string modelCode = dataTable.GetValue("U_ReasonCode", RowIndex).ToString().Trim();
                // Type "SC" opens the SC reason form; any other type, including empty, opens the
                // RW reason form.
                API.UI.FormOpener.OpenMasterDataForm(modelType == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", modelCode, modelType == "SC" ? ObjectTypes.ntDORBEFEN_SCReasons : ObjectTypes.ntDORBEFEN_RWReasons, false);
                SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                var frm = itemEvent.CurrentForm;
                var col = ((SAPbouiCOM.Grid)frm.Items.Item("EmplTmeRec").Specific).Columns.Item("U_ReasonCode");
                var dataTable = frm.DataSources.DataTables.Item("Reasons");
                int RowIndex = ((SAPbouiCOM.Grid)frm.Items.Item("EmplTmeRec").Specific).GetDataTableRowIndex(itemEvent.Row);

                string resonType = dataTable.GetValue("U_ReasonType", RowIndex).ToString().Trim();
                // A row with no type is saved as "SC" in the table as well as locally, so the
                // chooser and the row agree afterwards.
                if (String.IsNullOrEmpty(resonType))
                {
                    dataTable.SetValue("U_ReasonType", RowIndex, "SC");
                    resonType = "SC";
                }

                // Any type other than "SC" uses the DTReasonCode chooser.
                if (resonType == "SC")
                    (col as SAPbouiCOM.EditTextColumn).ChooseFromListUID = "SCReasonCode";
                else
                    (col as SAPbouiCOM.EditTextColumn).ChooseFromListUID = "DTReasonCode";
                (col as SAPbouiCOM.EditTextColumn).ChooseFromListAlias = "Code";
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "btnSave")
                ((OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();

            // Item "2" closes the form once its press has been handled.
            if (itemEvent.ItemUID == "2")
                itemEvent.CurrentForm.Close();
        }

        /// <summary>
        /// Reads the grid into the model with LoadFromForm, then writes the model back with
        /// LoadToForm, so any rows the model adds or changes show in the grid.
        /// </summary>
        private void ChechIfWeMustNewRowInGrid(SAPbouiCOM.Form frm, int ROW)
        {
            var model = ((OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource((frm.UniqueID), "Model"));
            try
            {
                // Freezing stops redraws during the reload; the finally block unfreezes the form
                // even if a load throws, which would otherwise leave it frozen.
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
            // Events from every other form type are not passed to this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRecAdj";
        }
    }
}
