/*
 * Handles item events for forms of type "DORBEFEN_ReasTimeRec", whose "EmplTmeRec" grid shows rows
 * of the "Reasons" data table. Before a reason code list opens, the row's reason type is set to SC
 * if it is empty, and the column is pointed at the matching list. The chosen Code and Name are
 * then written back to the row, and changing the type clears them. A model kept in FormDataHolder
 * under "Model" for the form's unique ID is reloaded after grid edits and saved by btnSave. Link
 * presses open master data forms and stop the event from bubbling.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    using System;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Tools;
    using CylaLia.ProcessForce.API.UI;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_ReasTimeRec")]
    internal class OperationTimeRecordingReasonsEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingReasonsEventHandler() : base() => this.InitializeFormResizeInfo();

        /// <summary>
        /// The layout comes from the form's XML definition and is built once per handler, so
        /// OnFormResizeAfter can reuse it.
        /// </summary>
        public void InitializeFormResizeInfo() => formresizer = new FormResizeInfo("UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml");

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            if (frm.Visible)
                formresizer.Resize(ref frm);
            
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only a validated change in the grid starts the model reload; validations that
            // changed nothing are ignored.
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
            {
                this.ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
            {
                Form frm = itemEvent.CurrentForm;
                // The grid row is mapped to its data table row, since the two indexes can differ,
                // for example after sorting.
                int DBrow = (frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                DataTable dt = frm.DataSources.DataTables.Item("Reasons");

                // A code picked from the previous type's list would not match the new type, so the
                // code and its name are both cleared.
                dt.SetValue("U_ReasonCode", DBrow, "");
                dt.SetValue("ReasonName", DBrow, "");
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                // SelectedObjects is null when the list is closed without a choice, and in that
                // case the row is left unchanged.
                if (itemEvent.CFL_Event.SelectedObjects != null)
                {

                    Form frm = itemEvent.CurrentForm;
                    int DBrow = (frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    DataTable dt = frm.DataSources.DataTables.Item("Reasons");
                    // Only the first selected object is used, even if the list returned several.
                    dt.SetValue("U_ReasonCode", DBrow, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                    dt.SetValue("ReasonName", DBrow, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
                }
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                // The resource code is taken from the trimmed "ResCode" user data source, and
                // blocking the bubble replaces the default link behaviour with this form opener.
                FormOpener.OpenMasterDataForm("DORBEFEN_12", ItemUtils.Technology.GetResourceCode(string.Empty, itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()), ObjectTypes.ResourceObject, false);
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {
                Form frm = itemEvent.CurrentForm;
                Grid grid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                GridColumn gridColumn = grid.Columns.Item("U_ReasonCode");
                int DBrow = grid.GetDataTableRowIndex(itemEvent.Row);
                DataTable dt = frm.DataSources.DataTables.Item("Reasons");

                string ReasonType = dt.GetValue("U_ReasonType", DBrow).Trim();
                string ReasonCode = dt.GetValue("U_ReasonCode", DBrow).Trim();

                // A type of "SC" opens the SC reason form, and every other value opens the RW
                // reason form.
                FormOpener.OpenMasterDataForm((ReasonType == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason"), ReasonCode, (ReasonType == "SC" ? ObjectTypes.SCReason : ObjectTypes.RWReason), false);
                SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                Form frm = itemEvent.CurrentForm;
                Grid grid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                GridColumn gridColumn = grid.Columns.Item("U_ReasonCode");
                int DBrow = grid.GetDataTableRowIndex(itemEvent.Row);
                DataTable dt = frm.DataSources.DataTables.Item("Reasons");

                string ReasonType = dt.GetValue("U_ReasonType", DBrow).Trim();

                // An empty type defaults to SC. The default is stored in the row so that the list
                // choice and any later link press agree.
                if (string.IsNullOrEmpty(ReasonType))
                {
                    dt.SetValue("U_ReasonType", DBrow, "SC");
                    ReasonType = "SC";
                }

                // The list is switched for each row just before it opens, so "SC" rows use
                // SCReasonCode and any other type uses DTReasonCode.
                if (ReasonType == "SC")
                    (gridColumn as EditTextColumn).ChooseFromListUID = "SCReasonCode";
                else
                    (gridColumn as EditTextColumn).ChooseFromListUID = "DTReasonCode";

                (gridColumn as EditTextColumn).ChooseFromListAlias = "Code";
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "btnSave")
                (FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model") as OperationTimeRecReasonModel).Save();
                
            // Item "2" closes the form after its press has been processed.
            if (itemEvent.ItemUID == "2")
                itemEvent.CurrentForm.Close();
        }

        /// <summary>
        /// Reads the grid into the model and then writes the model back to the form, in that order.
        /// The form stays frozen while this runs, and the finally block unfreezes it even if a load
        /// throws.
        /// </summary>
        private void ChechIfWeMustNewRowInGrid(Form frm, int ROW)
        {
            OperationTimeRecReasonModel model = FormDataHolder.GetResource(frm.UniqueID, "Model") as OperationTimeRecReasonModel;
            try
            {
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
        /// Events from other form types are not handled here.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRec";
        }
    }
}
