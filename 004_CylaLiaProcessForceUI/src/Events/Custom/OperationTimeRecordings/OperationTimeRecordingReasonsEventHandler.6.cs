/*
 * Handles the SAP Business One item events for the operation time recording reasons form. It
 * resizes the form's layout, keeps each grid row's reason type, code and name consistent, opens
 * the linked master data forms, and saves or closes the form. The grid "EmplTmeRec" is backed by
 * the "Reasons" data table, so each handler converts the grid row to its data table row before
 * reading or writing. A model stored in FormDataHolder under the form's UniqueID and the key
 * "Model" is shared by the save button and by the reload that follows a grid validation. Before a
 * reason code chooser opens, the row's reason type decides which choose-from-list it uses.
 */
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
            // OnFormResizeAfter uses this resizer, which is built once per handler from the form's
            // XML definition.
            formresizer = new FormResizeInfo("UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Hidden forms are skipped, so the resizer only works on a form that is on screen.
            if(form.Visible)
                formresizer.Resize(ref form);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The reload runs only when a cell value in the grid actually changed, not on every
            // validate.
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
            {
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
            {
                var frm = itemEvent.CurrentForm;
                // Grid row numbers can differ from data table rows, so every write goes through
                // the data table index.
                var dataTableRowIndex = (frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                var reasonDottbl = frm.DataSources.DataTables.Item("Reasons");
                // A code chosen for the old reason type would not fit the new one, so the code and
                // its name are blanked.
                reasonDottbl.SetValue("U_ReasonCode", dataTableRowIndex, "");
                reasonDottbl.SetValue("ReasonName", dataTableRowIndex, "");
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                // When nothing was selected there is nothing to copy, and the row stays unchanged.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                {
                    return;
                }
                var frm = itemEvent.CurrentForm;
                var dataTableRowIndex = (frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                var reasonDottbl = frm.DataSources.DataTables.Item("Reasons");
                // Only the first selected entry is used; its Code and Name fill the row's code and
                // name columns.
                reasonDottbl.SetValue("U_ReasonCode", dataTableRowIndex, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                reasonDottbl.SetValue("ReasonName", dataTableRowIndex, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
            }
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                // The resource code is taken from the trimmed "ResCode" user data source. Turning
                // off the bubble event stops the default link action.
                FormOpener.OpenMasterDataForm("DORBEFEN_12", ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()), ObjectTypes.Resource);
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {
                var activeForm = itemEvent.CurrentForm;
                var dbgtData = (activeForm.Items.Item("EmplTmeRec").Specific) as Grid;

                var column = dbgtData.Columns.Item("U_ReasonCode");

                var dataTableRowIndex = dbgtData.GetDataTableRowIndex(itemEvent.Row);
                var reasonDottbl = activeForm.DataSources.DataTables.Item("Reasons");
                string reasonType = ((string) reasonDottbl.GetValue("U_ReasonType", dataTableRowIndex)).Trim();
                string reasonCode = ((string) reasonDottbl.GetValue("U_ReasonCode", dataTableRowIndex)).Trim();
                // A row with type "SC" opens the scrap reason form. Any other type, including an
                // empty one, opens "DORBEFEN_RWReason" as a downtime report.
                FormOpener.OpenMasterDataForm(reasonType == "SC" ? "DORBEFEN_SCReason":"DORBEFEN_RWReason", reasonCode, reasonType == "SC" ? ObjectTypes.ScrapReport : ObjectTypes.DowntimeReport);

                SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                var frm = itemEvent.CurrentForm;
                var dbgtData = (frm.Items.Item("EmplTmeRec").Specific) as Grid;

                var column = dbgtData.Columns.Item("U_ReasonCode");
                var dataTableRowIndex = dbgtData.GetDataTableRowIndex(itemEvent.Row);
                var reasonDottbl = frm.DataSources.DataTables.Item("Reasons");
                var reasonType = ((string) reasonDottbl.GetValue("U_ReasonType", dataTableRowIndex)).Trim();
                // A row without a type gets "SC" both in the data table and locally, so the scrap
                // list is used.
                if (string.IsNullOrEmpty(reasonType))
                {
                    reasonDottbl.SetValue("U_ReasonType", dataTableRowIndex, "SC");
                    reasonType = "SC";
                }

                // Both list IDs end in "ReasonCode", so OnChooseFromListAfter picks up either one.
                // The alias "Code" matches the field that handler reads.
                if (((string) reasonType) == "SC")
                {
                    (column as EditTextColumn).ChooseFromListUID = "SCReasonCode";
                }
                else
                {
                    (column as EditTextColumn).ChooseFromListUID = "DTReasonCode";
                }

                (column as EditTextColumn).ChooseFromListAlias = "Code";
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "btnSave")
            {
                ((OperationTimeRecReasonModel) FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();
            }
            // Item "2" closes the form directly, with no save step.
            if (itemEvent.ItemUID == "2")
            {
                itemEvent.CurrentForm.Close();
            }
        }

        void ChechIfWeMustNewRowInGrid(Form frm, int ROW)
        {
            OperationTimeRecReasonModel model = FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {
                // Freezing stops the form from redrawing while the model reads and rewrites the
                // grid. The finally block unfreezes it even if loading throws.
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
        /// Only events from forms of type "DORBEFEN_ReasTimeRec" reach this handler.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRec";
        }
    }
}
