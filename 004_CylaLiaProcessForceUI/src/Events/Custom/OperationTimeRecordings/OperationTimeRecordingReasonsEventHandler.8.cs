/*
 * Handles item events for forms of type "DORBEFEN_ReasTimeRec", which edit time-recording reasons
 * in the grid "EmplTmeRec" backed by the data table "Reasons". Each row has a type ("SC" for
 * scrap, anything else for rework) that decides which lookup list and which master data form its
 * reason code uses. Changing the type clears the code, the lookup writes code and name back, and
 * link presses open the matching master data form. Cell edits and the save button go through a
 * model stored per form under "Model", and a resize layout loaded at construction is applied after
 * resizes.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    /// <summary>
    /// The string here is the same form type that HandleEvent accepts.
    /// </summary>
    [EnableEvent("DORBEFEN_ReasTimeRec")]
    class OperationTimeRecordingReasonsEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingReasonsEventHandler()
        {
            // Loads the layout once per handler instance, so OnFormResizeAfter can reuse it. A
            // load failure propagates out of the constructor.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout comes from the form's XML definition, and any exception is rethrown
                // unchanged.
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo("UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml");
            }
            catch(Exception ex)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var frm = itemEvent.CurrentForm;

                // Only visible forms are re-laid out. A hidden form is skipped until a later
                // resize.
                if (frm.Visible)
                {
                    formresizer.Resize(ref frm);
                }
            }
            catch (Exception ex)
            {
                throw;
                
            }
            finally
            {
               
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Reacts only to grid cells whose value actually changed, so leaving a cell
                // untouched triggers no model reload.
                if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
                {
                    ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                // A code chosen under the old type belongs to the other list, so both the code and
                // its displayed name are cleared when the type combo changes.
                if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
                {
                    var frm = itemEvent.CurrentForm;

                    // Maps the event's grid row to the matching row of the Reasons data table, so
                    // the values land on the row the user sees.
                    var row = (frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    var dataTable = frm.DataSources.DataTables.Item("Reasons");
                    dataTable.SetValue("U_ReasonCode", row, String.Empty);
                    dataTable.SetValue("ReasonName", row, String.Empty);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The suffix matches both "SCReasonCode" and "DTReasonCode", the lists that
                // OnChooseFromListBefore assigns, so one branch serves scrap and rework.
                if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
                {
                    // The lookup can close without a selection. In that case nothing is written
                    // and the row keeps its old values.
                    if (itemEvent.CFL_Event.SelectedObjects ==null)
                    {
                        return;
                    }

                    var frm = itemEvent.CurrentForm;

                    var row = (frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    var dataTable = frm.DataSources.DataTables.Item("Reasons"); 
                    // Only the first selected object (index 0) is used. Its Code fills
                    // U_ReasonCode and its Name fills the display column ReasonName.
                    dataTable.SetValue("U_ReasonCode", row, itemEvent.CFL_Event.SelectedObjects.GetValue("Code",0));
                    dataTable.SetValue("ReasonName", row, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0)); 
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {

            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if(itemEvent.ItemUID == "lnkResCode")
                {
                    // Opens the resource master data for the trimmed value of the user data source
                    // "ResCode". SetBubbleEvent(false) then stops the platform from also handling
                    // the press.
                    FormOpener.OpenMasterDataForm("DORBEFEN_12",API.Tools.ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()),API.Core.ObjectTypes.Resource,false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if(itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
                {
                    var frm = itemEvent.CurrentForm;
                    var rMatrix =frm.Items.Item("EmplTmeRec").Specific as Grid;
                    var column = rMatrix.Columns.Item("U_ReasonCode");
                    var row = rMatrix.GetDataTableRowIndex(itemEvent.Row);
                    var dataTable = frm.DataSources.DataTables.Item("Reasons");
                    string reasonType = dataTable.GetValue("U_ReasonType", row).Trim();
                    string reasonCode = dataTable.GetValue("U_ReasonCode", row).Trim();
                    // Unlike OnChooseFromListBefore, an empty type is not turned into "SC" here. A
                    // row with no type therefore opens the rework form and the rework object type.
                    FormOpener.OpenMasterDataForm(reasonType == "SC" ? "DORBEFEN_SCReason":"DORBEFEN_RWReason", reasonCode, reasonType == "SC" ? API.Core.ObjectTypes.ScrapReason : API.Core.ObjectTypes.ReworkReason, false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
            }
        }
        /// <summary>
        /// Points the reason code column at the lookup list that matches the row's type before the
        /// list opens. This way one column can offer either scrap or rework codes.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            { 
                if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
                {
                    var frm = itemEvent.CurrentForm;
                    var rMatrix = frm.Items.Item("EmplTmeRec").Specific as Grid;
                    var column = rMatrix.Columns.Item("U_ReasonCode");
                    var row = rMatrix.GetDataTableRowIndex(itemEvent.Row);
                    var dataTable = frm.DataSources.DataTables.Item("Reasons");
                    string reasonType = dataTable.GetValue("U_ReasonType", row).Trim();
                    // A row with no type yet is treated as a scrap row. The type is also written
                    // back to the row, so the code picked next stays consistent with it.
                    if (String.IsNullOrEmpty(reasonType))
                    {
                        dataTable.SetValue("U_ReasonType", row,"SC");
                        reasonType = "SC";
                    }
                    // Any type other than "SC" uses the rework list (DTReasonCode).
                    if (reasonType == "SC")
                    { 
                        (column as EditTextColumn).ChooseFromListUID = "SCReasonCode";
                    }
                    else
                    { 
                        (column as EditTextColumn).ChooseFromListUID = "DTReasonCode";
                    }
                    (column as EditTextColumn).ChooseFromListAlias= "Code"; 
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {

            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The model is looked up by the form's UniqueID and key "Model", the same entry
                // ChechIfWeMustNewRowInGrid reloads, so saving persists what those reloads built.
                if (itemEvent.ItemUID == "btnSave")
                {
                    (FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model") as OperationTimeRecReasonModel).Save();
                }
                // Item "2" closes the form once its press has been processed.
                if(itemEvent.ItemUID == "2")
                {
                    itemEvent.CurrentForm.Close();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                
            }
        }
        /// <summary>
        /// Reads the grid into the model and writes it straight back, so the model rebuilds the
        /// grid contents after a cell edit. The form is frozen to avoid redrawing during the
        /// round-trip, and the finally block unfreezes it even when a load throws.
        /// </summary>
        private void ChechIfWeMustNewRowInGrid(SAPbouiCOM.Form frm, Int32 ROW)
        {

            var model =(FormDataHolder.GetResource(frm.UniqueID, "Model") as OperationTimeRecReasonModel);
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

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
               // Returns true only for events whose form type is "DORBEFEN_ReasTimeRec", so the
               // overrides above run only for that form.
               return (itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRec");
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                
            }
        }
    }
}
