/*
 * Handles item events for the form of type "DORBEFEN_ReasTimeRec", whose "EmplTmeRec" grid is
 * bound to the "Reasons" data table of rows with a reason type, code and name. HandleEvent limits
 * the handler to that form type, and the other overrides react to grid edits, combo changes,
 * choose-from-list picks, link presses and buttons. Each row's reason type decides which
 * choose-from-list and which master-data form are used, and changing the type clears that row's
 * code and name. A model stored in FormDataHolder under the form's UniqueID and the key "Model" is
 * shared by the validation refresh and the save button.
 */
#pragma warning disable CS0618
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_ReasTimeRec")]
    internal class OperationTimeRecordingReasonsEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingReasonsEventHandler()
        {
            InitializeFormResizeInfo();
        }
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The resize layout is read from the form's XML definition when the handler is
                // built. Any exception is rethrown unchanged, so a failure here fails
                // construction.
                formresizer = new global::CylaLia.Core.UI.Tools.FormResizeInfo("UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Resizing happens only while the form is visible.
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only an actual change in the grid triggers the model round-trip. Validations that
            // leave the value unchanged are ignored.
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
            {
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
            {
                var form = itemEvent.CurrentForm;
                // Grid rows and data-table rows are indexed separately, so the event's grid row is
                // mapped before the table is touched.
                var rowIndex = (form.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                var dt = form.DataSources.DataTables.Item("Reasons");
                // A code picked for the old type belongs to a different reason list, so code and
                // name are blanked together.
                dt.SetValue("U_ReasonCode", rowIndex, "");
                dt.SetValue("ReasonName", rowIndex, "");
            }

        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                // A cancelled pick has no selected objects, and the row is left as it was.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;
                var form = itemEvent.CurrentForm;
                var rowIndex = (form.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                var dt = form.DataSources.DataTables.Item("Reasons");
                // Only the first selected object (index 0) is used, even if several are returned.
                dt.SetValue("U_ReasonCode", rowIndex, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                dt.SetValue("ReasonName", rowIndex, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                // Opens the resource master-data form for the code derived from the trimmed
                // "ResCode" value. Setting bubble to false stops the default link handling.
                FormOpener.OpenMasterDataForm("DORBEFEN_12", ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()), ObjectTypes.Resource);
                SetBubbleEvent(false);
            }

        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {
                var form = itemEvent.CurrentForm;
                var grid = (form.Items.Item("EmplTmeRec").Specific as Grid);
                var activeEditTextCol = grid.Columns.Item("U_ReasonCode");
                var rowIndex = grid.GetDataTableRowIndex(itemEvent.Row);
                var dt = form.DataSources.DataTables.Item("Reasons");
                string codeType = dt.GetValue("U_ReasonType", rowIndex).Trim();
                string codeValue = dt.GetValue("U_ReasonCode", rowIndex).Trim();
                // Only type "SC" opens the SC reason form. Any other value, including an empty
                // type, opens the RW reason form with the trimmed code.
                FormOpener.OpenMasterDataForm(codeType=="SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", codeValue, codeType== "SC" ? ObjectTypes.SCReason : ObjectTypes.RWReason);
                SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                var frm = itemEvent.CurrentForm;
                var grid = (frm.Items.Item("EmplTmeRec").Specific as Grid);
                var activeGridColumn = grid.Columns.Item("U_ReasonCode");
                var rowIndex = grid.GetDataTableRowIndex(itemEvent.Row);
                var dt = frm.DataSources.DataTables.Item("Reasons");
                string reasonType = dt.GetValue("U_ReasonType", rowIndex).Trim();
                // An empty type defaults to "SC" and is written back, so the row shows the type
                // that matches the list about to open.
                if (string.IsNullOrEmpty(reasonType))
                {
                    dt.SetValue("U_ReasonType", rowIndex, "SC");
                    reasonType = "SC";
                }
                // "SC" selects the SCReasonCode list, and any other type selects DTReasonCode.
                if (reasonType == "SC")
                {
                    (activeGridColumn as SAPbouiCOM.EditTextColumn).ChooseFromListUID = "SCReasonCode";
                }
                else
                {
                    (activeGridColumn as SAPbouiCOM.EditTextColumn).ChooseFromListUID = "DTReasonCode";
                }
                (activeGridColumn as SAPbouiCOM.EditTextColumn).ChooseFromListAlias = "Code";

            }
        }


        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "btnSave")
            {
                ((OperationTimeRecReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();
            }
            // Item "2" closes the form without calling the model.
            if (itemEvent.ItemUID == "2")
            {
                itemEvent.CurrentForm.Close();
            }
        }

        void ChechIfWeMustNewRowInGrid(SAPbouiCOM.Form frm,int ROW)
        {
            // Returns the model stored for this form's UniqueID.
            OperationTimeRecReasonModel model = FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {
                // Freezing lets the reload repaint once. The finally block unfreezes the form even
                // if the model throws.
                frm.Freeze(true);
                // The form is read into the model before being written back, so the user's edit is
                // kept rather than overwritten.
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
            // Returns true only for this form type, so events from other forms are not handled
            // here.
            var handled = itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRec";
            return handled;
        }
    }
}
#pragma warning restore CS0618
