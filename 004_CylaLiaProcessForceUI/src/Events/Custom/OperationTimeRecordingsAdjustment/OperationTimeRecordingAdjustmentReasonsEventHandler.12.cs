/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_ReasTimeRecAdj", whose
 * "EmplTmeRec" grid is bound to the "Reasons" data table, one row per reason type, code and name.
 * Each form's state is a model stored in FormDataHolder under the form's UniqueID and the key
 * "Model", so the model must be registered before edits or saves reach these handlers.
 * Choose-from-list handling has two steps: the before handler picks the list from the row's reason
 * type, and the after handler writes the chosen Code and Name back. Link presses open master data
 * forms and stop default processing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Runtime.CompilerServices;
using Form = SAPbouiCOM.Form;
using OperationTimeRecAdjustmentReasonModel = CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment.OperationTimeRecAdjustmentReasonModel;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [LogSourceAspect]
    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    class OperationTimeRecordingAdjustmentReasonsEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingAdjustmentReasonsEventHandler() : base()
        {
            // The resize layout comes from the form's XML definition and is built once per handler
            // instance; every resize event reuses it.
            InitializeFormResizeInfo();
        }
        public void InitializeFormResizeInfo()
        {
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(@"UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            // Hidden forms are skipped, so layout is applied only to forms the user can see.
            if (frm.Visible)
                formresizer.Resize(ref frm);
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only a changed value in the reasons grid starts the model round trip; other
            // validations pass through untouched.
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
                    Form frm = itemEvent.CurrentForm;
                    // SetValue works on data table rows, so the grid's visual row must first be
                    // mapped to its data table row.
                    var row = ((Grid)(frm.Items.Item("EmplTmeRec").Specific)).GetDataTableRowIndex(itemEvent.Row);
                    DataTable dataTable = frm.DataSources.DataTables.Item("Reasons");
                    // A new reason type makes the old code and name wrong for this row, so both
                    // are cleared until a new code is picked.
                    dataTable.SetValue("U_ReasonCode", row, "");
                    dataTable.SetValue("ReasonName", row, "");
                }
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                // With no selection returned, the row keeps its current values.
                if (itemEvent.CFL_Event.SelectedObjects == null) return;
                Form frm = itemEvent.CurrentForm;
                var row = ((Grid)(frm.Items.Item("EmplTmeRec").Specific)).GetDataTableRowIndex(itemEvent.Row);
                DataTable dataTable = frm.DataSources.DataTables.Item("Reasons");
                // Only the first selected object (index 0) is written, even if several come back.
                dataTable.SetValue("U_ReasonCode", row, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                dataTable.SetValue("ReasonName", row, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
            }
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                // The resource code is read from the "ResCode" user data source and trimmed before
                // lookup; the bubble is then cancelled so the link's default action does not also
                // run.
                FormOpener.OpenMasterDataForm("DORBEFEN_12",
                                              ProcessForce.API.Tools.ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()),
                                              ObjectTypes.RESOURCE);
                SetBubbleEvent(false);
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {
                Form frm = itemEvent.CurrentForm;
                var grd = ((Grid)(frm.Items.Item("EmplTmeRec").Specific));
                var col = grd.Columns.Item("U_ReasonCode");
                var row = grd.GetDataTableRowIndex(itemEvent.Row);
                DataTable dataTable = frm.DataSources.DataTables.Item("Reasons");
                string type = ((string)dataTable.GetValue("U_ReasonType", row)).Trim();
                string code = ((string)dataTable.GetValue("U_ReasonCode", row)).Trim();
                // "SC" opens the sickness reason form; any other type, including empty, opens the
                // downtime reason form.
                FormOpener.OpenMasterDataForm(type == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason",
                                              code,
                                              type == "SC" ? ObjectTypes.SICKNESS_REASON : ObjectTypes.DOWNTIME_REASON);
                SetBubbleEvent(false);
            }
        }
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                Form frm = itemEvent.CurrentForm;
                var grd = ((Grid)(frm.Items.Item("EmplTmeRec").Specific));
                var col = (GridColumn)grd.Columns.Item("U_ReasonCode");
                var row = grd.GetDataTableRowIndex(itemEvent.Row);
                DataTable dataTable = frm.DataSources.DataTables.Item("Reasons");
                string type = ((string)dataTable.GetValue("U_ReasonType", row)).Trim();
                // A row with no type defaults to "SC", and the default is written back so the
                // row's type matches the list opened for it.
                if (string.IsNullOrEmpty(type))
                {
                    dataTable.SetValue("U_ReasonType", row, "SC");
                    type = "SC";
                }

                // The column's list is swapped just before SAP opens it, so one column can serve
                // both reason kinds.
                if (type == "SC")
                    ((EditTextColumn)col).ChooseFromListUID = "SCReasonCode";
                else
                    ((EditTextColumn)col).ChooseFromListUID = "DTReasonCode";


                ((EditTextColumn)col).ChooseFromListAlias = "Code";
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "btnSave")
            {
                OperationTimeRecAdjustmentReasonModel model = (OperationTimeRecAdjustmentReasonModel)CylaLia.Core.UI.Tools.FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model");
                model.Save();
            }
            // Saving and closing are separate checks, so a press on one item never triggers the
            // other.
            if (itemEvent.ItemUID == "2")
            {
                itemEvent.CurrentForm.Close();
            }
        }

        private void ChechIfWeMustNewRowInGrid(Form frm, int ROW)
        {
            // The model is read from the grid and then written back to it, so the grid reflects
            // whatever the model holds after the edit.
            OperationTimeRecAdjustmentReasonModel model = (OperationTimeRecAdjustmentReasonModel)CylaLia.Core.UI.Tools.FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {
                // Freezing suspends redraw during the reload; the finally block unfreezes the form
                // even if loading throws.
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
            // The handler reacts only to events from this form type and ignores all others.
            return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRecAdj";
        }
    }
}
