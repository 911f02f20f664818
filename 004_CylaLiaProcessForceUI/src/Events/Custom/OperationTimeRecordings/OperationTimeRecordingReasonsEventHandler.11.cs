/*
 * Handles the UI events of a form that edits reasons for time-recording rows, shown in grid
 * "EmplTmeRec" and backed by DataTable "Reasons". Before a choose-from-list opens on a reason
 * code, the handler picks the list from the row's reason type, defaulting to "SC". After a pick,
 * it writes the chosen Code and Name into that row, and changing the type clears both. Grid
 * validation and the save button both go through the model that FormDataHolder keeps under the
 * form's UniqueID and the key "Model", so that model must be registered before these events fire.
 * Link presses open master-data forms and stop default handling.
 */
using System;

using SAPbouiCOM;

using CylaLia.Core.UI;
using CylaLia.Core.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Controls;

using DataTable = SAPbouiCOM.DataTable;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    /// <summary>
    /// The form type named here is the same one that HandleEvent checks.
    /// </summary>
    [EnableEvent("DORBEFEN_ReasTimeRec")]
    class OperationTimeRecordingReasonsEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingReasonsEventHandler() : base() { InitializeFormResizeInfo(); }

        public void InitializeFormResizeInfo()
        {
            // The resizer reads its layout from this XML once per handler instance, and
            // OnFormResizeAfter uses it.
            formresizer = new FormResizeInfo("UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml");
        }
           
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            // Hidden forms are skipped, so the layout is only applied once the form is shown.
            if (frm.Visible) this.formresizer.Resize(ref frm);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // This fires only when a grid cell really changed, so leaving an untouched cell does
            // not reload the model.
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged) ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged)
            {
                if (itemEvent.ColUID == "U_ReasonType")
                {
                    Form frm = itemEvent.CurrentForm;
                    // GetDataTableRowIndex maps the grid row the user sees to its row in the
                    // DataTable, which can differ when the grid is sorted or collapsed.
                    int i = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);

                    DataTable dtMain = frm.DataSources.DataTables.Item("Reasons");
                    // A code chosen from one type's list does not belong to the other type, so
                    // both code and name are cleared.
                    dtMain.SetValue("U_ReasonCode", i, "");
                    dtMain.SetValue("ReasonName", i, "");
                }
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // EndsWith matches both "SCReasonCode" and "DTReasonCode", the two lists assigned in
            // OnChooseFromListBefore.
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
                if (itemEvent.CFL_Event.SelectedObjects != null)
                {
                    Form frm = itemEvent.CurrentForm;
                    int i = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);

                    DataTable dtMain = frm.DataSources.DataTables.Item("Reasons");
                    // Only the first selected object is used, even if several were picked.
                    dtMain.SetValue("U_ReasonCode", i, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                    dtMain.SetValue("ReasonName", i, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
                }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                // The resource code comes from the trimmed "ResCode" user data source, and the
                // event is then cancelled so the default link does not also run.
                FormOpener.OpenMasterDataForm("DORBEFEN_12", CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()), ObjectTypes.changeOrder,false);
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {
                Form frm = itemEvent.CurrentForm;
                var grid = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid);
                var col = grid.Columns.Item("U_ReasonCode");
                int i = grid.GetDataTableRowIndex(itemEvent.Row);

                DataTable dtMain = frm.DataSources.DataTables.Item("Reasons");
                string type = dtMain.GetValue("U_ReasonType",i).Trim();
                string val=dtMain.GetValue("U_ReasonCode",i).Trim();
                // For example, type "SC" opens DORBEFEN_SCReason as a SubcontractReason, while any
                // other type, including empty, opens DORBEFEN_RWReason as a ReworkReason.
                FormOpener.OpenMasterDataForm(type == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", val, type == "SC" ? ObjectTypes.SubcontractReason : ObjectTypes.ReworkReason, false);
                SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                Form frm = itemEvent.CurrentForm;
                var grid = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid);
                var col = (grid.Columns.Item("U_ReasonCode") as EditTextColumn);
                int i = grid.GetDataTableRowIndex(itemEvent.Row);

                DataTable dtMain = frm.DataSources.DataTables.Item("Reasons");
                string type = dtMain.GetValue("U_ReasonType",i).Trim();
                if (string.IsNullOrEmpty(type))
                {
                    // An empty type is written back as "SC" so that the row and the list chosen
                    // below agree, and later link presses open the matching form.
                    dtMain.SetValue("U_ReasonType", i, "SC");
                    type = "SC";
                }
                if (type == "SC")
                {
                    col.ChooseFromListUID = "SCReasonCode";
                }
                else
                {
                    col.ChooseFromListUID = "DTReasonCode";
                }
                // "Code" is the same field that OnChooseFromListAfter reads from the selected
                // objects.
                col.ChooseFromListAlias = "Code";
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "btnSave")
                ((OperationTimeRecReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();

            if (itemEvent.ItemUID == "2")
                itemEvent.CurrentForm.Close();
        }

        private void ChechIfWeMustNewRowInGrid(Form frm, int ROW)
        {
            var objModel = (OperationTimeRecReasonModel)FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {
                // Freezing stops the form redrawing during the reload, and the finally block
                // unfreezes it even if loading throws.
                frm.Freeze(true);
                // Edits are read into the model first and then written back, so the grid shows the
                // model's resulting state.
                objModel.LoadFromForm();
                objModel.LoadToForm();
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
            {
            // Only forms of type "DORBEFEN_ReasTimeRec" reach the handlers in this class.
            bool flag = itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRec";

            return flag;

            }
    }
}
