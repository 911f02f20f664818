/*
 * Handles SAP Business One item events for forms of type DORBEFEN_ReasTimeRecAdj, whose grid
 * "EmplTmeRec" is bound to the "Reasons" data table and holds a reason type, code and name per
 * row. Picking a reason type clears the row's code and name. Before the choose-from-list opens,
 * the code column is pointed at the list for that type, and afterwards the picked code and name
 * are written back. Link presses open master data forms, and edits to the grid round-trip through
 * the model stored in FormDataHolder under the form's UniqueID and the key "Model".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Models;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    class OperationTimeRecordingAdjustmentReasonsEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingAdjustmentReasonsEventHandler()
        {
            // Built in the constructor, so formresizer is set before any resize event reaches
            // OnFormResizeAfter.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            this.formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo("UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml");
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form frm = itemEvent.CurrentForm;
            if (frm.Visible)
                this.formresizer.Resize(ref frm);
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
            {
                // Only a changed grid value triggers the reload, so tabbing through cells without
                // editing does no work.
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
            };
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
            {
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                // GetDataTableRowIndex maps the visible grid row to its data table row, which can
                // differ once the grid is sorted or grouped.
                int ROW = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                SAPbouiCOM.DataTable dt = frm.DataSources.DataTables.Item("Reasons");
                // Clearing both fields stops a row from keeping a code that was chosen from the
                // other reason type's list.
                dt.SetValue("U_ReasonCode", ROW, "");
                dt.SetValue("ReasonName", ROW, "");
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                // SelectedObjects is null when the list closes without a choice, and the row is
                // then left unchanged.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;
                var frm = itemEvent.CurrentForm;
                var ROW = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                var dt = frm.DataSources.DataTables.Item("Reasons");
                // Only the first selected entry (index 0) is used, even if several were returned.
                dt.SetValue("U_ReasonCode", ROW, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                dt.SetValue("ReasonName", ROW, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
            }
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                IUserDataSource resCodeSource = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode");
                var val = resCodeSource.ValueEx.Trim();
                // The trimmed ResCode value is resolved to a resource code, with an empty string
                // as the first argument, before the DORBEFEN_12 form is opened.
                var resCode = CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetResourceCode("", val);
                FormOpener.OpenMasterDataForm("DORBEFEN_12", resCode);
                // Stops the default link handling, so only the form opened here appears.
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {
                var frm = itemEvent.CurrentForm;
                SAPbouiCOM.Grid grd = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid);
                var col = grd.Columns.Item("U_ReasonCode");
                var ROW = grd.GetDataTableRowIndex(itemEvent.Row);
                SAPbouiCOM.DataTable dt = frm.DataSources.DataTables.Item("Reasons");
                string code = dt.GetValue("U_ReasonType", ROW).Trim();
                string resCode = dt.GetValue("U_ReasonCode", ROW).Trim();
                // A type of "SC" opens the SC reason form, and any other value, including empty,
                // opens the RW reason form with the RW_Reason object type.
                FormOpener.OpenMasterDataForm(code == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", resCode, code == "SC" ? ObjectTypes.SC_Reason : ObjectTypes.RW_Reason);
                SetBubbleEvent(false);
            }


        }
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                var frm = itemEvent.CurrentForm;
                SAPbouiCOM.Grid grd = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid);

                var col = grd.Columns.Item("U_ReasonCode");
                var ROW = grd.GetDataTableRowIndex(itemEvent.Row);
                SAPbouiCOM.DataTable dt = frm.DataSources.DataTables.Item("Reasons");
                var codeValue = dt.GetValue("U_ReasonType", ROW);
                string code = codeValue.Trim();
                // An empty type is set to "SC" and written back to the row, so the list chosen
                // below and the stored type agree.
                if (string.IsNullOrEmpty(code))
                {
                    dt.SetValue("U_ReasonType", ROW, "SC");
                    code = "SC";
                }
                // Any type other than "SC" uses the DTReasonCode list.
                if (code == "SC")
                {
                    (col as SAPbouiCOM.EditTextColumn).ChooseFromListUID = "SCReasonCode";
                }
                else
                {
                    (col as SAPbouiCOM.EditTextColumn).ChooseFromListUID = "DTReasonCode";
                }
                (col as SAPbouiCOM.EditTextColumn).ChooseFromListAlias = "Code";
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "btnSave")
            {
                ((OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();
            }

            // Item "2" closes the form without saving the model.
            if (itemEvent.ItemUID == "2")
            {
                itemEvent.CurrentForm.Close();
            }
        }

        void ChechIfWeMustNewRowInGrid(SAPbouiCOM.Form frm, int ROW)
        {
            // The model must already be registered for this form's UniqueID under "Model".
            OperationTimeRecAdjustmentReasonModel model = FormDataHolder.GetResource(frm.UniqueID, "Model");

            try
            {
                // Freezing stops the form from redrawing while the model reads the grid and writes
                // it back. The finally block unfreezes it even if either call throws.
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
        /// Only events from forms whose FormTypeEx matches the EnableEvent attribute value are
        /// handled here.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRecAdj";
        }
    }
}
