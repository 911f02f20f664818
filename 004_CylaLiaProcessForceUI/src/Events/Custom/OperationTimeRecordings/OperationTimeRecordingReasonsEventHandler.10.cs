/*
 * Reacts to SAPbouiCOM item events on the operation time recording reasons form, keeping the
 * "Reasons" data table behind grid "EmplTmeRec" consistent as users pick reason types and codes.
 * Before a choose-from-list opens, the handler picks the list from the row's reason type, treating
 * a blank type as "SC". After the list closes, it writes the chosen Code and Name back to the row.
 * Changing the type clears both values. Grid edits and the save button go through the model kept
 * in FormDataHolder under the form's UniqueID and key "Model", and link arrows open master data
 * forms in place of the default action.
 */
using System;
using System.Windows.Forms;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    /// <summary>
    /// Handles the operation time recording reasons form; HandleEvent limits it to form type
    /// "DORBEFEN_ReasTimeRec", matching the attribute.
    /// </summary>
    [EnableEvent("DORBEFEN_ReasTimeRec")]
    class OperationTimeRecordingReasonsEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingReasonsEventHandler() : base()
        {
            // Resize info is built once per handler instance from the form XML, so every later
            // resize event reuses it.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            formresizer = new Core.UI.Tools.FormResizeInfo("UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            // Resize events for a form that is not visible are ignored.
            if (form.Visible)
                formresizer.Resize(ref form);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only a real change in the grid triggers the model reload; validating an unchanged
            // cell does nothing.
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
            {
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
            {
                var frm = itemEvent.CurrentForm;
                // The grid row is mapped to its data table row before writing, since the table is
                // addressed by its own row index.
                int row = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                var tbl = frm.DataSources.DataTables.Item("Reasons");
                // Clearing the code and name stops a code chosen under the old reason type from
                // remaining under the new one.
                tbl.SetValue("U_ReasonCode", row, "");
                tbl.SetValue("ReasonName", row, "");
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                // When the list returns no selection, the row is left as it was.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;

                var frm = itemEvent.CurrentForm;
                int row = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                var tbl = frm.DataSources.DataTables.Item("Reasons");
                // Only the first selected object, index 0, is copied into the row.
                tbl.SetValue("U_ReasonCode", row, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                tbl.SetValue("ReasonName", row, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == ("lnkResCode"))
            {
                CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm(
                    "DORBEFEN_12",
                    API.Tools.ItemUtils.Technology.GetResourceCode(string.Empty, itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()),
                    ObjectTypes.Resource,
                    false);
                // Disabling bubbling stops the default link handling after the resource form has
                // been opened here.
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if(itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {
                var frm = itemEvent.CurrentForm;
                var grid = frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;
                var column = grid.Columns.Item("U_ReasonCode");
                int row = grid.GetDataTableRowIndex(itemEvent.Row);
                var tbl = frm.DataSources.DataTables.Item("Reasons");
                string reasonType = ((string)tbl.GetValue("U_ReasonType", row)).Trim();
                string reasonCode = ((string)tbl.GetValue("U_ReasonCode", row)).Trim();

                // A type of "SC" opens the scrap reason form, and any other value opens the rework
                // reason form.
                CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm(
                    reasonType == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason",
                    reasonCode,
                    reasonType == "SC" ? ObjectTypes.ScrapReason : ObjectTypes.ReworkReason,
                    false);
                SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                var frm = itemEvent.CurrentForm;
                var grid = frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;
                var column =  grid.Columns.Item("U_ReasonCode");
                int row = grid.GetDataTableRowIndex(itemEvent.Row);
                var tbl = frm.DataSources.DataTables.Item("Reasons");
                string reasonType = ((string)tbl.GetValue("U_ReasonType", row)).Trim();

                // A blank type is written back as "SC" so the table and the chosen list agree for
                // this row.
                if(String.IsNullOrEmpty(reasonType))
                {
                    tbl.SetValue("U_ReasonType", row, "SC");
                    reasonType = "SC";
                }

                // "SC" rows use the SCReasonCode list and all other types use DTReasonCode; the
                // alias "Code" is the field put into the cell.
                if (reasonType == "SC")
                {
                    ((SAPbouiCOM.EditTextColumn)column).ChooseFromListUID = "SCReasonCode";
                }
                else
                {
                    ((SAPbouiCOM.EditTextColumn)column).ChooseFromListUID = "DTReasonCode";
                }
                ((SAPbouiCOM.EditTextColumn)column).ChooseFromListAlias = "Code";
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The model is looked up by the form's UniqueID and must already be stored under
            // "Model", or the cast call fails.
            if(itemEvent.ItemUID == "btnSave")
			{
                ((OperationTimeRecReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();
            }

            // Item "2" closes the form explicitly once its press has been handled.
            if (itemEvent.ItemUID == "2")
            {
                var form = itemEvent.CurrentForm;
                form.Close();
            }
        }

        private void ChechIfWeMustNewRowInGrid(SAPbouiCOM.Form frm, int ROW)
        {
            // The model is loaded from the form and then written back, so the grid is refreshed
            // from the model's view of the current data.
            OperationTimeRecReasonModel model = FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {
                // Freezing hides the intermediate redraws, and the finally block unfreezes the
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
            // Only events from form type "DORBEFEN_ReasTimeRec" reach this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRec";
        }
    }
}
