/*
 * Handles SAP Business One UI item events for forms of type "DORBEFEN_ReasTimeRec". On these
 * forms, rows of the "EmplTmeRec" grid map to rows of the "Reasons" data table, and each row holds
 * a reason type, a reason code and a reason name. HandleEvent decides which forms this handler
 * serves. Row data goes through an OperationTimeRecReasonModel stored per form in FormDataHolder
 * under the key "Model": a validated grid edit re-syncs it with the form, and the save button
 * calls its Save. A reason code is picked in two steps: the Before handler points the grid column
 * at the list for the row's type, then the After handler writes the chosen code and name into that
 * row.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ReasTimeRec")]
    class OperationTimeRecordingReasonsEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingReasonsEventHandler()
        {
            // The layout is read once per handler instance, from the form's XML definition, and
            // OnFormResizeAfter reuses it on every resize.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo("UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml");}            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                // Resizing is skipped while the form is hidden.
                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // The handler reacts only when a grid value really changed; unchanged validations
                // leave the model alone.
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

        public override void OnComboSelectAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
                {
                    var frm = itemEvent.CurrentForm;
                    var emplTmeRecGrd = (SAPbouiCOM.Grid)frm.Items.Item("EmplTmeRec").Specific;

                    // Grid row numbers can differ from data table row numbers, so the row is
                    // translated before the data table is written.
                    int ROW = emplTmeRecGrd.GetDataTableRowIndex(itemEvent.Row);

                    SAPbouiCOM.DataTable reasonDT = frm.DataSources.DataTables.Item("Reasons");
                    // Codes come from a different list per type ("SCReasonCode" or
                    // "DTReasonCode"), so a code and name chosen under the old type are cleared.
                    reasonDT.SetValue("U_ReasonCode", ROW, "");
                    reasonDT.SetValue("ReasonName", ROW, "");
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
                {
                    // A cancelled list returns no selection, and the row is left unchanged.
                    if (itemEvent.CFL_Event.SelectedObjects == null)
                        return;

                    var frm = itemEvent.CurrentForm;

                    var emplTmeRecGrd = (SAPbouiCOM.Grid)frm.Items.Item("EmplTmeRec").Specific;

                    int ROW = emplTmeRecGrd.GetDataTableRowIndex(itemEvent.Row);

                    SAPbouiCOM.DataTable reasonDT = frm.DataSources.DataTables.Item("Reasons");
                    // Only the first selected object is used, so picking several codes keeps just
                    // one.
                    dynamic cost = itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0);
                    reasonDT.SetValue("U_ReasonCode", ROW, cost);

                    dynamic name = itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0);
                    reasonDT.SetValue("ReasonName", ROW, name);

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnItemPressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "lnkResCode")
                {
                    // The trimmed "ResCode" user data source value is resolved to a resource code
                    // and opened in the "DORBEFEN_12" master data form. Cancelling the bubble
                    // stops the default handling of the press.
                    FormOpener.OpenMasterDataForm("DORBEFEN_12", ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()));
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
                {
                    var frm = itemEvent.CurrentForm;

                    var emplTmeRecGrd = (SAPbouiCOM.Grid)frm.Items.Item("EmplTmeRec").Specific;
                    var reasonCodeColumn = emplTmeRecGrd.Columns.Item("U_ReasonCode");
                    int ROW = emplTmeRecGrd.GetDataTableRowIndex(itemEvent.Row);

                    SAPbouiCOM.DataTable reasonDT = frm.DataSources.DataTables.Item("Reasons");
                    string reasonType = reasonDT.GetValue("U_ReasonType", ROW).Trim();
                    string reasonCode = reasonDT.GetValue("U_ReasonCode", ROW).Trim();
                    // Type "SC" opens the SC reason form; any other value, including an empty one,
                    // opens "DORBEFEN_RWReason" with ObjectTypes.ReasonRW.
                    FormOpener.OpenMasterDataForm( reasonType == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", reasonCode, reasonType == "SC"? ObjectTypes.SCReason : ObjectTypes.ReasonRW);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
                {

                    var frm = itemEvent.CurrentForm;

                    var emplTmeRecGrd = (SAPbouiCOM.Grid)frm.Items.Item("EmplTmeRec").Specific;
                    var reasonCodeColumn = (SAPbouiCOM.GridColumn) emplTmeRecGrd.Columns.Item("U_ReasonCode");
                    int ROW = emplTmeRecGrd.GetDataTableRowIndex(itemEvent.Row);

                    SAPbouiCOM.DataTable reasonDT = frm.DataSources.DataTables.Item("Reasons");
                    string reasonType = reasonDT.GetValue("U_ReasonType", ROW).Trim();
                    // A row with no type defaults to "SC". The default is written back so the
                    // After handler and the link button see the same type the list was chosen for.
                    if (String.IsNullOrEmpty(reasonType))
                    {
                        reasonDT.SetValue("U_ReasonType", ROW, "SC");
                        reasonType = "SC";
                    }

                    // The column's list is swapped just before it opens, so one shared column
                    // serves rows of different types. For example, a row typed "DT" gets
                    // "DTReasonCode".
                    if (reasonType == "SC")
                    {
                        ((SAPbouiCOM.EditTextColumn)reasonCodeColumn).ChooseFromListUID = "SCReasonCode";
                    }
                    else
                    {
                        ((SAPbouiCOM.EditTextColumn)reasonCodeColumn).ChooseFromListUID = "DTReasonCode";
                    }
                    ((SAPbouiCOM.EditTextColumn)reasonCodeColumn).ChooseFromListAlias = "Code";

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // The form's stored model is saved as it stands; grid edits reach it only through
                // the validation re-sync.
                if (itemEvent.ItemUID == "btnSave")
                {
                    ((OperationTimeRecReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();
                }

                // Pressing item "2" closes the form after the press is handled.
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

        /// <summary>
        /// The model reads the edited grid back in, then rewrites the form from itself, so any rows
        /// it adds or drops appear in the grid. The model is looked up before freezing, so a failed
        /// lookup never leaves the form frozen.
        /// </summary>
        private void ChechIfWeMustNewRowInGrid(SAPbouiCOM.Form frm, int ROW)
        {
            OperationTimeRecReasonModel frmModel = FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {
                // Freezing hides the intermediate redraws of the reload. The finally block
                // unfreezes the form even if loading fails.
                frm.Freeze(true);
                frmModel.LoadFromForm();
                frmModel.LoadToForm();
            }
            finally
            {
                frm.Freeze(false);
            }

        }

        public override bool HandleEvent(ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Only forms of this exact type are handled; every other form falls through to
                // other handlers.
                return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRec";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
