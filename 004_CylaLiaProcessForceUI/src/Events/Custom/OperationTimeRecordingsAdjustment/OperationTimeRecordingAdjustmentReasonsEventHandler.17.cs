/*
 * Handles SAP Business One UI item events for the form type "DORBEFEN_ReasTimeRecAdj", whose grid
 * "EmplTmeRec" is bound to the "Reasons" data table holding a reason type, reason code and reason
 * name per row. HandleEvent limits the handler to that form type. The other overrides edit the
 * "Reasons" table directly when a combo value changes or a choose-from-list pick is made, and open
 * master data forms when links are pressed. A model stored in FormDataHolder under the form's
 * unique ID and the key "Model" is shared: a changed grid cell sends data through it, and the save
 * button calls its Save.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Activator;
using System;
using CylaLia.Core;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    /// <summary>
    /// The attribute's string is the same form type that HandleEvent accepts.
    /// </summary>
    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    internal class OperationTimeRecordingAdjustmentReasonsEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingAdjustmentReasonsEventHandler()
        {
            // Resize info is built once per handler instance, so an unreadable layout file makes
            // construction fail.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                this.formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo("UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml");
            }
            catch (Exception ex)
            {
               
                // A bare throw rethrows the original exception with its stack trace intact; the
                // same pattern is used in every handler below.
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // Hidden forms are skipped, so resizing only happens on a form the user can see.
                if (form.Visible)
                {
                    this.formresizer.Resize(ref form);
                }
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
                // Only a grid edit that really changed a value triggers the model round trip.
                if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
                {
                   
                    this.ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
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
                    Form form = itemEvent.CurrentForm;
                    // GetDataTableRowIndex turns the grid's row number into the matching "Reasons"
                    // row, since the two can differ.
                    int rowIndex = (form.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    DataTable dt = form.DataSources.DataTables.Item("Reasons");
                    // Code and name are cleared because OnChooseFromListBefore picks the code list
                    // by reason type, so a code chosen under the old type would belong to the
                    // other list.
                    dt.SetValue("U_ReasonCode", rowIndex, "");
                    dt.SetValue("ReasonName", rowIndex, "");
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
                // EndsWith matches both "SCReasonCode" and "DTReasonCode", the two lists the
                // column can be switched to.
                if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
                {
                    // A null selection means nothing was picked, and the row is left as it was.
                    if (itemEvent.CFL_Event.SelectedObjects != null)
                    {
                        Form form = itemEvent.CurrentForm;
                        int rowIndex = (form.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                        DataTable dt = form.DataSources.DataTables.Item("Reasons");
                        // Only the first selected object, index 0, is copied into the row.
                        dt.SetValue("U_ReasonCode", rowIndex, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                        dt.SetValue("ReasonName", rowIndex, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
                    }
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
                    // The resource code comes from the trimmed "ResCode" user data source and is
                    // opened as a resource master data form.
                    FormOpener.OpenMasterDataForm("DORBEFEN_12",
                            ItemUtils.Technology.GetResourceCode(
                                "",
                                itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()),
                            ObjectTypes.ttResource);
                    // Turning bubbling off stops the platform's own handling of the press, so only
                    // this form opener runs.
                    this.SetBubbleEvent(false);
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
                    var form = itemEvent.CurrentForm;
                    var grid = form.Items.Item("EmplTmeRec").Specific as Grid;
                    GridColumn column = grid.Columns.Item("U_ReasonCode");
                    int rowIndex = grid.GetDataTableRowIndex(itemEvent.Row);
                    DataTable dt = form.DataSources.DataTables.Item("Reasons");
                        string type = dt.GetValue("U_ReasonType", rowIndex).Trim();
                        string value = dt.GetValue("U_ReasonCode", rowIndex).Trim();
                        // Type "SC" opens "DORBEFEN_SCReason" as an operation reason; any other
                        // value, empty included, opens "DORBEFEN_RWReason" as a wastage reason.
                        FormOpener.OpenMasterDataForm(type == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", value, type == "SC" ? ObjectTypes.ctOperationReason : ObjectTypes.ctWastageReason);
                        this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                
                throw;
            }
        }

        /// <summary>
        /// This runs before the list opens, so the shared column's list can be switched to match
        /// the clicked row.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
                {
                    Form form = itemEvent.CurrentForm;
                    var grid = form.Items.Item("EmplTmeRec").Specific as Grid;
                    GridColumn column = grid.Columns.Item("U_ReasonCode");
                    int rowIndex = grid.GetDataTableRowIndex(itemEvent.Row);
                    DataTable dt = form.DataSources.DataTables.Item("Reasons");
                    string reasonType = dt.GetValue("U_ReasonType", rowIndex).Trim();
                    // An empty type defaults to "SC" and is written back, so the row's type
                    // matches the list that will be shown.
                    if (string.IsNullOrEmpty(reasonType))
                    {
                        dt.SetValue("U_ReasonType", rowIndex, "SC");
                        reasonType = "SC";
                    }

                    // For example, type "SC" uses "SCReasonCode", while a row typed anything else
                    // uses "DTReasonCode".
                    if (reasonType == "SC")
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
            catch (Exception ex)
            {
                
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Save is called on the model stored for this form.
                if (itemEvent.ItemUID == "btnSave")
                {
                    (FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model") as OperationTimeRecAdjustmentReasonModel).Save();
                }

                // Item "2" closes the form once its press has been handled.
                if (itemEvent.ItemUID == "2")
                {
                    itemEvent.CurrentForm.Close();
                }
            }
            catch (Exception ex)
            {
                
                throw;
            }
        }

        private void ChechIfWeMustNewRowInGrid(Form frm, int ROW)
        {
            OperationTimeRecAdjustmentReasonModel recordGrid = FormDataHolder.GetResource(frm.UniqueID, "Model");

            try
            {
                // Freezing stops the form from redrawing during the reload, and the finally block
                // unfreezes it even if loading throws.
                frm.Freeze(true);
                // Grid edits are read into the model first and then written back, so the form
                // shows whatever rows the model holds after the change.
                recordGrid.LoadFromForm();
                recordGrid.LoadToForm();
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
                // Returns true only for the one form type, so events from any other form are not
                // handled here.
                return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRecAdj";
            }
            catch (Exception ex)
            {
                
                throw;
            }
        }
    }
}
