/*
 * Handles SAP Business One item events for one form type, whose "EmplTmeRec" grid is bound to the
 * "Reasons" data table, one row per reason type and code. Choosing a type clears that row's code.
 * Before a reason code list opens, the row's type decides which list the code column uses, and
 * after a pick the chosen Code and Name are written into the row. Link presses open master data
 * forms and stop further handling. A model stored in FormDataHolder under the form's UniqueID and
 * key "Model" is reloaded when the grid changes and saved on btnSave, so it must be registered
 * before these events fire.
 */
using System;
using CylaLia.Core.UI;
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
    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    [Log]
    internal class OperationTimeRecordingAdjustmentReasonsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Builds the resize layout once per handler instance, so OnFormResizeAfter can use it.
        /// </summary>
        public OperationTimeRecordingAdjustmentReasonsEventHandler()
        {
            InitializeFormResizeInfo();
        }

        /// <summary>
        /// Round-trips the model from the form and back while the form is frozen; the finally block
        /// unfreezes it even if loading throws.
        /// </summary>
        private void ChechIfWeMustNewRowInGrid(Form frm, int ROW)
        {
            var model = (OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {
                frm.Freeze(true);
                model.LoadFromForm();
                model.LoadToForm();
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public void InitializeFormResizeInfo()
        {
            // The form's XML definition is the layout reference that Resize uses.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(
                @"UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            // Resizing is skipped while the form is hidden.
            if (frm.Visible)
                formresizer.Resize(ref frm);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only changed values in the grid trigger the reload.
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged &&
                itemEvent.ColUID == "U_ReasonType")
            {
                var frm = itemEvent.CurrentForm;
                // Grid rows and data table rows can differ, so the grid row is mapped before the
                // table is written.
                var ROW = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(
                    itemEvent.Row);
                var dt = frm.DataSources.DataTables.Item("Reasons");
                // The old code and name belonged to the previous reason type, so both are blanked.
                dt.SetValue("U_ReasonCode", ROW, string.Empty);
                dt.SetValue("ReasonName", ROW, string.Empty);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
                if (itemEvent.CFL_Event.SelectedObjects != null)
                {
                    var frm = itemEvent.CurrentForm;
                    var ROW = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(
                        itemEvent.Row);
                    var dt = frm.DataSources.DataTables.Item("Reasons");
                    // Only the first selected object (index 0) is used, even if several are
                    // chosen.
                    dt.SetValue("U_ReasonCode", ROW, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                    dt.SetValue("ReasonName", ROW, itemEvent.CFL_Event.SelectedObjects.GetValue("Name",0));
                }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                // The trimmed ResCode value is passed through GetResourceCode before the resource
                // master data form opens.
                FormOpener.OpenMasterDataForm("DORBEFEN_12",
                    ItemUtils.Technology.GetResourceCode(string.Empty,
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()),
                    ObjectTypes.Resources, false);
                // Stops the event here so no further handling runs after this form has opened.
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" &&
                itemEvent.ColUID == "U_ReasonCode")
            {
                var frm = itemEvent.CurrentForm;
                var grd = frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;
                grd.Columns.Item("U_ReasonCode");
                var ROW = grd.GetDataTableRowIndex(itemEvent.Row);
                var dt = frm.DataSources.DataTables.Item("Reasons");
                string type = (dt.GetValue("U_ReasonType", ROW)).Trim();
                string code = (dt.GetValue("U_ReasonCode", ROW)).Trim();
                // A type of "SC" opens the scrap reason form; every other value, including an
                // empty one, opens the rework reason form.
                FormOpener.OpenMasterDataForm(
                    type == "SC"
                        ? "DORBEFEN_SCReason"
                        : "DORBEFEN_RWReason",
                    code, type == "SC" ? ObjectTypes.ScrapReasons : ObjectTypes.ReworkReasons, false);
                SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                var frm = itemEvent.CurrentForm;
                var grd = frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;
                var gridColUseWhichReason = grd.Columns.Item("U_ReasonCode");
                var ROW = grd.GetDataTableRowIndex(itemEvent.Row);
                var dt = frm.DataSources.DataTables.Item("Reasons");
                string type = (dt.GetValue("U_ReasonType", ROW)).Trim();
                // An empty type defaults to "SC" both in the row and in the local variable, so the
                // list chosen below matches what the row now holds.
                if (string.IsNullOrEmpty(type))
                {
                    dt.SetValue("U_ReasonType", ROW, "SC");
                    type = "SC";
                }

                // For example, type "SC" binds the column to "SCReasonCode", while "RW" or any
                // other value binds it to "DTReasonCode".
                if (type == "SC")
                    (gridColUseWhichReason as EditTextColumn).ChooseFromListUID = "SCReasonCode";
                else
                    (gridColUseWhichReason as EditTextColumn).ChooseFromListUID = "DTReasonCode";
                (gridColUseWhichReason as EditTextColumn).ChooseFromListAlias = "Code";
            }
        }


        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "btnSave")
                ((OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID,
                    "Model")).Save();
            // Item "2" closes the form once its press has been handled.
            if (itemEvent.ItemUID == "2")
                itemEvent.CurrentForm.Close();
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to the one form type it was written for.
            return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRecAdj";
        }
    }
}
