/*
 * Handles the item events of the test protocol template form. It opens linked master data forms
 * from the group link and the property matrix links, and fills header and matrix fields from
 * choose-from-list picks. It also skips queued matrix loads, re-renders the form after edits to
 * watched controls, and handles resize and activation. Most handlers follow one pattern: take the
 * current form, build a fresh test protocol template document through UdoFactoryClass, load it
 * from the form, change fields, write it back with LoadToForm, and release the COM form in a
 * finally block. No state is kept between events except the control list and the resize helpers
 * built in the constructor.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Tools;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    /// <summary>
    /// Handles item events only for forms whose FormTypeEx is "DORBEFEN_TestTempl", matching the check
    /// in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_TestTempl")]
    class TestProtocolTemplateEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets up the shared state the handlers rely on: the controls that trigger a refresh in
        /// OnValidateAfter, the layout data used by OnFormResizeAfter, and the restore helper that
        /// can suppress resizing.
        /// </summary>
        public TestProtocolTemplateEventHandler()
        {
            // The initial capacity of 1 is only a starting size; the list grows as the four
            // control IDs are added.
            validatingControls = new List<string>(1);
            validatingControls.Add("codTbx");
            validatingControls.Add("tmpCodTbx");
            validatingControls.Add("tptGrCTbx");
            validatingControls.Add("tptPrpMtx");
            // Must run before any resize event, since OnFormResizeAfter calls formresizer without
            // a null check.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "tptGrCLnk")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        // The document is rebuilt from the form on every press, so it always
                        // reflects the values currently shown.
                        ITestProtocolTemplate cppDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                        (cppDocument as UIUDOBean).LoadFromForm(form);
                        // Bubbling is cancelled before the lookup, so the default link action is
                        // suppressed even when the lookup fails or finds no row, in which case
                        // nothing opens.
                        SetBubbleEvent(false);
                        string value = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCG", "Code", "U_GrpCode", cppDocument.U_GrpCode);
                        if (!String.IsNullOrEmpty(value))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_52", value, ObjectTypes.TestProtocolGroup, false);
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors inside the handler are registered and not rethrown; only failures
                        // before the inner try reach the outer catch, which rethrows with the
                        // stack trace intact.
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Opens the master data form behind a link in the property matrix. The link's column
        /// decides which table is searched and which form opens.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "tptPrpMtx")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        ITestProtocolTemplate cppDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                        (cppDocument as UIUDOBean).LoadFromForm(form);
                        ITestProtocolTemplateProperties properties = cppDocument.Properties;
                        ((IUDOChildBean)properties).SetCurrentLine(itemEvent.Row - 1);
                        // Only the two handled columns cancel bubbling; a link pressed in any
                        // other column keeps its default behaviour.
                        if (itemEvent.ColUID == "prpCodCol")
                        {
                            SetBubbleEvent(false);
                            // Looks up the test property record whose U_TestPrpCode equals the
                            // selected line's property code.
                            string value = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTPR", "Code", "U_TestPrpCode", cppDocument.Properties.U_PrpCode);
                            if (!String.IsNullOrEmpty(value))
                            {
                                CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_49", value, ObjectTypes.TestProperty, false);
                            }
                        }
                        else if (itemEvent.ColUID == "prpRfCCol")
                        {
                            SetBubbleEvent(false);
                            // Looks up the word record whose U_WordCode equals the selected line's
                            // reference code.
                            string value = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", cppDocument.Properties.U_RefCode);
                            if (!String.IsNullOrEmpty(value))
                            {
                                CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", value, ObjectTypes.Word, false);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Uses the user data source "Load" as a countdown of matrix loads to skip. While it is
        /// positive, each load is cancelled and the counter drops by one. With "2", the first two
        /// loads are cancelled (leaving "1", then "0") and the third goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // If the value cannot be converted to an int, the exception is swallowed and
                    // the load proceeds.
                    int loadType = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loadType > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadType - 1).ToString();
                    }
                }
                catch (Exception e)
                {
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// When the combo in column prpExpCol of the property matrix changes, clears that line's
        /// upper range value and lets FormTools set whether the value-to column is editable for
        /// that row.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "tptPrpMtx" && itemEvent.ColUID == "prpExpCol")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        // The form is frozen during the reload so it repaints once; the finally
                        // block always unfreezes it.
                        form.Freeze(true);
                        ITestProtocolTemplate cppDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                        (cppDocument as UIUDOBean).LoadFromForm(form);
                        ((IUDOChildBean)cppDocument.Properties).SetCurrentLine(itemEvent.Row - 1);
                        cppDocument.Properties.U_RangeValueTo = 0;
                        // Unlike SetCurrentLine, this call takes the 1-based matrix row, not Row -
                        // 1.
                        CylaLia.ProcessForce.API.UI.Tools.FormTools.Set_ValueTo_ColumnAsEditable(form, cppDocument, CylaLia.ProcessForce.API.UI.Tools.FormTools.QCMatrixKind.TestProtocolTemplate, itemEvent.Row);
                        (cppDocument as UIUDOBean).LoadToForm(form);                        
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// After a changed value in one of the validatingControls passes validation, loads the
        /// document from the form and writes it straight back. This re-renders the form from the
        /// document's view of the data. Unchanged items and other controls are ignored.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    // Created outside the inner try, so a factory failure is not shown on the
                    // status bar; it goes to the outer catch and is rethrown.
                    ITestProtocolTemplate cppDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                    try
                    {
                        form.Freeze(true);
                        (cppDocument as UIUDOBean).LoadFromForm(form);
                        (cppDocument as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception e)
                    {
                        // A refresh failure is both shown to the user on the status bar and
                        // registered with the exception handler.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }
                }                
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Applies the rows picked in a choose-from-list to the document, according to which list
        /// raised the event. With no selected data table or zero rows, nothing changes.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                SAPbouiCOM.ChooseFromListEvent cfleventArgs = (SAPbouiCOM.ChooseFromListEvent)itemEvent.CFL_Event;
                SAPbouiCOM.DataTable dataTable = cfleventArgs.SelectedObjects;
                try
                {
                    if (dataTable != null)
                    {
                        SAPbouiCOM.DataRows dataRows = dataTable.Rows;
                        try
                        {
                            if (dataRows.Count > 0)
                            {

                                // Group selection uses only the first picked row, setting both the
                                // stored group code and its display name.
                                if (cfleventArgs.ChooseFromListUID == "CFL_GroupCode")
                                {
                                    ITestProtocolTemplate cppDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                                    (cppDocument as UIUDOBean).LoadFromForm(form);
                                    cppDocument.U_GrpCode = dataTable.GetValue("U_GrpCode", 0);
                                    cppDocument.DS_TestProtocolGroupName = dataTable.GetValue("U_GrpName", 0);   
                                    (cppDocument as UIUDOBean).LoadToForm(form);
                                    // An edit outside add mode switches the form to update mode so
                                    // the change can be saved. Add mode is left as is, so a new
                                    // record stays new.
                                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    {
                                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                else if (cfleventArgs.ChooseFromListUID == "CFL_PropertyCode")
                                {
                                    // Property selection handles several picked rows at once, one
                                    // loop pass per row.
                                    SAPbouiCOM.DataRows tmpDataRows = dataTable.Rows;
                                    for (int i = 0; i < dataTable.Rows.Count; i++)
                                    {
                                        ITestProtocolTemplate cppDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                                        (cppDocument as UIUDOBean).LoadFromForm(form);
                                        ((IUDOChildBean)cppDocument.Properties).SetCurrentLine(itemEvent.Row - 1);
                                        // The first picked row fills the clicked line (Row - 1).
                                        // Each later row goes into the line that is last when the
                                        // document is reloaded from the form. The reload on every
                                        // pass lets each pass see what earlier passes wrote.
                                        if (i > 0)
                                        {
                                            ((IUDOChildBean)cppDocument.Properties).SetCurrentLine(((IUDOChildBean)cppDocument.Properties).Count - 1);
                                        }
                                        else
                                        {
                                            ((IUDOChildBean)cppDocument.Properties).SetCurrentLine(itemEvent.Row - 1);
                                        }
                                        cppDocument.Properties.U_PrpCode = dataTable.GetValue("U_TestPrpCode", i);
                                        cppDocument.Properties.DS_PropertyTableCode = dataTable.GetValue("Code", i);
                                        cppDocument.Properties.DS_PropertyName = dataTable.GetValue("U_TestPrpName", i);
                                        // A DateTime.MinValue or 1899-12-30 create date is treated
                                        // as no date and shown blank; any other date is formatted
                                        // as yyyy-MM-dd.
                                        DateTime tempDateTime = dataTable.GetValue("CreateDate", i);
                                        if (tempDateTime == DateTime.MinValue || tempDateTime.ToString("yyyy-MM-dd") == "1899-12-30")
                                            cppDocument.Properties.DS_CreateDate = "";
                                        else
                                            cppDocument.Properties.DS_CreateDate = tempDateTime.ToString("yyyy-MM-dd");
                                        // Read as object so a null update date can be checked
                                        // before the cast; a null shows as blank.
                                        object date = dataTable.GetValue("UpdateDate", i);
                                        if (date == null)
                                            cppDocument.Properties.DS_UpdateDate = "";
                                        else
                                        {
                                            DateTime tempDateTime2 = (DateTime)(date);
                                            if (tempDateTime2 == DateTime.MinValue || tempDateTime2.ToString("yyyy-MM-dd") == "1899-12-30")
                                                cppDocument.Properties.DS_UpdateDate = "";
                                            else
                                                cppDocument.Properties.DS_UpdateDate = tempDateTime2.ToString("yyyy-MM-dd");
                                        }
                                        (cppDocument as UIUDOBean).LoadToForm(form);
                                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                        {
                                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                        }
                                    }
                                    // Releases the extra Rows reference taken before the loop; the
                                    // loop itself reads dataTable.Rows directly.
                                    Memory.ReleaseComObject(tmpDataRows);
                                }
                                else if (cfleventArgs.ChooseFromListUID == "CFL_ReferenceCode")
                                {
                                    // Reference selection uses only the first picked row and
                                    // writes it to the clicked line (Row - 1).
                                    ITestProtocolTemplate cppDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                                    (cppDocument as UIUDOBean).LoadFromForm(form);
                                    ((IUDOChildBean)cppDocument.Properties).SetCurrentLine(itemEvent.Row - 1);
                                    cppDocument.Properties.U_RefCode = dataTable.GetValue("U_WordCode", 0);
                                    cppDocument.Properties.DS_ReferenceTableCode = dataTable.GetValue("Code", 0);
                                    cppDocument.Properties.DS_ReferenceName = dataTable.GetValue("U_WordName", 0);
                                    (cppDocument as UIUDOBean).LoadToForm(form);
                                    // Runs after LoadToForm so the font colour is applied to the
                                    // row as just written; it takes the 1-based row.
                                    CylaLia.ProcessForce.API.UI.Tools.FormTools.SetFontColorInMatrix( form, cppDocument, CylaLia.ProcessForce.API.UI.Tools.FormTools.QCMatrixKind.TestProtocolTemplate, itemEvent.Row);                                    
                                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    {
                                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // The row collection is released even when a branch throws, before the
                            // outer finally releases the table, the event and the form.
                            Memory.ReleaseComObject(dataRows);
                        }
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    Memory.ReleaseComObject(dataTable);
                    Memory.ReleaseComObject(cfleventArgs);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Skips resizing while the restore helper has disabled post-resize handling. Otherwise it
        /// lets the helper adjust first, then re-lays out the controls only when the form is
        /// visible.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (formRestoreAdjHelper.DisableEventAfterResize) { return; }
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            if (form.Visible) formresizer.Resize(ref form);
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Passes activation on so the business partner relations form can react when this
            // form, as its parent, becomes active.
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        /// <summary>
        /// Data to resizing process
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            // The layout file path is built from the process's current working directory, so the
            // directory at startup decides which file is read.
            formresizer = new FormResizeInfo
            (
                System.Environment.CurrentDirectory + @"\UI/Forms/Custom/QualityControl/TestProtocolTemplate/DORBEFEN_TestProtocolTemplateForm.xml"
            );
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms whose FormTypeEx is "DORBEFEN_TestTempl" are handled; all
            // others are declined.
            return itemEvent.FormTypeEx == "DORBEFEN_TestTempl";
        }
    }
}
