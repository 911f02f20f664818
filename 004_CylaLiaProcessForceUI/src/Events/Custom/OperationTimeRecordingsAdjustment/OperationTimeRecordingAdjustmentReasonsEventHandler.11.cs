/*
 * Handles item events for forms whose type is "DORBEFEN_ReasTimeRecAdj", where the "EmplTmeRec"
 * grid is bound to the "Reasons" data table holding a reason type, code and name per row.
 * HandleEvent filters events to that form type, and the other handlers then keep the row cells
 * consistent, choose which reason list a row offers, open linked master data forms and resize the
 * form. Grid edits and the save button both go through the model stored in FormDataHolder under
 * the form's unique ID and the key "Model". Before any cell is read or written, the grid row is
 * converted with GetDataTableRowIndex, because grid row numbers and data table row numbers can
 * differ.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    internal class OperationTimeRecordingAdjustmentReasonsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Builds the resize info once for each handler instance, so every later resize event
        /// reuses it.
        /// </summary>
        public OperationTimeRecordingAdjustmentReasonsEventHandler()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout is read from this XML path; any failure here propagates out of the
                // constructor.
                formresizer =
                    new FormResizeInfo("UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml");
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var frm = itemEvent.CurrentForm;
                // Hidden forms are skipped, so resize events only lay out a form that is visible.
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

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only a changed value in the reasons grid triggers the model round trip; other
                // items and unchanged validations are ignored.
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
                // A new reason type makes the old code and name meaningless, because
                // OnChooseFromListBefore picks the code list from the type, so both cells are
                // blanked.
                if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
                {
                    SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                    int row = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                    SAPbouiCOM.DataTable reasonsDataTable = frm.DataSources.DataTables.Item("Reasons");
                    reasonsDataTable.SetValue("U_ReasonCode", row, "");
                    reasonsDataTable.SetValue("ReasonName", row, "");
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
                // EndsWith matches both "SCReasonCode" and "DTReasonCode", the two lists that
                // OnChooseFromListBefore assigns to the code column.
                if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
                {
                        // With no selection, the row keeps its current code and name.
                        if(itemEvent.CFL_Event.SelectedObjects!=null)
                        {
                            SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                            int row = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                            SAPbouiCOM.DataTable reasonsDataTable = frm.DataSources.DataTables.Item("Reasons");
                            // Only the first selected object is used, and its Code and Name fill
                            // the two cells of the same row.
                            reasonsDataTable.SetValue("U_ReasonCode", row, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                            reasonsDataTable.SetValue("ReasonName", row, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
                        }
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
                    // The resource code comes from the trimmed "ResCode" user data source, and
                    // GetResourceCode receives an empty string as its first argument.
                    FormOpener.OpenMasterDataForm("DORBEFEN_12", ItemUtils.Technology.GetResourceCode("",
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()),
                        ObjectTypes.ProcessTechnology);
                    // Cancelling the bubble stops the default processing for this press, so only
                    // the master data form opens.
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
                    SAPbouiCOM.Grid grid = frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;
                    SAPbouiCOM.GridColumn column = grid.Columns.Item("U_ReasonCode");
                    int row = grid.GetDataTableRowIndex(itemEvent.Row);
                    SAPbouiCOM.DataTable reasonsDataTable = frm.DataSources.DataTables.Item("Reasons");
                    string reasonType = reasonsDataTable.GetValue("U_ReasonType", row).Trim();
                    string reasonCode = (reasonsDataTable.GetValue("U_ReasonCode", row)).Trim();

                    // Any reason type other than "SC" opens the rework reason master, so an
                    // empty or unknown type falls through to rework here, unlike the
                    // choose-from-list path, which defaults it to scrap.
                    FormOpener.OpenMasterDataForm(reasonType == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason",
                    reasonCode, reasonType == "SC" ? ObjectTypes.ScrapReason : ObjectTypes.ReworkReason);
                    // Stops default link handling, so only the chosen reason master form opens.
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
                    SAPbouiCOM.Grid grid = frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;
                    // The code column's list is changed per row here, just before the list opens,
                    // so the same column can offer a different list on each row.
                    SAPbouiCOM.GridColumn column = grid.Columns.Item("U_ReasonCode");
                    int row = grid.GetDataTableRowIndex(itemEvent.Row);
                    SAPbouiCOM.DataTable reasonsDataTable = frm.DataSources.DataTables.Item("Reasons");
                    string ReasonType = (reasonsDataTable.GetValue("U_ReasonType", row)).Trim();
                    // An empty type is written back as "SC", so the row shows the type its list
                    // was chosen for.
                    if (string.IsNullOrEmpty(ReasonType))
                    {
                        reasonsDataTable.SetValue("U_ReasonType", row, "SC");
                        ReasonType = "SC";
                    }
                    // "SC" gets the scrap list; any other type, including unknown ones, gets
                    // "DTReasonCode", and the alias "Code" applies to both.
                    if (ReasonType == "SC")
                    {
                        (column as SAPbouiCOM.EditTextColumn).ChooseFromListUID = "SCReasonCode";
                    }
                    else
                    {
                        (column as SAPbouiCOM.EditTextColumn).ChooseFromListUID = "DTReasonCode";
                    }
                    (column as SAPbouiCOM.EditTextColumn).ChooseFromListAlias = "Code";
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
                // Saving is done by the model stored for this form.
                if (itemEvent.ItemUID == "btnSave")
                {
                    ((OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();
                }
                // Pressing item "2" closes the form after the press has been processed.
                if (itemEvent.ItemUID == "2")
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
        /// Round-trips the model: it reads the form's current values into the model and writes them
        /// back. This refreshes the grid after each changed value in the grid.
        /// </summary>
        private void ChechIfWeMustNewRowInGrid(SAPbouiCOM.Form frm, int ROW)
        {
            // The model is fetched and cast before freezing, so a missing model or wrong type
            // fails before the form is frozen.
            OperationTimeRecAdjustmentReasonModel tmeRecAdjustmentReasonModel = 
                                         (OperationTimeRecAdjustmentReasonModel)FormDataHolder.GetResource(frm.UniqueID, "Model");

            try
            {
                // Freezing hides the intermediate redraws of the reload, and the finally block
                // unfreezes the form even if loading throws.
                frm.Freeze(true);
                tmeRecAdjustmentReasonModel.LoadFromForm();
                tmeRecAdjustmentReasonModel.LoadToForm();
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
                // Returns true only for this form type, so the handlers above never see events
                // from other forms.
                return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRecAdj";
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
