/*
 * Handles item events for forms of type DORBEFEN_ReasTimeRec, whose grid "EmplTmeRec" shows rows
 * of the "Reasons" data table, each with a reason type, reason code and reason name. Before a
 * choose-from-list opens, the row's type decides which list is used, and afterwards the chosen
 * code and name are written into that row; changing the type clears both. Link presses open the
 * matching master data form, and the default handling is suppressed. The form's model, kept in
 * FormDataHolder under "Model", is read from the form and written back after a grid edit, and
 * saved on btnSave.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.Core;
namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_ReasTimeRec")]
    class OperationTimeRecordingReasonsEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingReasonsEventHandler()
            : base()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {

            // The resizer is built once per handler from the form's XML layout and reused on every
            // resize event.
            this.formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo("UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml");

        }
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form frm = itemEvent.CurrentForm;

            // Forms that are not visible are skipped.
            if (frm.Visible)
               formresizer.Resize(ref frm);
           
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
            {
                // Runs only when a grid cell really changed, not on every validate.
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
            }
        }
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
            {
                Form frm = itemEvent.CurrentForm;
                // Grid rows and data table rows can be numbered differently, so the grid row is
                // mapped to its data table row before any value is written.
                var ROW = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                SAPbouiCOM.DataTable ResData = frm.DataSources.DataTables.Item("Reasons");
                // Code and name are emptied so that a code chosen under the old type does not stay
                // with the new type.
                ResData.SetValue("U_ReasonCode", ROW, "");
                ResData.SetValue("ReasonName", ROW, "");
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                // No selection comes back as null, and the row is then left unchanged.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;
                Form frm = itemEvent.CurrentForm;
                var ROW = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                SAPbouiCOM.DataTable ResData = frm.DataSources.DataTables.Item("Reasons");
                // Only the first selected object, index 0, is used.
                ResData.SetValue("U_ReasonCode", ROW, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                ResData.SetValue("ReasonName", ROW, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
            }
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                // The resource code is looked up from the trimmed "ResCode" value before the
                // resource form opens; stopping the bubble keeps the default link action from
                // running too.
                FormOpener.OpenMasterDataForm("DORBEFEN_12", Tools.ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()), ObjectTypes.otResource);
                SetBubbleEvent(false);
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {
                Form frm = itemEvent.CurrentForm;
                var grid = frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;

                GridColumn clmn = grid.Columns.Item("U_ReasonCode");
                int ROW = grid.GetDataTableRowIndex(itemEvent.Row);
                SAPbouiCOM.DataTable ResData = frm.DataSources.DataTables.Item("Reasons");
                string type = ResData.GetValue("U_ReasonType", ROW).Trim();
                string code = ResData.GetValue("U_ReasonCode", ROW).Trim();
                // Only type "SC" opens a scrap reason, and every other value, empty included,
                // opens a rework reason.
                FormOpener.OpenMasterDataForm(type == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", code, type == "SC" ? ObjectTypes.otScrapReason : ObjectTypes.otReworkReason);
                SetBubbleEvent(false);
            }
        }
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                Form frm = itemEvent.CurrentForm;
                var grid = frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;

                GridColumn clmn = grid.Columns.Item("U_ReasonCode");
                int ROW = grid.GetDataTableRowIndex(itemEvent.Row);
                SAPbouiCOM.DataTable ResData = frm.DataSources.DataTables.Item("Reasons");
                string type = ResData.GetValue("U_ReasonType", ROW).Trim();
                // An empty type becomes "SC" both in the table and locally, so the list chosen and
                // the stored type agree.
                if (String.IsNullOrEmpty(type))
                {
                    ResData.SetValue("U_ReasonType", ROW, "SC");
                    type = "SC";
                }
                // Any type other than "SC" uses the DTReasonCode list, and the choice is made
                // again each time the list opens.
                if (type == "SC")
                    (clmn as EditTextColumn).ChooseFromListUID = "SCReasonCode";
                else
                    (clmn as EditTextColumn).ChooseFromListUID = "DTReasonCode";
                (clmn as EditTextColumn).ChooseFromListAlias = "Code";
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "btnSave")
            {

                ((OperationTimeRecReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();


            }
            // Item "2" closes the form after it is pressed, without saving.
            if (itemEvent.ItemUID == "2")
                itemEvent.CurrentForm.Close();

        }
        private void ChechIfWeMustNewRowInGrid(Form frm, int ROW)
        {
            // The model must already be stored for this form's unique ID; a missing one fails at
            // LoadFromForm.
            OperationTimeRecReasonModel Model = FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {
                // The form is frozen while it is rebuilt, and the finally block unfreezes it even
                // if loading throws.
                frm.Freeze(true);
                // Form values are read into the model first, then written back, so the grid shows
                // the model's state.
                Model.LoadFromForm();
                Model.LoadToForm();
            }
            finally
            {
                frm.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type are not handled here.
            return (itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRec");
        }
    }
}
