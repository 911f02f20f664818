/*
 * Handles item events for forms of type "DORBEFEN_ReasTimeRec", whose "EmplTmeRec" grid shows rows
 * of the "Reasons" data table. Each row's reason type decides which choose-from-list fills its
 * code and which master data form its link opens. Changing the type clears the row's code and
 * name. Any edit in the grid round-trips the form through the model stored as "Model" in
 * FormDataHolder, and the save button calls that model's Save, so a model must already be stored
 * under the form's UniqueID.
 */
using CylaLia.Core.UI.Events;
using System;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.BubbleMessages;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Messages;
using Newtonsoft.Json;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.UI.Controls;
using SAPbouiCOM;
using Message = SAPbouiCOM.Framework.Message;
using ItemEvent = CylaLia.Core.UI.Events.ItemEvent;
using CylaLia.Core.UI.Attributes.Mapping;
using SAPbouiCOM.Framework;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_ReasTimeRec")]
    internal class OperationTimeRecordingReasonsEventHandler : ApplicationItemEvent
    {
    
        /// <summary>
        /// Resize info is built once per handler instance, so OnFormResizeAfter can use it without
        /// checking for null.
        /// </summary>
        public OperationTimeRecordingReasonsEventHandler() : base() { InitializeFormResizeInfo(); }
        public void InitializeFormResizeInfo()
        {
            formresizer = new Core.UI.Tools.FormResizeInfo(@"UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            // Hidden forms are skipped, so only a visible form is laid out.
            if (frm.Visible) formresizer.Resize(ref frm);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Fires only when the grid value really changed; the model reload then rebuilds the
            // grid rows.
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
            {
                var frm = itemEvent.CurrentForm;

                // Grid row numbers are mapped to data table row indexes so the write hits the
                // record shown on that grid row.
                var row = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                DataTable reasonTable = frm.DataSources.DataTables.Item("Reasons");
                // Code and name are blanked because a code picked under the old type belongs to
                // the other reason list.
                reasonTable.SetValue("U_ReasonCode", row, "");
                reasonTable.SetValue("ReasonName", row, "");
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                // SelectedObjects is null when the list closes without a choice, and the row is
                // left unchanged.
                if (itemEvent.CFL_Event.SelectedObjects == null) return;
                var frm = itemEvent.CurrentForm;

                var row = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                DataTable reasonTable = frm.DataSources.DataTables.Item("Reasons");
                // Only the first selected object is used, even if several were picked.
                reasonTable.SetValue("U_ReasonCode", row, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                reasonTable.SetValue("ReasonName", row, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                // Opens the resource master data form for the trimmed value of the "ResCode" user
                // data source, run through GetResourceCode.
                FormOpener.OpenMasterDataForm("DORBEFEN_12", API.Tools.ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()));
                // Cancels the default link handling, so only the form opened above appears.
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {
                var frm = itemEvent.CurrentForm;
                var matrix = frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;
                var column = matrix.Columns.Item("U_ReasonCode");

                var row = matrix.GetDataTableRowIndex(itemEvent.Row);
                DataTable reasonTable = frm.DataSources.DataTables.Item("Reasons");
                var type = (reasonTable.GetValue("U_ReasonType", row) as string).Trim();
                var key = (reasonTable.GetValue("U_ReasonCode", row) as string).Trim();

                // Type "SC" opens the SC reason form; any other value, including empty, opens the
                // RW reason form with the row's code as key.
                FormOpener.OpenMasterDataForm(type == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", key, type == "SC" ? ObjectTypes.DorbeFen_SCReason:ObjectTypes.DorbeFen_RWReason);
                SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                var frm = itemEvent.CurrentForm;
                var matrix = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid);
                var column = matrix.Columns.Item("U_ReasonCode");

                var row = matrix.GetDataTableRowIndex(itemEvent.Row);
                DataTable reasonTable = frm.DataSources.DataTables.Item("Reasons");
                var type = (reasonTable.GetValue("U_ReasonType", row) as string).Trim();
                // A row with no type defaults to "SC", which is also written back to the table so
                // the grid shows what the list will use.
                if (String.IsNullOrEmpty(type))
                {
                    reasonTable.SetValue("U_ReasonType", row, "SC");
                    type = "SC";
                }

                // The list is switched on the column before it opens, so the picker matches the
                // row's type; any non-"SC" type uses "DTReasonCode".
                if (type == "SC")
                    (column as EditTextColumn).ChooseFromListUID = "SCReasonCode";
                else
                    (column as EditTextColumn).ChooseFromListUID = "DTReasonCode";

                (column as EditTextColumn).ChooseFromListAlias = "Code";
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Save is run on the model held for this form, not on the raw data table.
            if (itemEvent.ItemUID == "btnSave")
            {
                ((OperationTimeRecReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();
            }
            // Item "2" closes the form after its press is processed.
            if (itemEvent.ItemUID == "2")
            {
                itemEvent.CurrentForm.Close();
            }
        }
        /// <summary>
        /// LoadFromForm must run before LoadToForm so that the user's edits are taken into the
        /// model before the form is rewritten from it.
        /// </summary>
        private void ChechIfWeMustNewRowInGrid(Form frm, int ROW)
        {
            var model = (OperationTimeRecReasonModel)FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {
                // Freezing hides the redraw during the reload, and the finally block unfreezes the
                // form even if a load throws.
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
            // Only events from the "DORBEFEN_ReasTimeRec" form type reach this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRec";
        }


    }
}
