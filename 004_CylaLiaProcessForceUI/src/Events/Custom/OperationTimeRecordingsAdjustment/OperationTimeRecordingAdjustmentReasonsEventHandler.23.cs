/*
 * Handles item events for the form that records reasons on operation time recording adjustments.
 * The form's grid EmplTmeRec is backed by the Reasons data table, and the form's state is a model
 * kept in FormDataHolder under the form's UniqueID and the key Model. Choosing a reason type
 * clears the row's reason code and name. Before the reason code list opens, the type picks which
 * choose-from-list the column uses, and the chosen code and name are written back afterwards. Grid
 * edits round-trip through the model, btnSave saves it, and link presses open master data forms
 * instead of running the default action.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Helpers;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.BaseForms;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Items;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    [LogEvents(LogLevel.Debug)]
    [LogTraceFailures(LogLevel.Warning)]
    class OperationTimeRecordingAdjustmentReasonsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Builds the resize layout once per handler instance, from the form's XML definition.
        /// </summary>
        public OperationTimeRecordingAdjustmentReasonsEventHandler()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            this.formresizer =
            new FormResizeInfo(@"UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml"
            );
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Resizing is skipped while the form is hidden.
            if (form.Visible) { formresizer.Resize(ref form); }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only a changed value in the reasons grid triggers the model round-trip; the row
            // number is passed on but not used there.
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
            {
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A new reason type makes the stored code belong to the wrong list, so the code and
            // its name are blanked.
            if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
            {
                var frm = itemEvent.CurrentForm;
                Grid Grid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                // Grid rows and data table rows can differ, so every handler maps the grid row
                // before reading or writing Reasons.
                var ROW = Grid.GetDataTableRowIndex(itemEvent.Row);
                DataTable Table = frm.DataSources.DataTables.Item("Reasons");
                Table.SetValue("U_ReasonCode", ROW , "");
                Table.SetValue("ReasonName", ROW ,"");
            }
            
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                // SelectedObjects is null when the list closes without a pick, and then the row is
                // left unchanged.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;
                var frm = itemEvent.CurrentForm;
                Grid Grid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                var ROW = Grid.GetDataTableRowIndex(itemEvent.Row);
                DataTable Table = frm.DataSources.DataTables.Item("Reasons");
                // Only the first selected object is used, even if several were picked.
                Table.SetValue("U_ReasonCode", ROW, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                Table.SetValue("ReasonName", ROW, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                // Opens the work centre for the resource code in the ResCode user data source,
                // trimmed and passed through GetResourceCode with an empty first argument.
                FormOpener.OpenMasterDataForm("DORBEFEN_12", CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetResourceCode("", (itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()
                    )), API.Core.ObjectTypes.WorkCentre);
                // Stops the form's own link handling so that only the opened form appears.
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if(itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {
                var frm = itemEvent.CurrentForm;
                Grid Grid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                EditText column = Grid.Columns.Item("U_ReasonCode") as EditText;
                var ROW = Grid.GetDataTableRowIndex(itemEvent.Row);
                DataTable Data = frm.DataSources.DataTables.Item("Reasons");
                var reasonType = Data.GetValue("U_ReasonType", ROW).ToString().Trim();
                var reasonCode = Data.GetValue("U_ReasonCode", ROW).ToString().Trim();
                // A type of exactly SC opens the SC reason form; any other value, including an
                // empty one, opens the RW reason form.
                FormOpener.OpenMasterDataForm(reasonType == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", reasonCode, reasonType == "SC" ?  API.Core.ObjectTypes.DORBEFEN_SCReason: API.Core.ObjectTypes.DORBEFEN_RWReason);
                SetBubbleEvent(false);
            }
            
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                var frm = itemEvent.CurrentForm;
                Grid Grid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                GridColumn column = Grid.Columns.Item("U_ReasonCode");
                var ROW = Grid.GetDataTableRowIndex(itemEvent.Row);
                DataTable Data = frm.DataSources.DataTables.Item("Reasons");
                var reasonType = Data.GetValue("U_ReasonType", ROW).ToString().Trim();
                // An empty type is stored as SC in the row, so the list and the row agree.
                if (string.IsNullOrEmpty(reasonType))
                {
                    Data.SetValue("U_ReasonType", ROW, "SC");
                    reasonType = "SC";
                }
                // The list must be set here, before it opens: SC uses SCReasonCode, any other type
                // uses DTReasonCode, and both return the Code field.
                if(reasonType == "SC")
                    (column as EditTextColumn).ChooseFromListUID = "SCReasonCode";
                else
                    (column as EditTextColumn).ChooseFromListUID = "DTReasonCode";
                (column as EditTextColumn).ChooseFromListAlias = "Code";
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Saves the model held for this form; the cast fails if the stored resource is some
            // other type.
            if (itemEvent.ItemUID == "btnSave")
            {
                ((OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, @"Model")).Save();
            }
            // Item 2 closes the form after its default handling has run.
            if (itemEvent.ItemUID == "2")
            {
                itemEvent.CurrentForm.Close();
            }
        }

        /// <summary>
        /// Reads the grid into the model and then writes the model back, so any row the model adds
        /// or changes shows up in the grid.
        /// </summary>
        private void ChechIfWeMustNewRowInGrid(Form frm,int ROW)
        {
           OperationTimeRecAdjustmentReasonModel model = FormDataHolder.GetResource(frm.UniqueID, @"Model");
            try
            {
                // Freezing hides the redraw between the load and the reload, and the finally block
                // unfreezes the form even if either step throws.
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
            // The handler takes part only for forms of this exact type.
            return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRecAdj";
        }
    }
}
