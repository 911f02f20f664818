/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_ReasTimeRec", whose grid
 * "EmplTmeRec" shows rows of the "Reasons" data table, each with a reason type, code and name. A
 * model is kept per form in FormDataHolder under the key "Model". After a grid edit the model is
 * reloaded from the form and written back, and "btnSave" saves it. Before the reason-code
 * choose-from-list opens, its source list is switched to match the row's type, and the picked code
 * and name are written into the row afterwards. Link presses open the resource or reason master
 * data form instead of the default handling.
 */
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    /// <summary>
    /// Carries the same form type string that HandleEvent compares against.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ReasTimeRec")]
    class OperationTimeRecordingReasonsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// The resize layout is built here so formresizer is set before any resize event can reach
        /// OnFormResizeAfter.
        /// </summary>
        public OperationTimeRecordingReasonsEventHandler() : base()
        {
            InitializeFormResizeInfo();
        }
        [Log]
        public void InitializeFormResizeInfo()
        {
            try
            {
                
                // The layout comes from this XML form definition, so the path must match the
                // file's location.
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(@"UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml");
            }
            catch (Exception)
            {
                
                // Each handler rethrows the caught exception unchanged, so failures reach the
                // caller with their original stack.
                throw;
            }
        }
        [Log]
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                

                // Hidden forms are skipped; only a visible form is laid out again.
                if (frm.Visible)
                    formresizer.Resize(ref frm);
            }
            catch (Exception)
            {

                throw;
            }
        }
        [Log]
        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Only a changed value in the grid triggers the model round trip; validating an
                // unchanged cell does nothing.
                if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
                {
                    ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }
        [Log]
        public override void OnComboSelectAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
                {
                    SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                    // The event row is a grid row, and GetDataTableRowIndex maps it to the bound
                    // data table row, which can differ from it.
                    int Row = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                    SAPbouiCOM.DataTable oDataTable = frm.DataSources.DataTables.Item("Reasons");
                    // A code picked for the old type belongs to the other reason list, so changing
                    // the type blanks both code and name.
                    oDataTable.SetValue("U_ReasonCode", Row, "");
                    oDataTable.SetValue("ReasonName", Row, "");
                    
                }
            }
            catch (Exception)
            {

                throw;
            }
        }
        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
                {
                    // SelectedObjects is null when nothing was picked, and in that case the row is
                    // left as it was.
                    if (itemEvent.CFL_Event.SelectedObjects != null)
                    {
                        SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                        int Row = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                        SAPbouiCOM.DataTable oDataTable = frm.DataSources.DataTables.Item("Reasons");
                        
                        // Only the first selected object (index 0) is copied, even if several were
                        // returned.
                        oDataTable.SetValue("U_ReasonCode", Row, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                        oDataTable.SetValue("ReasonName", Row, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
                    }

                }
            }
            catch (Exception)
            {

                throw;
            }
        }
        [Log]
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "lnkResCode")
                {
                    // The trimmed "ResCode" user data source value is passed through
                    // GetResourceCode with an empty first argument, and the result is opened in
                    // form "DORBEFEN_12".
                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12",
                        CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetResourceCode(string.Empty, itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()),
                        API.Core.ObjectTypes.Resource, false);
                    // Stops the default handling of the link press, so only the form opened above
                    // appears.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }
        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
                {
                    var frm = itemEvent.CurrentForm;
                    SAPbouiCOM.Grid oGrid = frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;

                    SAPbouiCOM.GridColumn col_ReasonCode = oGrid.Columns.Item("U_ReasonCode");
                    int Row = oGrid.GetDataTableRowIndex(itemEvent.Row);
                    SAPbouiCOM.DataTable oDataTable = frm.DataSources.DataTables.Item("Reasons");
                    string ReasonType = oDataTable.GetValue("U_ReasonType", Row).Trim();
                    string ReasonCode = oDataTable.GetValue("U_ReasonCode", Row).Trim();
                    // "SC" opens the scheduling reason form and object type. Any other type,
                    // including empty, opens the rework reason form.
                    API.UI.FormOpener.OpenMasterDataForm(ReasonType == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason",
                        ReasonCode,
                        ReasonType == "SC" ? API.Core.ObjectTypes.SchedulingReason : API.Core.ObjectTypes.ReworkReason, false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }
        [Log]
        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
                {
                    SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                    SAPbouiCOM.Grid oGrid = frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;

                    SAPbouiCOM.GridColumn col_ReasonCode = oGrid.Columns.Item("U_ReasonCode");
                    int Row = oGrid.GetDataTableRowIndex(itemEvent.Row);
                    SAPbouiCOM.DataTable oDataTable = frm.DataSources.DataTables.Item("Reasons");
                    string ReasonType = oDataTable.GetValue("U_ReasonType", Row).Trim();
                    // An empty type defaults to "SC" and is also written into the row, so the row
                    // and the chosen list agree.
                    if (String.IsNullOrEmpty(ReasonType))
                    {
                        oDataTable.SetValue("U_ReasonType", Row, "SC");
                        ReasonType = "SC";
                    }
                    // For example, type "SC" uses list "SCReasonCode", while any other type uses
                    // "DTReasonCode". The alias "Code" is the field copied back in
                    // OnChooseFromListAfter.
                    if (ReasonType == "SC")
                    {
                        (col_ReasonCode as SAPbouiCOM.EditTextColumn).ChooseFromListUID = "SCReasonCode";
                    }
                    else
                    {
                        (col_ReasonCode as SAPbouiCOM.EditTextColumn).ChooseFromListUID = "DTReasonCode";
                    }
                    (col_ReasonCode as SAPbouiCOM.EditTextColumn).ChooseFromListAlias = "Code";
                    
                }
            }
            catch (Exception)
            {

                throw;
            }
        }
        [Log]
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "btnSave")
                {
                    // The model is looked up by the form's UniqueID, so each open instance of the
                    // form saves its own data.
                    OperationTimeRecReasonModel model = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model");
                    model.Save();
                }
                // Item "2" closes the form once the press itself has been handled.
                if (itemEvent.ItemUID == "2")
                {
                    itemEvent.CurrentForm.Close();
                }
            }
            catch (Exception)
            {

                throw;
            }
        }
        /// <summary>
        /// Reads the grid into the model and then writes the model back. Any rows the model adds,
        /// drops or changes while loading show up in the grid.
        /// </summary>
        private void ChechIfWeMustNewRowInGrid(SAPbouiCOM.Form frm, int ROW)
        {
            // The model is fetched before the freeze, so a failed lookup leaves the form unfrozen.
            OperationTimeRecReasonModel model = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {
                // Freezing stops the form redrawing during the reload. The finally block unfreezes
                // it even if either load throws.
                frm.Freeze(true);
                model.LoadFromForm();
                model.LoadToForm();
            }
            finally
            {
                frm.Freeze(false);
            }
           
        }
        [Log]
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Only events from the "DORBEFEN_ReasTimeRec" form are handled here.
                var bubbleEvent = itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRec";
                // Any other form type yields false, including one that differs only in letter
                // case, because the comparison is ordinal.
                return bubbleEvent;
            }
            catch (Exception)
            {

                throw;
            }
 
        }


    }
}
