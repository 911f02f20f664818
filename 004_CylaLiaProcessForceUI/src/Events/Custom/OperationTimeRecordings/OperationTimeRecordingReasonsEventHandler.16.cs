/*
 * Handles user interface events for one reasons form, whose grid "EmplTmeRec" is backed by the
 * "Reasons" data table. Each grid row has a reason type that decides which choose-from-list feeds
 * its reason code and which master data form its link opens. Changing the type clears the row's
 * code and name, and picking from the list fills them in. A model object is stored per form in
 * FormDataHolder under "Model". Grid edits make that model reload from the form and write back to
 * it, and the save button calls the model's Save.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    /// <summary>
    /// HandleEvent compares FormTypeEx against this same form type string.
    /// </summary>
    [EnableEvent("DORBEFEN_ReasTimeRec")]
    class OperationTimeRecordingReasonsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The layout is loaded once per handler instance, so a failure to read the form XML
        /// surfaces as an exception from the constructor.
        /// </summary>
        public OperationTimeRecordingReasonsEventHandler()
        {
            InitializeFormResizeInfo();
        }
        public void InitializeFormResizeInfo()
        {
            try
            {
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(@"UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml");
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Hidden forms are skipped, so the resize info is applied only to a visible form.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;

                if (frm.Visible)
                {
                    formresizer.Resize(ref frm);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Only a changed value in the reasons grid triggers a round trip through the model;
        /// validations on other items or unchanged cells do nothing.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
                {
                    ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // A reason code belongs to the list chosen by its type, so a new type makes the
                // old code and name stale and both are blanked.
                if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
                {
                    SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                    // The event row is a grid row, and GetDataTableRowIndex converts it because
                    // grid rows and data table rows need not coincide.
                    int ROW = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                    SAPbouiCOM.DataTable dtGridData = frm.DataSources.DataTables.Item("Reasons");

                    dtGridData.SetValue("U_ReasonCode", ROW, "");
                    dtGridData.SetValue("ReasonName", ROW, "");
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Matches both list IDs set in OnChooseFromListBefore, "SCReasonCode" and
                // "DTReasonCode", since both end in "ReasonCode".
                if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
                {
                    if (itemEvent.CFL_Event.SelectedObjects == null)
                        return;
                    SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                    int ROW = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                    SAPbouiCOM.DataTable dtGridData = frm.DataSources.DataTables.Item("Reasons");
                    // Only the first selected object, at index 0, is copied, with its Code going
                    // into the code column and its Name into the name column.
                    dtGridData.SetValue("U_ReasonCode", ROW, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                    dtGridData.SetValue("ReasonName", ROW, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));

                }
            }
            catch (Exception e)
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
                    // The resource code comes from the user data source "ResCode" after trimming
                    // and is passed through GetResourceCode before the resource master form opens.
                    FormOpener.OpenMasterDataForm("DORBEFEN_12", CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()), CylaLia.ProcessForce.API.Core.ObjectTypes.tResource);

                    // Returning false stops the default link handling, so only the form opened
                    // above appears.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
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
                    SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                    SAPbouiCOM.Grid grid = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid);
                    var c = grid.Columns.Item("U_ReasonCode");
                    int ROW = grid.GetDataTableRowIndex(itemEvent.Row);
                    SAPbouiCOM.DataTable dtGridData = frm.DataSources.DataTables.Item("Reasons");

                    string reasonType = dtGridData.GetValue("U_ReasonType", ROW).Trim();
                    string reasonCode = dtGridData.GetValue("U_ReasonCode", ROW).Trim();

                    // A type of "SC" opens "DORBEFEN_SCReason" as tSetupReason. Any other value,
                    // including an empty type, opens "DORBEFEN_RWReason" as tRuntimeWastageReason.
                    FormOpener.OpenMasterDataForm(reasonType == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", reasonCode, reasonType == "SC" ? CylaLia.ProcessForce.API.Core.ObjectTypes.tSetupReason : CylaLia.ProcessForce.API.Core.ObjectTypes.tRuntimeWastageReason);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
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
                    SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                    SAPbouiCOM.Grid grid = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid);
                    var c = grid.Columns.Item("U_ReasonCode");
                    int ROW = grid.GetDataTableRowIndex(itemEvent.Row);
                    SAPbouiCOM.DataTable dtGridData = frm.DataSources.DataTables.Item("Reasons");
                    string reasonType = dtGridData.GetValue("U_ReasonType", ROW).Trim();
                    // An empty type defaults to "SC" and is written back to the data table, so the
                    // combo, the link target and the list stay in agreement for that row.
                    if(string.IsNullOrEmpty(reasonType))
                    {
                        dtGridData.SetValue("U_ReasonType", ROW, "SC");
                        reasonType = "SC";
                    }

                    // Example: type "SC" binds the column to list "SCReasonCode", and any other
                    // type binds it to "DTReasonCode". This must be done before the list opens so
                    // the right list is shown.
                    if (reasonType == "SC")
                    {
                        (c as SAPbouiCOM.EditTextColumn).ChooseFromListUID = "SCReasonCode";
                    }
                    else
                    {
                        (c as SAPbouiCOM.EditTextColumn).ChooseFromListUID = "DTReasonCode";
                    }
                    (c as SAPbouiCOM.EditTextColumn).ChooseFromListAlias = "Code";

                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The model must already be stored for this form's UniqueID, because the cast and
                // the Save call depend on it.
                if (itemEvent.ItemUID == "btnSave")
                {
                    ((OperationTimeRecReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();
                }
                if (itemEvent.ItemUID == "2") //Cancel
                {
                    itemEvent.CurrentForm.Close();
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the grid into the model and then writes the model back to the form, so the grid is
        /// rebuilt from the model's state. The ROW argument is not consulted.
        /// </summary>
        private void ChechIfWeMustNewRowInGrid(SAPbouiCOM.Form frm, int ROW)
        {
            OperationTimeRecReasonModel model = FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {
                // Freezing holds back repaints during the rebuild, and the finally block unfreezes
                // the form even if loading throws.
                frm.Freeze(true);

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
            try
            {
                // Returning true only for this form type keeps events from other forms out of this
                // handler.
                return  itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRec";

            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
