/*
 * Handles item events for forms of type "DORBEFEN_ReasTimeRecAdj", whose grid "EmplTmeRec" is read
 * and written through the form's "Reasons" data table. Combo and choose-from-list events keep each
 * row's reason type, code and name in step, always mapping the grid's row number to a data table
 * row first. Before the list opens, the row's reason type picks which list the code column uses,
 * and link presses open the matching master data form. A model kept per form under "Model" in
 * FormDataHolder is reloaded after grid edits and saved by the save button.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using Microsoft.CSharp.RuntimeBinder;
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Events.UI;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Models;
using CylaLia.ProcessForce.API.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    class OperationTimeRecordingAdjustmentReasonsEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingAdjustmentReasonsEventHandler()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // Layout taken from the form's XML definition; Resize uses it to place items when the
            // form size changes.
            this.formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo("UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml");
        }

        #region Event Handling

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
            // Hidden forms are skipped, so a resize event on a form that is not shown moves
            // nothing.
            if (oForm.Visible)
            {
                this.formresizer.Resize(ref oForm);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only a real change to the grid starts the model reload; validations that change
            // nothing do no work.
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
            {
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
            {

                Form frm = itemEvent.CurrentForm;
                // Grid row numbers are converted with GetDataTableRowIndex before indexing the
                // data table, here and in every handler below.
                int matrixRow = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);

                SAPbouiCOM.DataTable reasonsDT = frm.DataSources.DataTables.Item("Reasons");

                // A code picked under the old type belongs to the other reason list, so code and
                // name are both cleared when the type changes.
                reasonsDT.SetValue("U_ReasonCode", matrixRow, "");
                reasonsDT.SetValue("ReasonName", matrixRow, "");
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                // No selection leaves the row unchanged; otherwise only the first selected object,
                // at index 0, is copied in.
                if (itemEvent.CFL_Event.SelectedObjects != null)
                {

                    Form frm = itemEvent.CurrentForm;
                    int matrixRow = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);

                    SAPbouiCOM.DataTable reasonsDT = frm.DataSources.DataTables.Item("Reasons");

                    reasonsDT.SetValue("U_ReasonCode", matrixRow, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                    reasonsDT.SetValue("ReasonName", matrixRow, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));

                }
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                // The resource code is taken from the trimmed "ResCode" user data source and
                // opened in form "DORBEFEN_12"; bubbling is then stopped so the default link
                // handling does not run as well.
                var resCode = ItemUtils.Technology.GetResourceCode(string.Empty, itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim());
                FormOpener.OpenMasterDataForm("DORBEFEN_12", resCode, API.Core.ObjectTypes.Resource, false);
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {
                Form frm = itemEvent.CurrentForm;
                var grid = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid);
                var gridColumn = grid.Columns.Item("U_ReasonCode");
                var matrixRow = grid.GetDataTableRowIndex(itemEvent.Row);
                SAPbouiCOM.DataTable reasonsDT = frm.DataSources.DataTables.Item("Reasons");
                string reasonType = reasonsDT.GetValue("U_ReasonType", matrixRow).Trim();
                string reasonCode = reasonsDT.GetValue("U_ReasonCode", matrixRow).Trim();
                // Only "SC" opens the setup time reason form; any other type, including empty,
                // opens the "DORBEFEN_RWReason" form as DownTime.
                var formType = reasonType == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason";

                FormOpener.OpenMasterDataForm(formType, reasonCode, reasonType == "SC" ? CylaLia.ProcessForce.API.Core.ObjectTypes.SetupTimeReason : CylaLia.ProcessForce.API.Core.ObjectTypes.DownTime, false);
                SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                Form oForm = itemEvent.CurrentForm;

                Grid oGrid = (oForm.Items.Item("EmplTmeRec").Specific as Grid);
                GridColumn oGridCol = oGrid.Columns.Item("U_ReasonCode");

                var matrixRow = oGrid.GetDataTableRowIndex(itemEvent.Row);
                SAPbouiCOM.DataTable reasonsDT = oForm.DataSources.DataTables.Item("Reasons");
                string reasonType = reasonsDT.GetValue("U_ReasonType", matrixRow).Trim();

                // An empty type defaults to "SC" and is written back to the row, so the stored
                // type and the list shown agree.
                if(string.IsNullOrEmpty(reasonType))
                {
                    reasonsDT.SetValue("U_ReasonType", matrixRow, "SC");
                    reasonType = "SC";
                }

                // The list is chosen on the column just before it opens, so one column can serve
                // both reason lists; the alias "Code" is set for either list.
                if (reasonType == "SC")
                {
                    (oGridCol as SAPbouiCOM.EditTextColumn).ChooseFromListUID = "SCReasonCode";
                }
                else
                {
                    (oGridCol as SAPbouiCOM.EditTextColumn).ChooseFromListUID = "DTReasonCode";
                }
                (oGridCol as SAPbouiCOM.EditTextColumn).ChooseFromListAlias = "Code";
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The model is looked up by the form's UniqueID and saved; item "2" closes the form
            // instead.
            if (itemEvent.ItemUID == "btnSave")
            {
                ((OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();
            }
            if (itemEvent.ItemUID == "2")
            {
                itemEvent.CurrentForm.Close();
            }
        }

        private void ChechIfWeMustNewRowInGrid(Form frm, int ROW)
        {
            var Model = (OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {

                // Freezing hides the redraw while the grid is rebuilt, and the finally block
                // unfreezes even if loading throws.
                frm.Freeze(true);
                // Order matters: the entered values go into the model first, then the model
                // rewrites the form, so the grid shows what the model made of the edit.
                Model.LoadFromForm();
                Model.LoadToForm();

            }
            finally
            {

                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Handles event.
        /// </summary>
        /// <param name="itemEvent">The item event.</param>
        /// <returns></returns>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
           // Accepts only the form type also named in the EnableEvent attribute; events from other
           // forms are not handled here.
           return  itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRecAdj";
        }

        #endregion

    }
}
