/*
 * Handles the UI events of the "DORBEFEN_ReasTimeRec" form, which edits operation time recording
 * reasons in the "EmplTmeRec" grid backed by the "Reasons" data table. The reason type in a row
 * decides which choose-from-list the reason code column uses, and that list is set just before it
 * opens. After a choice, the code and name are written into the same data table row, and changing
 * the type clears them. Link presses open master data forms and stop the default action. A model
 * stored in FormDataHolder under the form's UniqueID and the key "Model" is read back into the
 * form after a grid edit and is saved on "btnSave".
 */
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    /// <summary>
    /// The form type named here is the same one HandleEvent tests for.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ReasTimeRec")]
    class OperationTimeRecordingReasonsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public OperationTimeRecordingReasonsEventHandler() : base()
        {
            // The resize layout is loaded once per handler instance, so formresizer is ready
            // before any resize event arrives.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo() {
            try
            {
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo("UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml");
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Resizing is applied only while the form is visible.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                var oForm = itemEvent.CurrentForm;
                if (oForm.Visible)
                    formresizer.Resize(ref oForm);
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Only a changed value in the reasons grid triggers a round trip through the
                // model.
                if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
                {
                    ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm,itemEvent.Row);
                }

            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Reason codes come from a different list for each type, so changing the type
                // clears the code and name already in that row.
                if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
                {
                    var frm = itemEvent.CurrentForm;
                    // The grid's row number is converted to the data table row, because the two
                    // can differ.
                    int RowDTable = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                    var dt = frm.DataSources.DataTables.Item("Reasons");
                    dt.SetValue("U_ReasonCode", RowDTable, "");
                    dt.SetValue("ReasonName", RowDTable, "");
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // EndsWith matches both lists set in OnChooseFromListBefore, "SCReasonCode" and
                // "DTReasonCode".
                if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
                {
                    // If the list was closed without a selection, the row is left unchanged.
                    if (itemEvent.CFL_Event.SelectedObjects == null) return;
                    var frm = itemEvent.CurrentForm;
                    var grdReason = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid);
                    int RowDTable = grdReason.GetDataTableRowIndex(itemEvent.Row);
                    var dt = frm.DataSources.DataTables.Item("Reasons");
                    // Only the first selected object is used, so the code and name come from the
                    // same record.
                    dt.SetValue("U_ReasonCode", RowDTable, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                    dt.SetValue("ReasonName", RowDTable, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "lnkResCode")
                {
                    // Opens the resource master data for the code held in the "ResCode" user data
                    // source, then stops the default link handling.
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12", API.Tools.ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()));
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "EmplTmeRec"
                    && itemEvent.ColUID == "U_ReasonCode")
                {
                    var frm = itemEvent.CurrentForm;
                    var matrix = frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;
                    var columnReasonCode = matrix.Columns.Item("U_ReasonCode");
                    int traitRow = matrix.GetDataTableRowIndex(itemEvent.Row);
                    var reasonsDocument = frm.DataSources.DataTables.Item("Reasons");
                    string type = reasonsDocument.GetValue("U_ReasonType", traitRow).Trim();
                    string code = reasonsDocument.GetValue("U_ReasonCode", traitRow).Trim();
                    // "SC" opens the SC reason form as SingleCap. Any other value, including an
                    // empty one, opens the RW reason form as DownTime.
                    var formTypeEx = type == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason";
                    var objectType = type == "SC" ? API.Core.ObjectTypes.SingleCap : API.Core.ObjectTypes.DownTime;
                    API.UI.FormOpener.OpenMasterDataForm(formTypeEx, code, objectType);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
                {
                    var frm = itemEvent.CurrentForm;
                    var matrix = frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;
                    var columnReasonCode = matrix.Columns.Item("U_ReasonCode");
                    int RowDTable = matrix.GetDataTableRowIndex(itemEvent.Row);
                    var reasonsDocument = frm.DataSources.DataTables.Item("Reasons");
                    string type = reasonsDocument.GetValue("U_ReasonType", RowDTable).Trim();
                    // A row with no type defaults to "SC". The value is written back to the row,
                    // so a later link press on this row also treats it as "SC".
                    if (string.IsNullOrEmpty(type)) {
                        reasonsDocument.SetValue("U_ReasonType", RowDTable, "SC");
                        type = "SC";
                    };
                    // For example, type "SC" attaches the "SCReasonCode" list and any other type
                    // attaches "DTReasonCode". The alias is "Code" in both cases.
                    if (type == "SC")
                    {
                        ((columnReasonCode as SAPbouiCOM.EditTextColumn)).ChooseFromListUID = "SCReasonCode";
                    }
                    else
                    {
                        ((columnReasonCode as SAPbouiCOM.EditTextColumn)).ChooseFromListUID = "DTReasonCode";
                    }
                    ((columnReasonCode as SAPbouiCOM.EditTextColumn)).ChooseFromListAlias = "Code";
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "btnSave")
                {
                    // The model is looked up by this form's UniqueID, so each open form uses its
                    // own instance.
                    OperationTimeRecReasonModel model = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model");
                    model.Save();
                }
                // Item "2" closes the form in the After phase, once the default processing has
                // run.
                if (itemEvent.ItemUID == "2") { 
                    //Zamknij okno
                    itemEvent.CurrentForm.Close();
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        private void ChechIfWeMustNewRowInGrid(SAPbouiCOM.Form frm, int ROW)
        {
            OperationTimeRecReasonModel model = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {
                // Freezing stops the form from redrawing while the model reads the form and writes
                // it back. The finally block unfreezes the form even if either load throws.
                frm.Freeze(true);
                // The form is read into the model first, so that LoadToForm rewrites the form from
                // the values just entered.
                model.LoadFromForm();
                model.LoadToForm();
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                       // Only events from forms of type "DORBEFEN_ReasTimeRec" are passed to this
                       // handler.
                       return (itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRec");
            }

            catch (Exception exc)
            {
                throw;
            }
        }



    }
}
