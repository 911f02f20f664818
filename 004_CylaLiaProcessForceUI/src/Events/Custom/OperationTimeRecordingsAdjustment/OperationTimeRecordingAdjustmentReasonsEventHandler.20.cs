/*
 * Handles SAP Business One item events for the form type "DORBEFEN_ReasTimeRecAdj", whose grid
 * "EmplTmeRec" shows the "Reasons" data table of reasons for time recording adjustments. Each
 * row's reason type decides which choose-from-list fills its code and which master data form its
 * code link opens, and changing the type clears the code and name. Saving and grid rebuilds both
 * go through a model taken from FormDataHolder under the form's unique ID and the key "Model", so
 * that model must be stored before these events arrive.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent(formUID: "DORBEFEN_ReasTimeRecAdj")]
    [LogAspect.Logging(LogAspect.LoggingLevel.Development)]
    class OperationTimeRecordingAdjustmentReasonsEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingAdjustmentReasonsEventHandler()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // Set once in the constructor; OnFormResizeAfter uses it, so it must exist before any
            // resize event.
            formresizer = new FormResizeInfo(@"UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;

            // Hidden forms are not laid out; resizing runs only once the form is visible.
            if (frm.Visible)
            {
                formresizer.Resize(ref frm);

            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
            {
                // A changed grid cell rebuilds the whole grid through the model, which is how an
                // extra row can appear.
                ChechIfWeMustNewRowInGrid(frm: itemEvent.CurrentForm, ROW: itemEvent.Row);

            }

        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
            {
                var frm = itemEvent.CurrentForm;
                // The event gives a grid row; GetDataTableRowIndex turns it into the data table
                // row, which need not match the row shown, and that row index is what userId
                // holds.
                var userId = (frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                var dt = frm.DataSources.DataTables.Item("Reasons");
                // A code picked under one reason type would not fit the other, so the code and its
                // name are emptied.
                dt.SetValue("U_ReasonCode", userId, "");
                dt.SetValue("ReasonName", userId, "");
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                // Closing the list without a pick gives no selected objects, and nothing is
                // written.
                if (itemEvent.CFL_Event.SelectedObjects == null) return;

                var frm = itemEvent.CurrentForm;

                var userId = (frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);

                var dt = frm.DataSources.DataTables.Item("Reasons");

                // Only the first selected object, index 0, is copied into the row.
                dt.SetValue("U_ReasonCode", userId, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                dt.SetValue("ReasonName", userId, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));

            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                // The trimmed value of the "ResCode" user data source goes through
                // GetResourceCode, with an empty first argument, before the resource form opens.
                FormOpener.OpenMasterDataForm("DORBEFEN_12",
                    API.Tools.ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()),
                    API.Core.ObjectTypes.Resource);

                // Stops the default handling so only the form opened above is shown.
                SetBubbleEvent(bubbleEvent: false);

            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {
                var frm = itemEvent.CurrentForm;
                var grd = (frm.Items.Item("EmplTmeRec").Specific as Grid);
                var cl = grd.Columns.Item("U_ReasonCode");
                var ROW = grd.GetDataTableRowIndex(itemEvent.Row);
                var dt = frm.DataSources.DataTables.Item("Reasons");
                var type = dt.GetValue("U_ReasonType", ROW).ToString().Trim();
                var code = dt.GetValue("U_ReasonCode", ROW).ToString().Trim();
                // Type "SC" opens the stoppage reason form; any other value, empty included, opens
                // the rework form.
                FormOpener.OpenMasterDataForm(type == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", code, type == "SC" ? API.Core.ObjectTypes.StoppageReason : API.Core.ObjectTypes.Rework);

                SetBubbleEvent(bubbleEvent: false);

            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                var frm = itemEvent.CurrentForm;
                var grd = (frm.Items.Item("EmplTmeRec").Specific as Grid);
                var cl = grd.Columns.Item("U_ReasonCode");
                var ROW = grd.GetDataTableRowIndex(itemEvent.Row);
                var dt = frm.DataSources.DataTables.Item("Reasons");
                var type = dt.GetValue("U_ReasonType", ROW).ToString().Trim();
                // An empty type is written back as "SC", so the list chosen below and the stored
                // type agree.
                if (string.IsNullOrEmpty(type))
                {
                    dt.SetValue("U_ReasonType", ROW, "SC");
                    type = "SC";
                }

                // "SC" uses the "SCReasonCode" list; every other type uses "DTReasonCode".
                if (type == "SC")
                {
                    (cl as EditTextColumn).ChooseFromListUID = "SCReasonCode";
                }
                else
                {
                    (cl as EditTextColumn).ChooseFromListUID = "DTReasonCode";
                }

                (cl as EditTextColumn).ChooseFromListAlias = "Code";

            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "btnSave")
            {               
                var model = (OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model");
                model.Save();
            }


            // Item "2" is the standard Cancel button of a Business One form; pressing it closes
            // the form.
            if (itemEvent.ItemUID == "2")
            {
                itemEvent.CurrentForm.Close();
            }
        }

        private void ChechIfWeMustNewRowInGrid(Form frm, int ROW)
        {

            var model = (OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {
                // Freezing stops redraws while the model reads the grid and writes it back; the
                // finally block unfreezes even if loading throws, so the form is not left frozen.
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
            // Only events from this form type are taken by this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRecAdj";
        } 

    }
}
