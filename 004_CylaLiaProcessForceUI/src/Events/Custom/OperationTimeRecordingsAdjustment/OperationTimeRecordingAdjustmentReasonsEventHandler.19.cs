/*
 * Handles UI events for the DORBEFEN_ReasTimeRecAdj form, whose EmplTmeRec grid edits rows of the
 * Reasons data table, each row holding a reason type, a reason code and a reason name. Changing a
 * row's type clears its code and name. The code's choose-from-list is switched by type before it
 * opens, and the chosen code and name are written back after. Link presses open the matching
 * master data form. A per-form model stored in FormDataHolder under "Model" is shared: grid
 * validation rebuilds the form from it, and the save button persists it.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;

using SAPbobsCOM;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    class OperationTimeRecordingAdjustmentReasonsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Builds the resize layout at construction, so formresizer is ready before any resize
        /// event reaches this handler.
        /// </summary>
        public OperationTimeRecordingAdjustmentReasonsEventHandler()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // Reads the layout from the form's XML definition, so any failure here surfaces
                // when the handler is constructed.
                formresizer = new FormResizeInfo("UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml");
            }
            catch (Exception ex)
            {
                
                throw;
            }
            
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form frm = itemEvent.CurrentForm;
                // Resizing is skipped while the form is hidden, so only a displayed form gets the
                // stored layout.
                if (frm.Visible)
                    formresizer.Resize(ref frm);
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
                // Only a changed value in the EmplTmeRec grid triggers the rebuild, so leaving an
                // untouched cell does no work.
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
                // A new reason type invalidates any code already chosen, because the code list
                // depends on the type, so the row's code and name are blanked.
                if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
                {
                    var frm = itemEvent.CurrentForm;
                    // GetDataTableRowIndex turns the grid row reported by the event into the
                    // matching Reasons data table row, which the writes below require.
                    var row = (frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    var dt = frm.DataSources.DataTables.Item("Reasons");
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
                    // With no selection there is nothing to copy, and the row keeps its values.
                    if (itemEvent.CFL_Event.SelectedObjects == null) return;
                    var frm = itemEvent.CurrentForm;
                    var row = (frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    var dt = frm.DataSources.DataTables.Item("Reasons");
                    // Only the first selected record, index 0, is used; its Code and Name fill the
                    // row's code and name columns.
                    dt.SetValue("U_ReasonCode", row, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                    dt.SetValue("ReasonName", row, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));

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
                    var frm = itemEvent.CurrentForm;
                    // Trims the ResCode user data source value and passes it with an empty first
                    // argument to GetResourceCode; the result is the key for the resource master
                    // data form.
                    var resCode = ItemUtils.Technology.GetResourceCode(string.Empty, frm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim());
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12",resCode, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceMasterData,false);
                    // Cancels further handling of the press once the form has been opened here.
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
                    var grid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                    var column = grid.Columns.Item("U_ReasonCode");
                    var row = grid.GetDataTableRowIndex(itemEvent.Row);
                    var dt = frm.DataSources.DataTables.Item("Reasons");

                    string entity = ((string)dt.GetValue("U_ReasonType", row)).Trim();
                    string reasonCode = ((string)dt.GetValue("U_ReasonCode", row)).Trim();

                    // Picks the form and object type from the row's trimmed reason type: "SC"
                    // opens DORBEFEN_SCReason, and any other value, including an empty one, opens
                    // DORBEFEN_RWReason.
                    API.UI.FormOpener.OpenMasterDataForm(entity == "SC" ? "DORBEFEN_SCReason":"DORBEFEN_RWReason",reasonCode, entity == "SC" ? ObjectTypes.SCReason: ObjectTypes.RWReason, false);
                    SetBubbleEvent(false);
                    
                    
                }
                
            }
            catch (Exception ex)
            {
                
                throw;
            }
        
    }
    /// <summary>
    /// Runs before the list opens, so the column's list must be chosen here for the user to see the
    /// right codes.
    /// </summary>
    public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
    {
        try
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                var frm = itemEvent.CurrentForm;
                var grid = frm.Items.Item("EmplTmeRec").Specific as Grid;
                var column = grid.Columns.Item("U_ReasonCode");
                var row = grid.GetDataTableRowIndex(itemEvent.Row);
                var dt = frm.DataSources.DataTables.Item("Reasons");

                string entity = ((string)dt.GetValue("U_ReasonType", row)).Trim();
                // A row without a type is given "SC" in both the table and the local variable. For
                // example, an empty new row opens the SCReasonCode list and shows SC afterwards.
                if (string.IsNullOrEmpty(entity))
                {
                    dt.SetValue("U_ReasonType", row, "SC");
                    entity = "SC";
                }
                // "SC" selects the SCReasonCode list; every other type selects DTReasonCode. The
                // column alias is then set to Code in both cases.
                if (entity == "SC")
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
        catch (Exception ex)
        {
            
            throw;
        }
        


    }
    public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
    {
        try
        {
            // The two checks are independent: btnSave saves the shared model, and item "2" closes
            // the form.
            if (itemEvent.ItemUID == "btnSave")
            {
                OperationTimeRecAdjustmentReasonModel model = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model");
                model.Save();
            }
            if (itemEvent.ItemUID == "2")
                itemEvent.CurrentForm.Close();
        }
        catch (Exception ex)
        {
            
            throw;
        }
    }
        /// <summary>
        /// The ROW argument is not used. The whole grid is rebuilt by reading the form into the
        /// model and writing it back, so the model can reshape the rows, for example by adding a
        /// row.
        /// </summary>
        private void ChechIfWeMustNewRowInGrid(Form frm, int ROW)
        {
            OperationTimeRecAdjustmentReasonModel model = FormDataHolder.GetResource(frm.UniqueID, "Model");

            try
            {
                // Freezing hides the redraws made by the reload, and the finally block unfreezes
                // the form even when loading throws.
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
        /// Only forms of type "DORBEFEN_ReasTimeRecAdj" are handled here.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to the form type also named in the EnableEvent attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRecAdj";
        }
    }
}
