/*
 * Handles item events for forms of type "DORBEFEN_ReasTimeRec", which show reason rows in the grid
 * "EmplTmeRec" bound to the "Reasons" data table. The handler keeps each row's reason code
 * consistent with its reason type. A combo change clears the code and name, choose-from-list
 * opening picks the list by type, and a selection writes the chosen code and name back. Grid edits
 * and the save button go through the model stored in FormDataHolder under "Model" for the form's
 * UniqueID. Link presses open master data forms and turn off further bubbling of the event.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using System;
using System.Data.SqlTypes;

using SAPbouiCOM;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.UI.ItemDataBinding;
using CylaLia.ProcessForce.API.UI.Controlers;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_ReasTimeRec")]

    class OperationTimeRecordingReasonsEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingReasonsEventHandler()
        {
            // The resize layout is built once per handler instance, so a failure to load it
            // surfaces when the handler is constructed.
            InitializeFormResizeInfo();
        }
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout is read from this form XML, and the catch rethrows the exception
                // unchanged.
                formresizer = new FormResizeInfo("UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml");
            }
            catch (Exception)
            {
                throw;
            }

        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var frm = itemEvent.CurrentForm;
                // Resizing is skipped while the form is hidden.
                if (frm.Visible)
                {
                    formresizer.Resize(ref frm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only a real change in the grid starts the model round trip; validations without
                // a change are ignored.
                if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
                {
                    ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
                }
            }
            catch (Exception)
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
                    var frm = itemEvent.CurrentForm;
                    var grid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                    // The visible grid row can differ from the data table row, so the event row is
                    // mapped before "Reasons" is written.
                    int MatrixRow = grid.GetDataTableRowIndex(itemEvent.Row);
                    var dt = frm.DataSources.DataTables.Item("Reasons");
                    // Both fields are cleared because a code picked under the old type would come
                    // from the other reason list.
                    dt.SetValue("U_ReasonCode", MatrixRow, "");
                    dt.SetValue("ReasonName", MatrixRow, "");
                }
            }
            catch (Exception)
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
                    // When the list closes without a choice, SelectedObjects is null and the row
                    // is left unchanged.
                    if (itemEvent.CFL_Event.SelectedObjects != null)
                    {
                        var frm = itemEvent.CurrentForm;
                        var grid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                        int MatrixRow = grid.GetDataTableRowIndex(itemEvent.Row);
                        var dt = frm.DataSources.DataTables.Item("Reasons");
                        // Only the first selected object, index 0, is used even if several are
                        // returned.
                        dt.SetValue("U_ReasonCode", MatrixRow, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                        dt.SetValue("ReasonName", MatrixRow, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
                    }
                }
            }
            catch (Exception)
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
                    // The resource code is looked up from the trimmed "ResCode" user data source
                    // and opened as a resource master data form.
                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12", CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()), ObjectTypes.Resource, false);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception)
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
                    var frm = itemEvent.CurrentForm;
                    var grd = (frm.Items.Item("EmplTmeRec").Specific as Grid);
                    var col = grd.Columns.Item("U_ReasonCode");
                    int MatrixRow = grd.GetDataTableRowIndex(itemEvent.Row);
                    var dt = frm.DataSources.DataTables.Item("Reasons");
                    string reasonType = dt.GetValue("U_ReasonType", MatrixRow).Trim();
                    string reasonCode = dt.GetValue("U_ReasonCode", MatrixRow).Trim();
                    // The type "SC" opens the setup cost reason form; any other value, including
                    // an empty one, opens the running cost reason form. For example, a row with
                    // type "SC" and code "A1" opens "DORBEFEN_SCReason" on "A1".
                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm(reasonType == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", reasonCode, reasonType == "SC" ? ObjectTypes.SetupCostReason : ObjectTypes.RunningCostReason, false);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception)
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
                    var frm = itemEvent.CurrentForm;
                    var grd = (frm.Items.Item("EmplTmeRec").Specific as Grid);
                    var col = grd.Columns.Item("U_ReasonCode");
                    int MatrixRow = grd.GetDataTableRowIndex(itemEvent.Row);
                    var dt = frm.DataSources.DataTables.Item("Reasons");
                    string reasonType = dt.GetValue("U_ReasonType", MatrixRow).Trim();
                    // An empty type is written back as "SC" in the data table, so the row shows SC
                    // and a later link press opens the setup cost form.
                    if (String.IsNullOrEmpty(reasonType))
                    {
                        dt.SetValue("U_ReasonType", MatrixRow, "SC");
                        reasonType = "SC";
                    }
                    // Both list UIDs end with "ReasonCode", which is what the after handler
                    // filters on, and alias "Code" makes the column take the Code field.
                    if (reasonType == "SC")
                    {
                        ((col as EditTextColumn)).ChooseFromListUID = "SCReasonCode";
                    }
                    else
                    {
                        ((col as EditTextColumn)).ChooseFromListUID = "DTReasonCode";

                    }
                    ((col as EditTextColumn)).ChooseFromListAlias = "Code";

                }

            }
            catch (Exception)
            {
                throw;
            }
        }
        private void ChechIfWeMustNewRowInGrid(Form frm, int ROW)
        {
            // The model is fetched before the try, so the form is never frozen if the lookup
            // throws.
            var model = (OperationTimeRecReasonModel)FormDataHolder.GetResource(frm.UniqueID, "Model");

            try
            {
                // Freezing stops redraws while the grid is rewritten, and the finally block
                // unfreezes the form even if a load throws. LoadFromForm must run before
                // LoadToForm so the edited values are in the model before the grid is rebuilt from
                // it.
                frm.Freeze(true);
                model.LoadFromForm();
                model.LoadToForm();
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Saving goes through the same model that grid edits reload, so it reflects the
                // values last loaded from the form.
                if (itemEvent.ItemUID == "btnSave")
                {
                    ((OperationTimeRecReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();
                }
                // Pressing item "2" closes the form directly from this handler.
                if (itemEvent.ItemUID == "2")
                {
                    itemEvent.CurrentForm.Close();
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events are accepted only from forms whose FormTypeEx matches this exact string, the
            // same one named in the attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRec";
        }
    }
}
