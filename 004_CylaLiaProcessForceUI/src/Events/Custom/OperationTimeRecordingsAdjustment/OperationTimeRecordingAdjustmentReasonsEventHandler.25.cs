/*
 * Handles events for forms of type "DORBEFEN_ReasTimeRecAdj", whose "EmplTmeRec" grid edits scrap
 * or rework reasons held in the "Reasons" data table. A model stored in FormDataHolder under the
 * form's UniqueID with key "Model" carries the data. Each changed grid cell reloads it from the
 * form and back, and the "btnSave" button persists it. Choose-from-list and link handlers pick the
 * scrap or rework variant from the row's U_ReasonType. That type is set to "SC" when the row has
 * none.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    class OperationTimeRecordingAdjustmentReasonsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Resize info is built once per handler instance, so OnFormResizeAfter can use it for
        /// every form this handler serves.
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
            var frm = itemEvent.CurrentForm;
            // Hidden forms are skipped, so a resize while the form is not visible leaves its
            // layout untouched.
            if (frm.Visible)
            {
                formresizer.Resize(ref frm);
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only a changed value inside the reasons grid starts the model round trip;
            // validations on other items are ignored.
            if ((itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged))
            {
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged)
                if (itemEvent.ColUID == "U_ReasonType")
                {
                    var frm = itemEvent.CurrentForm;
                    // The event gives a grid row, which GetDataTableRowIndex maps to the matching
                    // Reasons row before any value is written.
                    var Row = (frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    var Reasons = frm.DataSources.DataTables.Item("Reasons");
                    // Switching the reason type clears the code and its name, because a code
                    // picked from one type's list does not belong to the other.
                    Reasons.SetValue("U_ReasonCode", Row, "");
                    Reasons.SetValue("ReasonName", Row, "");
                }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                // A cancelled list returns no selection, so the row is left as it was.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;
                var frm = itemEvent.CurrentForm;
                var reasonGrid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                var Row = reasonGrid.GetDataTableRowIndex(itemEvent.Row);
                var reasons = frm.DataSources.DataTables.Item("Reasons");
                // Only the first selected object is used, filling both the code and its display
                // name.
                reasons.SetValue("U_ReasonCode", Row, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                reasons.SetValue("ReasonName", Row, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                // Opens the resource master data for the code in the "ResCode" user data source.
                // Cancelling the bubble stops the default link handling.
                FormOpener.OpenMasterDataForm("DORBEFEN_12", ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()), ObjectTypes.Resource, false);
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec")
            {
                if (itemEvent.ColUID == "U_ReasonCode")
                {
                    var frm = itemEvent.CurrentForm;
                    var reasonGrid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                    reasonGrid.Columns.Item("U_ReasonCode");
                    var Row = reasonGrid.GetDataTableRowIndex(itemEvent.Row);
                    var reasons = frm.DataSources.DataTables.Item("Reasons");
                    string reasonType = reasons.GetValue("U_ReasonType", Row).Trim();
                    string reasonCode = reasons.GetValue("U_ReasonCode", Row).Trim();
                    // Type "SC" opens the scrap reason form. Any other value, including an empty
                    // one, opens the rework reason form.
                    FormOpener.OpenMasterDataForm((reasonType == "SC") ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", reasonCode, (reasonType == "SC") ? ObjectTypes.ScrapReason : ObjectTypes.ReworkReason, false);
                    SetBubbleEvent(false);
                }
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                var frm = itemEvent.CurrentForm;
                var reasonGrid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                var reasonCodeColumn = reasonGrid.Columns.Item("U_ReasonCode");
                var Row = reasonGrid.GetDataTableRowIndex(itemEvent.Row);
                var reasons = frm.DataSources.DataTables.Item("Reasons");
                string reasonType = reasons.GetValue("U_ReasonType", Row).Trim();
                // A row with no type is given "SC" in the data table, so the list chosen here and
                // a later link press agree on the type.
                if (string.IsNullOrEmpty(reasonType))
                {
                    reasons.SetValue("U_ReasonType", Row, "SC");
                    reasonType = "SC";

                }
                // The column's list is switched before it opens: "SCReasonCode" for scrap,
                // "DTReasonCode" otherwise. Alias "Code" matches the field read back in
                // OnChooseFromListAfter.
                if (reasonType == "SC")
                {
                    ((object)reasonCodeColumn as EditTextColumn).ChooseFromListUID = "SCReasonCode";
                }
                else
                {
                    ((object)reasonCodeColumn as EditTextColumn).ChooseFromListUID = "DTReasonCode";
                }
                ((object)reasonCodeColumn as EditTextColumn).ChooseFromListAlias = "Code";
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "btnSave")
            {
                ((OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();
            }
            // Pressing item "2" closes the form, after a save if the same event came from
            // "btnSave".
            if (itemEvent.ItemUID == "2")
                itemEvent.CurrentForm.Close();
        }

        void ChechIfWeMustNewRowInGrid(SAPbouiCOM.Form frm, int ROW)
        {
            // The model must already be registered for this form's UniqueID before grid edits
            // arrive.
            OperationTimeRecAdjustmentReasonModel oview = FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {
                // Freezing hides the repaint while the model reloads the grid. The finally block
                // unfreezes the form even if loading throws.
                frm.Freeze(true);
                oview.LoadFromForm();
                oview.LoadToForm();
            }
            finally { frm.Freeze(false); }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for this form type, so other forms' events are not routed here.
            return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRecAdj";
        }
    }
}
