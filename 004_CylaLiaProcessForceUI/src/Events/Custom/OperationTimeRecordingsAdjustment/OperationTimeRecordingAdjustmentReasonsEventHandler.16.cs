/*
 * Handles SAP Business One item events for the DORBEFEN_ReasTimeRecAdj form, whose grid
 * "EmplTmeRec" edits rows of the "Reasons" data table. Each grid event turns the grid row into a
 * data-table row index, then reads or writes the U_ReasonType, U_ReasonCode and ReasonName
 * columns. Before a choose-from-list opens, the row's reason type picks the list; after a pick,
 * the chosen code and name are written into the row. The model kept in FormDataHolder under the
 * form's UniqueID and key "Model" is saved by btnSave and reloaded after grid edits.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    internal class OperationTimeRecordingAdjustmentReasonsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public OperationTimeRecordingAdjustmentReasonsEventHandler()
        {
            // The resize info is built in the constructor so that formresizer already exists when
            // the first resize event arrives.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo("UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            // A hidden form is not resized.
            if (frm.Visible)
            {
                formresizer.Resize(ref frm);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only a validated grid edit that actually changed a value triggers the model reload.
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
            {
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A new reason type clears the code and name, because the old code came from the other
            // type's list.
            if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
            {
                Form frm = itemEvent.CurrentForm;
                // GetDataTableRowIndex maps the grid's displayed row to the data-table row, and
                // this mapping is used in each grid handler here.
                int rowNumber = ((Grid)frm.Items.Item("EmplTmeRec").Specific).GetDataTableRowIndex(itemEvent.Row);
                DataTable dt = frm.DataSources.DataTables.Item("Reasons");
                dt.SetValue("U_ReasonCode", rowNumber, "");
                dt.SetValue("ReasonName", rowNumber, "");
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                // A closed list with no pick gives null SelectedObjects, and the row stays
                // unchanged.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                {
                    return;
                }
                Form frm = itemEvent.CurrentForm;
                int rowNumber = ((Grid)frm.Items.Item("EmplTmeRec").Specific).GetDataTableRowIndex(itemEvent.Row);
                DataTable dt = frm.DataSources.DataTables.Item("Reasons");
                // Only the first selected record (index 0) is copied, filling both code and name.
                dt.SetValue("U_ReasonCode", rowNumber, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                dt.SetValue("ReasonName", rowNumber, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                // The resource code comes from the trimmed ResCode user data source, and
                // SetBubbleEvent(false) stops the default link handling after the form opens.
                FormOpener.OpenMasterDataForm("DORBEFEN_12", Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()), ObjectTypes.ProductionResource, false);
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {
                Form frm = itemEvent.CurrentForm;
                Grid grid = (Grid)frm.Items.Item("EmplTmeRec").Specific;
                var col = grid.Columns.Item("U_ReasonCode");

                int rowNumber = grid.GetDataTableRowIndex(itemEvent.Row);
                DataTable dt = frm.DataSources.DataTables.Item("Reasons");
                string reasontype = dt.GetValue("U_ReasonType", rowNumber).Trim();
                string reasoncode = dt.GetValue("U_ReasonCode", rowNumber).Trim();
                // "SC" opens the SC reason form. Any other type, including an empty one, opens the
                // RW reason form as a DTReason object.
                FormOpener.OpenMasterDataForm(reasontype == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", reasoncode, reasontype == "SC" ? ObjectTypes.SCReason : ObjectTypes.DTReason, false);
                SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                Form frm = itemEvent.CurrentForm;
                Grid grid = (Grid)frm.Items.Item("EmplTmeRec").Specific;
                var col = grid.Columns.Item("U_ReasonCode");
                int rowNumber = grid.GetDataTableRowIndex(itemEvent.Row);
                DataTable dt = frm.DataSources.DataTables.Item("Reasons");
                string reasontype = dt.GetValue("U_ReasonType", rowNumber).Trim();
                // An empty type defaults to "SC" and is also written to the row, so the
                // after-choose and link handlers read the same type.
                if (string.IsNullOrEmpty(reasontype))
                {
                    dt.SetValue("U_ReasonType", rowNumber, "SC");
                    reasontype = "SC";
                }
                // All rows share one column, so its choose-from-list is set again for the current
                // row each time before the list opens.
                if (reasontype == "SC")
                {
                    ((EditTextColumn)col).ChooseFromListUID = "SCReasonCode";
                }
                else
                {
                    ((EditTextColumn)col).ChooseFromListUID = "DTReasonCode";
                }
                ((EditTextColumn)col).ChooseFromListAlias = "Code";
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "btnSave")
            {
                ((OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();
            }
            // Item "2" closes the form once its press has been handled.
            if (itemEvent.ItemUID == "2")
            {
                itemEvent.CurrentForm.Close();
            }
        }

        private void ChechIfWeMustNewRowInGrid(SAPbouiCOM.Form frm, int ROW)
        {
            OperationTimeRecAdjustmentReasonModel model = FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {
                // Freezing hides the reload from the screen, and the finally block unfreezes the
                // form even if loading throws.
                frm.Freeze(true);
                // Loading from the form first keeps the values just typed, which the reload below
                // would otherwise overwrite.
                model.LoadFromForm();//we Load curren state, to have no lost last typed data
                model.LoadToForm();//we must reload as a new row starts the table or grid
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This handler responds only to events from this form type.
            return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRecAdj";
        }
    }
}
