/*
 * Handles item events for forms of type "DORBEFEN_ReasTimeRec", where a grid named "EmplTmeRec",
 * bound to the DataTable "Reasons", holds a reason type and reason code per row. Each form's model
 * sits in FormDataHolder under the form's UniqueID and the key "Model". Grid edits send data
 * through that model, and the save button persists it. Choosing a reason code is a two-step
 * exchange: the Before handler points the code column at a choose-from-list that depends on the
 * row's type, and the After handler copies the chosen Code and Name into the row. Link handlers
 * open the matching master data forms and cancel the default action.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    /// <summary>
    /// The same form type string is tested in HandleEvent, so both must be changed together.
    /// </summary>
    [EnableEvent("DORBEFEN_ReasTimeRec")]
    class OperationTimeRecordingReasonsEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingReasonsEventHandler()
        {
            // The resize layout is built once per handler instance, so a bad layout file makes
            // construction fail.
            InitializeFormResizeInfo();
        }
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The XML path is relative, so it is resolved against the process's working
                // directory.
                this.formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(@"UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #region Handling Events
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form oForm = itemEvent.CurrentForm;
                // Resizing is skipped for hidden forms.
                if (oForm.Visible)
                    this.formresizer.Resize(ref oForm);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only a real change in the grid triggers the model round-trip, so moving through
                // cells without editing costs nothing.
                if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
                {
                    ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
                }
            }
            catch (Exception ex)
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
                    SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                    // The grid's visible row is mapped to its DataTable row so the writes below
                    // change the record the user is looking at.
                    int row = (oForm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    DataTable dt = oForm.DataSources.DataTables.Item("Reasons");
                    // A new type makes the old code and name invalid, because codes come from a
                    // different list per type, so both are cleared.
                    dt.SetValue("U_ReasonCode", row, "");
                    dt.SetValue("ReasonName", row, "");
                }
            }
            catch (Exception ex)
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
                    // Without a selection there is nothing to copy, so the row stays unchanged.
                    if (itemEvent.CFL_Event.SelectedObjects == null) return;
                    var frm = itemEvent.CurrentForm;
                    int row = (frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    DataTable dt = frm.DataSources.DataTables.Item("Reasons");
                    // Only the first selected object is used, so a multiple selection fills just
                    // one row.
                    dt.SetValue("U_ReasonCode", row, itemEvent.CFL_Event.SelectedObjects.GetValue(@"Code", 0));
                    dt.SetValue("ReasonName", row, itemEvent.CFL_Event.SelectedObjects.GetValue(@"Name", 0));
                }
            }
            catch (Exception ex)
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
                    // The resource code comes from the form's "ResCode" user data source, trimmed.
                    // Bubbling is then turned off so the default link action does not also run.
                    FormOpener.OpenMasterDataForm(@"DORBEFEN_12", ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()), ObjectTypes.pfRes, false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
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
                    Grid gr = (frm.Items.Item("EmplTmeRec").Specific as Grid);
                    GridColumn oRCol = gr.Columns.Item("U_ReasonCode");
                    int row = gr.GetDataTableRowIndex(itemEvent.Row);
                    DataTable dt = frm.DataSources.DataTables.Item("Reasons");
                    string type = dt.GetValue("U_ReasonType", row).Trim();
                    string code = dt.GetValue("U_ReasonCode", row).Trim();
                    // The type "SC" opens the SC reason form. Any other value, including empty,
                    // opens the RW reason form with the pfOOEReason object type.
                    FormOpener.OpenMasterDataForm(type == @"SC" ? @"DORBEFEN_SCReason" : @"DORBEFEN_RWReason", code, (type == @"SC") ? ObjectTypes.pfSCReason : ObjectTypes.pfOOEReason, false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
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
                    Grid gr = (frm.Items.Item("EmplTmeRec").Specific as Grid);
                    GridColumn oRCol = gr.Columns.Item("U_ReasonCode");
                    int row = gr.GetDataTableRowIndex(itemEvent.Row);
                    DataTable dt = frm.DataSources.DataTables.Item("Reasons");
                    string type = dt.GetValue("U_ReasonType", row).Trim();
                    // An empty type defaults to "SC" and is written back to the row, so the later
                    // link press opens the same kind of form that the list offered.
                    if (string.IsNullOrEmpty(type)) { dt.SetValue("U_ReasonType", row, @"SC"); type = @"SC"; }
                    // "SCReasonCode" and "DTReasonCode" both end in "ReasonCode", so the EndsWith
                    // test in OnChooseFromListAfter matches either list.
                    if (type == @"SC") (oRCol as EditTextColumn).ChooseFromListUID = @"SCReasonCode";
                    else (oRCol as EditTextColumn).ChooseFromListUID = @"DTReasonCode";
                    (oRCol as EditTextColumn).ChooseFromListAlias = @"Code";
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The model saved is the one that the grid round-trips kept in step with the form.
                if (itemEvent.ItemUID == @"btnSave")
                {
                    ((OperationTimeRecReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model"))
                        .Save();
                }
                // Item "2" closes the form after the press has been handled.
                if (itemEvent.ItemUID == @"2") { itemEvent.CurrentForm.Close(); }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion Handling Events

        #region Model

        private void ChechIfWeMustNewRowInGrid(Form frm, int ROW)
        {
            // The model must already be registered for this form, because it is used without any
            // check.
            OperationTimeRecReasonModel model = FormDataHolder.GetResource(frm.UniqueID, "Model");

            try
            {
                // Freezing stops the form from repainting while the model rewrites it. The finally
                // block unfreezes it even if loading throws.
                frm.Freeze(true);

                // The order matters: grid values are read into the model first, then written back,
                // so the form shows the model's updated rows.
                model.LoadFromForm();
                model.LoadToForm();
            }
            finally
            {
                frm.Freeze(false);
            }

        }

        #endregion Model

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from every other form type are declined here.
            return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRec";
        }
    }


}
