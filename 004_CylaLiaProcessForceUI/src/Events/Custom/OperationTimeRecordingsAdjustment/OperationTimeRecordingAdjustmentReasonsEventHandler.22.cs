/*
 * Handles item events for forms of type "DORBEFEN_ReasTimeRecAdj", where each row of the
 * "EmplTmeRec" grid, backed by the "Reasons" data table, holds a reason type, code and name.
 * Before a reason list opens, the row's type decides which list the code column uses, with an
 * empty type set to "SC"; after a pick, the code and name are written back, and changing the type
 * clears them. Edits in the grid round-trip through the model stored under the form's UniqueID and
 * key "Model", which btnSave also uses to save. Links open the matching master data forms, and
 * resizes follow a layout read from XML.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using DataTable = SAPbouiCOM.DataTable;
using Grid = SAPbouiCOM.Grid;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    /// <summary>
    /// The same form type string is the only one HandleEvent accepts.
    /// </summary>
    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    class OperationTimeRecordingAdjustmentReasonsEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingAdjustmentReasonsEventHandler()
        {
            // Setting formresizer here means OnFormResizeAfter can use it from the first resize
            // on.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout comes from the form's XML definition; if loading fails the exception
                // propagates and the handler is not constructed.
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo("UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml");
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var frm = itemEvent.CurrentForm;
                // Hidden forms are skipped, so resizing only runs for a form on screen.
                if (frm.Visible)
                {
                    formresizer.Resize(ref frm);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "EmplTmeRec")
                {
                    // Only a changed value triggers the reload, so leaving a cell without editing
                    // costs nothing.
                    if (itemEvent.ItemChanged)
                    {
                        ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
                {
                    var form = itemEvent.CurrentForm;
                    // GetDataTableRowIndex maps the grid's displayed row to the row in the data
                    // table, which is what SetValue expects.
                    var rowIndex = (form.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    DataTable reasonsTable = form.DataSources.DataTables.Item("Reasons");
                    // The code and name came from the list for the previous type, so both are
                    // cleared rather than left pointing into the wrong list.
                    reasonsTable.SetValue("U_ReasonCode", rowIndex, "");
                    reasonsTable.SetValue("ReasonName", rowIndex, "");
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
                {
                    // With no selection there is nothing to copy, so the row is left as it was.
                    if (itemEvent.CFL_Event.SelectedObjects == null)
                        return;
                    var form = itemEvent.CurrentForm;
                    var rowIndex = (form.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    DataTable reasonsTable = form.DataSources.DataTables.Item("Reasons");
                    // Only the first selected entry (index 0) is used, and its "Code" matches the
                    // alias set on the column before the list opened.
                    reasonsTable.SetValue("U_ReasonCode", rowIndex, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                    reasonsTable.SetValue("ReasonName", rowIndex, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "lnkResCode")
                {
                    // The resource key is built from the trimmed "ResCode" user data source;
                    // turning bubbling off stops the default link handling after this form is
                    // opened.
                    FormOpener.OpenMasterDataForm("DORBEFEN_12", Tools.ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()), API.Core.ObjectTypes.oResource);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
                {
                    var form = itemEvent.CurrentForm;
                    var grid = (form.Items.Item("EmplTmeRec").Specific as Grid);
                    var column = grid.Columns.Item("U_ReasonCode");
                    var rowIndex = grid.GetDataTableRowIndex(itemEvent.Row);

                    DataTable reasonsTable = form.DataSources.DataTables.Item("Reasons");
                    string resType = reasonsTable.GetValue("U_ReasonType", rowIndex).ToString().Trim();
                    string resCode = reasonsTable.GetValue("U_ReasonCode", rowIndex).ToString().Trim();

                    // Example: type "SC" opens DORBEFEN_SCReason as oSetupCode; any other value,
                    // even an empty one, opens DORBEFEN_RWReason as oDowntimeReason.
                    FormOpener.OpenMasterDataForm(resType == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", resCode, resType == "SC" ? ObjectTypes.oSetupCode : ObjectTypes.oDowntimeReason);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
                {
                    var form = itemEvent.CurrentForm;
                    var grid = (form.Items.Item("EmplTmeRec").Specific as Grid);
                    GridColumn column = grid.Columns.Item("U_ReasonCode");
                    var rowIndex = grid.GetDataTableRowIndex(itemEvent.Row);

                    DataTable reasonsTable = form.DataSources.DataTables.Item("Reasons");
                    string resType = reasonsTable.GetValue("U_ReasonType", rowIndex).ToString().Trim();
                    // An empty type falls back to "SC" and is written back to the row, so the
                    // shown type matches the list about to open and the later link on that row.
                    if (string.IsNullOrEmpty(resType))
                    {
                        reasonsTable.SetValue("U_ReasonType", rowIndex, "SC");
                        resType = "SC";
                    }
                    // The column's list is switched just before it opens, so one column serves
                    // both setup-code and downtime-reason lists.
                    if (resType == "SC")
                        (column as SAPbouiCOM.EditTextColumn).ChooseFromListUID = "SCReasonCode";
                    else
                        (column as SAPbouiCOM.EditTextColumn).ChooseFromListUID = "DTReasonCode";
                    (column as SAPbouiCOM.EditTextColumn).ChooseFromListAlias = "Code";
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Saving happens in the After event, once the button press has gone through.
                if (itemEvent.ItemUID == "btnSave")
                {
                    ((OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();
                }
                // Item "2" is closed here directly instead of by default handling.
                if (itemEvent.ItemUID == "2") //Close
                {
                    itemEvent.CurrentForm.Close();
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        private void ChechIfWeMustNewRowInGrid(Form frm, int ROW)
        {
            // The model is fetched before freezing, so a failed lookup leaves the form unfrozen.
            OperationTimeRecAdjustmentReasonModel Model = FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {
                frm.Freeze(true);
                // The model first reads the grid's current edits, then writes itself back to the
                // form; reversing the order would overwrite the user's change.
                Model.LoadFromForm();
                Model.LoadToForm();
            }
            finally
            {
                // The finally block unfreezes the form even when a load throws, so it never stays
                // frozen.
                frm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for this form type, so events from other forms pass by this
            // handler.
            return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRecAdj";
        }
    }
}
