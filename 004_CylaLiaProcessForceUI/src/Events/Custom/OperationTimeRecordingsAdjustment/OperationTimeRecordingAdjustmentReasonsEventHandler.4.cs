/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_ReasTimeRecAdj", whose grid
 * "EmplTmeRec" is bound to the "Reasons" data table of reason type, code and name per row. A
 * per-form model kept in FormDataHolder under "Model" holds the data: a changed grid is read into
 * it and written back, and "btnSave" saves it. Picking a reason runs in steps: a new type clears
 * code and name, the code column's choose-from-list is switched by type before it opens, and the
 * chosen Code and Name are copied in after. Link presses open master data forms and stop the
 * event.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using System;
using CylaLia.ProcessForce.API.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    class OperationTimeRecordingAdjustmentReasonsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Builds the resize layout once per handler instance from the form's XML definition;
        /// OnFormResizeAfter depends on it being set.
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
            // Resizing is applied only while the form is shown.
            if (frm.Visible)
                formresizer.Resize(ref frm);
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only a real edit in the grid triggers the model round trip.
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
            {
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row); 
            }
        }       

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
            {
                var f = itemEvent.CurrentForm;
                // The grid row is mapped to its data table row, since the two indexes can differ
                // when the grid is sorted or grouped.
                var rowIndex = (f.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                var dt = f.DataSources.DataTables.Item("Reasons");
                // Clears the code and name so a code picked from the previous type's list does not
                // stay on the row.
                dt.SetValue("U_ReasonCode", rowIndex, "");
                dt.SetValue("ReasonName", rowIndex, "");
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                // A cancelled choose-from-list leaves SelectedObjects null, so nothing is written.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;

                var f = itemEvent.CurrentForm;
                var grid = (f.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid);
                var rowIndex = grid.GetDataTableRowIndex(itemEvent.Row);
                var dt = f.DataSources.DataTables.Item("Reasons");
                // Only the first selected object is used.
                dt.SetValue("U_ReasonCode", rowIndex, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                dt.SetValue("ReasonName", rowIndex, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                // The resource code is resolved from the trimmed "ResCode" user data source and
                // opened as a work centre.
                FormOpener.OpenMasterDataForm("DORBEFEN_12",
                ItemUtils.Technology.GetResourceCode("",
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()),
                API.Core.ObjectTypes.OWorkCentre);

                // Stops the default link handling so only this form opens.
                SetBubbleEvent(false);
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {
                var f = itemEvent.CurrentForm;
                var grid = (f.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid);
                var codeColumn = grid.Columns.Item("U_ReasonCode");
                var rowIndex = grid.GetDataTableRowIndex(itemEvent.Row);
                var dt = f.DataSources.DataTables.Item("Reasons");

                string reasonType = ((string)dt.GetValue("U_ReasonType", rowIndex)).Trim();
                string reasonCode = ((string)dt.GetValue("U_ReasonCode", rowIndex)).Trim();

                // Type "SC" opens the scheduling reason form; any other value, including empty,
                // opens the rework reason form.
                FormOpener.OpenMasterDataForm(reasonType == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason",
                    reasonCode,
                    reasonType == "SC" ? ObjectTypes.OSchedulingReason : ObjectTypes.OReworkReason);
                SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                var f = itemEvent.CurrentForm;
                var grid = (f.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid);
                var codeColumn = grid.Columns.Item("U_ReasonCode");
                var rowIndex = grid.GetDataTableRowIndex(itemEvent.Row);
                var dt = f.DataSources.DataTables.Item("Reasons");

                string reasonType = ((string)dt.GetValue("U_ReasonType", rowIndex)).Trim();
                // An empty type defaults to "SC" in both the row and the local value, so the list
                // chosen below matches what the row stores.
                if (string.IsNullOrEmpty(reasonType))
                {
                    dt.SetValue("U_ReasonType", rowIndex, "SC");
                    reasonType = "SC";
                }

                // Any type other than "SC" uses the "DTReasonCode" list.
                if (reasonType == "SC")
                    (codeColumn as SAPbouiCOM.EditTextColumn).ChooseFromListUID = "SCReasonCode";
                else
                    (codeColumn as SAPbouiCOM.EditTextColumn).ChooseFromListUID = "DTReasonCode";

                (codeColumn as SAPbouiCOM.EditTextColumn).ChooseFromListAlias = "Code";

            }

        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "btnSave")
            {
                // The cast assumes the model was stored for this form's UniqueID; a missing entry
                // fails here.
                var model = (OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model");

                model.Save();

                
            }
            // Item "2" is the standard Cancel button UID in SAP Business One forms.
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
                // Freezing stops repainting during the reload; the finally block unfreezes the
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


        /// <summary>
        /// Restricts this handler to forms of its own type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            var result = itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRecAdj";
            return result;
        }

    }
}
