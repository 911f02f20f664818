/*
 * Handles item events for one form that edits adjustment reasons for operation time recordings in
 * the grid EmplTmeRec, whose rows live in the form's "Reasons" data table. Each form instance
 * keeps a model object in FormDataHolder under its UniqueID and the key "Model". Changing a grid
 * value sends the model through the form, reading it in and writing it back. The reason type picks
 * the choose-from-list used for the code, and a completed choice fills the code and name. Link
 * presses open master data forms instead of the default action. The save button saves the model.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Models;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    /// <summary>
    /// The attribute and HandleEvent use the same form type string, so this handler only acts on
    /// that form type.
    /// </summary>
    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    class OperationTimeRecordingAdjustmentReasonsEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingAdjustmentReasonsEventHandler()
        {
            // The layout file is read once when the handler is built, so formresizer is set before
            // any resize event arrives.
            this.InitializeFormResizeInfo();
        }

        //Position form items on resizing the form
        public void InitializeFormResizeInfo()
        {
            this.formresizer = new FormResizeInfo("UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                Form frm = itemEvent.CurrentForm;

                // Forms that are not visible are skipped.
                if (frm.Visible)
                    this.formresizer.Resize(ref frm);
            }

            catch (System.Exception ex)
            {
                // Every handler here rethrows with a bare throw, which keeps the original stack
                // trace. No handler swallows an exception.
                throw;
            }

        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Acts only when a value in the EmplTmeRec grid has actually changed.
                if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
                {
                    this.ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
                }
            }
            catch (System.Exception ex)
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
                    Form frm = itemEvent.CurrentForm;

                    // The grid row number is converted to a data table row index before writing,
                    // because the two numberings need not match.
                    int idx = (frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);

                    DataTable dt = frm.DataSources.DataTables.Item("Reasons");
                    // Code and name are cleared so a code chosen under the old reason type is not
                    // left on a row with the new type.
                    dt.SetValue("U_ReasonCode", idx, "");
                    dt.SetValue("ReasonName", idx, "");
                }
            }
            catch (System.Exception ex)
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
                    // When nothing was selected, the row is left as it is.
                    if (itemEvent.CFL_Event.SelectedObjects == null)
                        return;

                    Form frm = itemEvent.CurrentForm;

                    int idx = (frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);

                    DataTable dt = frm.DataSources.DataTables.Item("Reasons");
                    // Only the first selected object is used: its Code fills U_ReasonCode and its
                    // Name fills ReasonName.
                    dt.SetValue("U_ReasonCode", idx, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                    dt.SetValue("ReasonName", idx, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
                }
            }
            catch (System.Exception ex)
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
                    // Opens the resource master data form for the code found from the trimmed
                    // ResCode user data source value.
                    FormOpener.OpenMasterDataForm("DORBEFEN_12", API.Tools.ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()), ObjectTypes.PF_RESOURCE, false);
                    // Setting the bubble event to false stops the default handling after the
                    // custom form has been opened.
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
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
                    Form frm = itemEvent.CurrentForm;
                    Grid grid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                    GridColumn col = grid.Columns.Item("U_ReasonCode");
                    int idx = grid.GetDataTableRowIndex(itemEvent.Row);

                    DataTable dt = frm.DataSources.DataTables.Item("Reasons");

                    string reasonType = dt.GetValue("U_ReasonType", idx).Trim();
                    string reasonCode = dt.GetValue("U_ReasonCode", idx).Trim();

                    // A type of "SC" opens the SC reason form. Any other value, including an empty
                    // one, opens the RW reason form with PF_ReasonDT.
                    FormOpener.OpenMasterDataForm(reasonType == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", reasonCode, reasonType == "SC" ? ObjectTypes.PF_ReasonSC : ObjectTypes.PF_ReasonDT, false);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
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
                    Form frm = itemEvent.CurrentForm;
                    Grid grid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                    GridColumn col = grid.Columns.Item("U_ReasonCode");
                    int idx = grid.GetDataTableRowIndex(itemEvent.Row);

                    DataTable dt = frm.DataSources.DataTables.Item("Reasons");

                    string reasonType = dt.GetValue("U_ReasonType", idx).Trim();

                    // A row with no reason type defaults to "SC". The value is also written to the
                    // row, so the link press and later events see the same type.
                    if (string.IsNullOrEmpty(reasonType))
                    {
                        dt.SetValue("U_ReasonType", idx, "SC");
                        reasonType = "SC";
                    }

                    // Both list IDs end with "ReasonCode", so OnChooseFromListAfter accepts a
                    // choice from either list.
                    if (reasonType == "SC")
                    {
                        (col as EditTextColumn).ChooseFromListUID = "SCReasonCode";
                    }
                    else
                    {
                        (col as EditTextColumn).ChooseFromListUID = "DTReasonCode";
                    }
                    (col as EditTextColumn).ChooseFromListAlias = "Code";
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The model is fetched by the form's UniqueID and cast, so a resource stored under
                // "Model" with another type would throw here.
                if (itemEvent.ItemUID == "btnSave")
                {
                    ((OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();
                }
                if (itemEvent.ItemUID == "2")
                {
                    itemEvent.CurrentForm.Close();
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Freezes the form during the reload. The finally block unfreezes it even when
        /// LoadFromForm or LoadToForm throws.
        /// </summary>
        private void ChechIfWeMustNewRowInGrid(Form frm, int ROW)
        {
            OperationTimeRecAdjustmentReasonModel model = ((OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(frm.UniqueID, "Model"));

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
        /// Tells the event dispatcher whether this handler applies, by exact match on the form
        /// type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRecAdj";
        }
    }
}
