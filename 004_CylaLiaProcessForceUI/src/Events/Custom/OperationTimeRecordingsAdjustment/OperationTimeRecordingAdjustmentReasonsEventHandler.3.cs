/*
 * Handles SAP Business One UI item events for the "DORBEFEN_ReasTimeRecAdj" form, which edits
 * reason rows in a grid bound to the "Reasons" data table. HandleEvent limits the handler to that
 * form type, and the constructor loads the resize layout that OnFormResizeAfter applies. The
 * reason type combo and the choose-from-list events keep each row's reason code and name in line
 * with its type. Changing the type clears them, opening the list picks the list for the type, and
 * a selection writes Code and Name back. A model kept per form under the key "Model" in
 * FormDataHolder is reloaded after grid edits and saved when btnSave is pressed.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Packages.OperationTimeRecording;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Reflection;
using SAPbobsCOM;
using SAPbouiCOM;
using System;


namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    class OperationTimeRecordingAdjustmentReasonsEventHandler: ApplicationItemEvent
    {
      public  OperationTimeRecordingAdjustmentReasonsEventHandler()
        {
            InitializeFormResizeInfo();
        }

        [Log]
        public   void InitializeFormResizeInfo()
        {
            // The layout comes from the form's XML definition and is built once per handler
            // instance, so every resize reuses the same rules.
            formresizer = new global::CylaLia.Core.UI.Tools.FormResizeInfo("UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml");
        }
        [Log]

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
            // Only a visible form is resized.
            if (oForm.Visible)
                formresizer.Resize(ref oForm);
        }
        [Log]
        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Any changed value in the grid triggers a full round trip through the model,
            // whichever column was edited.
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
            {
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
            }
        }
        [Log]
        public override void OnComboSelectAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

            if (itemEvent.ItemChanged)
                if (itemEvent.ColUID == "U_ReasonType")
                {
                    SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                    // The grid row from the event is turned into a data table row index before the
                    // data table is written.
                    int ItemNum = (oForm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);

                    SAPbouiCOM.DataTable DT = oForm.DataSources.DataTables.Item("Reasons");

                    // Clearing both code and name stops a code chosen for the old reason type from
                    // staying on a row that now has a different type.
                    DT.SetValue("U_ReasonCode", ItemNum, "");
                    DT.SetValue("ReasonName", ItemNum, "");
                }
        }
        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                // SelectedObjects is null when the list closes without a choice, and then the row
                // is left unchanged.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                int ItemNum = (oForm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                SAPbouiCOM.DataTable DT = oForm.DataSources.DataTables.Item("Reasons");
                // Only the first selected object, index 0, is written to the row.
                DT.SetValue("U_ReasonCode", ItemNum, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                DT.SetValue("ReasonName", ItemNum, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
            }
        }
        [Log]
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                // The resource code is looked up from the trimmed "ResCode" user data source.
                // SetBubbleEvent(false) then stops the default link handling.
                FormOpener.OpenMasterDataForm("DORBEFEN_12", ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()), CylaLia.ProcessForce.API.Core.ObjectTypes.Resource, false);
                SetBubbleEvent(false);
            }
        }

        [Log]
        public override void OnMatrixLinkPressedBefore(
          string FormUID,
          ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                SAPbouiCOM.Grid grid = oForm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;
                grid.Columns.Item("U_ReasonCode");
                
                int ItemNum = grid.GetDataTableRowIndex(itemEvent.Row);
                SAPbouiCOM.DataTable DT = oForm.DataSources.DataTables.Item("Reasons");
                string ReasonType = DT.GetValue("U_ReasonType", ItemNum).Trim();
                string ReasonCode = DT.GetValue("U_ReasonCode", ItemNum).Trim();
                // Type "SC" opens the scrap reason form, and any other value, even an empty one,
                // opens the rework reason form.
                FormOpener.OpenMasterDataForm(ReasonType == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", ReasonCode, ReasonType == "SC" ? ObjectTypes.ScrapReasonTypes : ObjectTypes.ReworkReasonTypes, false);
                SetBubbleEvent(false);
            }
        }

        [Log]
        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                SAPbouiCOM.Grid grid = oForm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;
                var column = grid.Columns.Item("U_ReasonCode") as SAPbouiCOM.EditTextColumn;

                int ItemNum = grid.GetDataTableRowIndex(itemEvent.Row);
                SAPbouiCOM.DataTable DT = oForm.DataSources.DataTables.Item("Reasons");
                string ReasonType = DT.GetValue("U_ReasonType", ItemNum).Trim();
                // A row with no type yet gets "SC" in the data table, so the type shown matches
                // the list that is opened.
                if (string.IsNullOrEmpty(ReasonType))
                {
                    DT.SetValue("U_ReasonType", ItemNum, "SC");
                    ReasonType = "SC";
                }

                // Any type other than "SC" uses the "DTReasonCode" list. The list UID is set just
                // before the list opens, so it follows the current row's type.
                if (ReasonType == "SC")
                    column.ChooseFromListUID = "SCReasonCode";
                else
                    column.ChooseFromListUID = "DTReasonCode";
                column.ChooseFromListAlias = "Code";
            }
        }
        [Log]
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // The model is fetched by the form's UniqueID and cast before Save is called.
            if (itemEvent.ItemUID == "btnSave") ((OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();
            if (itemEvent.ItemUID == "2") itemEvent.CurrentForm.Close();
        }

        private void ChechIfWeMustNewRowInGrid(SAPbouiCOM.Form frm, int ROW)
        {
            // LoadFromForm reads the edited grid into the model, and LoadToForm writes it back,
            // which rebuilds the grid rows.
            OperationTimeRecAdjustmentReasonModel model = FormDataHolder.GetResource(frm.UniqueID, "Model");

            try
            {
                // Freezing stops the form from redrawing during the reload. The finally block
                // unfreezes it even if a load throws.
                frm.Freeze(true);
                model.LoadFromForm();
                model.LoadToForm();
            }
            finally {
                frm.Freeze(false);
            }

        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool res;
            // True only for this form type, so events from other forms pass this handler by.
            res = itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRecAdj";
            return res;

        }

    }
}
