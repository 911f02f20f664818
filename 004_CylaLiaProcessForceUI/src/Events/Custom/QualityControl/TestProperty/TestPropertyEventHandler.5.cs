/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_TestPrp". Most handlers that
 * touch form data create a test property document through the factory, load it from the form, then
 * read or change it and, where needed, write it back to the form. Link presses on the group code,
 * or on a word cell in the matrix, look up the table Code behind the user code and open that
 * master data form. Choose-from-list picks copy the chosen row into the document. A "Load" counter
 * in a user data source cancels matrix load events, and a change to any of three listed controls
 * makes the form reload.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [EnableEvent("DORBEFEN_TestPrp")]
    class TestPropertyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets up the IDs of the controls that make OnValidateAfter reload the form, and builds
        /// the resize info for the form.
        /// </summary>
        public TestPropertyEventHandler()
            : base()
        {
            // The capacity of 1 is only a starting size; the list grows to hold all three IDs
            // added below.
            validatingControls = new List<string>(1);
            validatingControls.Add("tprCodTbx");
            validatingControls.Add("tprGrCTbx");
            validatingControls.Add("tstWrdMtx");
            InitializeFormResizeInfo();
        }

        [LogDebug(String.Empty)]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form;
            try
            {
                // Only the group code link button is handled here; any other item keeps its
                // default behaviour.
                if (itemEvent.ItemUID == "tprGrCLnk")
                {
                    form = itemEvent.CurrentForm;

                    try
                    {
                        ITestProperty doc = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProperty);
                        ((UIUDOBean)doc).LoadFromForm(form);
                        // Default link handling is cancelled only after the document has loaded;
                        // if loading throws, the error is registered and the default action still
                        // runs.
                        SetBubbleEvent(false);

                        // Finds the Code in @DORBEFEN_OTPG whose U_TestPrpGrpCode matches the
                        // document's group code; a null or empty result opens no form.
                        string systemCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTPG", "Code", "U_TestPrpGrpCode", doc.U_TestPrpGrpCode);
                        if (!string.IsNullOrEmpty(systemCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_50", systemCode, ObjectTypes.otTestPropertyGroup, false);
                        }

                    }
                    catch (Exception ex)
                    {
                        // The error is registered instead of thrown so the event loop goes on, and
                        // the finally block still releases the form COM object.
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally { Memory.ReleaseComObject(form); }
                }

            }
            catch (Exception ex)
            {

                // A bare throw rethrows the exception with its stack trace intact.
                throw;
            }
        }

        [LogDebug(String.Empty)]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form;
            try
            {
                // Only the word code column of the word matrix is handled.
                if (itemEvent.ItemUID == "tstWrdMtx" && itemEvent.ColUID == "wrdCodCol")
                {
                    form = itemEvent.CurrentForm;

                    try
                    {
                        ITestProperty doc = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProperty);
                        ((UIUDOBean)doc).LoadFromForm(form);
                        ((IUDOChildBean)doc.Words).SetCurrentLine(itemEvent.Row - 1);

                        SetBubbleEvent(false);

                        // Finds the Code in @DORBEFEN_OWRD for the selected line's word code; if
                        // none is found, no form opens.
                        string systemCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", doc.Words.U_WordCode);
                        if (!string.IsNullOrEmpty(systemCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", systemCode, ObjectTypes.otWord, false);
                        }

                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally { Memory.ReleaseComObject(form); }
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [LogDebug(String.Empty)]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                try
                {
                    // While the counter is positive, each matrix load event is cancelled and the
                    // counter drops by one. A stored "2" cancels the next two loads and leaves
                    // "0", and later loads go ahead. A value that does not convert throws into the
                    // empty catch, so the load goes ahead.
                    int cnt = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (cnt > 0)
                    {
                        SetBubbleEvent(false);
                        // The pre-decrement stores the reduced count, for example "1" after
                        // starting from "2".
                        form.DataSources.UserDataSources.Item("Load").Value = (--cnt).ToString();
                    }
                }

                catch
                {
                }
                finally { Memory.ReleaseComObject(form); }
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        [LogDebug(String.Empty)]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                // The reload runs only when the item really changed and is one of the three listed
                // controls; in every other case the form is released at once in the else branch.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    ITestProperty formRefreshDoc = null;
                    formRefreshDoc = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProperty);

                    try
                    {
                        // The form is frozen while it is read into the document and written back,
                        // so it is not redrawn halfway. The finally block unfreezes it even on
                        // error, so the form is never left frozen.
                        form.Freeze(true);
                        ((UIUDOBean)formRefreshDoc).LoadFromForm(form);
                        ((UIUDOBean)formRefreshDoc).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Shows the error on the status bar and also registers it.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }
                }
                else
                {
                    Memory.ReleaseComObject(form);
                }

            }
            catch (Exception ex)
            {

                throw;
            }

        }

        [LogDebug(String.Empty)]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Fills in the form after a choose-from-list pick, using only the first selected row
            // even when several rows were chosen.
            Form form;
            ChooseFromListEvent chflEvent;
            DataTable dataTable;

            try
            {
                form = itemEvent.CurrentForm;
                chflEvent = itemEvent.CFL_Event;

                dataTable = chflEvent.SelectedObjects;
                try
                {
                    // A null table or a table with no rows changes nothing; the rows, table, event
                    // and form are still released in the finally blocks.
                    if (dataTable != null)
                    {DataRows dataRows;
                        dataRows = dataTable.Rows;
                        try
                        {
                            if (dataRows.Count > 0)
                            {
                                // The list's UID decides which fields are filled; a UID not named
                                // here is ignored.
                                if (chflEvent.ChooseFromListUID == "CFL_GroupCode")
                                {
                                    ITestProperty doc = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProperty);
                                    ((UIUDOBean)doc).LoadFromForm(form);
                                    // Copies the group's user code, table Code, name and remarks
                                    // into the document, which LoadToForm then writes to the form.
                                    doc.U_TestPrpGrpCode = dataTable.GetValue("U_TestPrpGrpCode", 0);
                                    doc.DS_TestPropertyGroupTableCode = dataTable.GetValue("Code", 0);
                                    doc.DS_TestPropertyGroupName = dataTable.GetValue("U_TestPrpGrpName", 0);
                                    doc.DS_TestPropertyGroupRemarks = dataTable.GetValue("U_TestPrpGrpRemarks", 0);
                                    ((UIUDOBean)doc).LoadToForm(form);

                                    // Outside add mode, the form is switched to update mode so the
                                    // change can be saved; in add mode it stays in add mode.
                                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    {
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }

                                else if (chflEvent.ChooseFromListUID == "CFL_WordCode")
                                {
                                    // As with link presses, the 1-based matrix row is turned into
                                    // a 0-based line, so the word values go into the line the pick
                                    // was made on.
                                    ITestProperty doc = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProperty);
                                    ((UIUDOBean)doc).LoadFromForm(form);
                                    ((IUDOChildBean)doc.Words).SetCurrentLine(itemEvent.Row - 1);
                                    doc.Words.U_WordCode = dataTable.GetValue("U_WordCode", 0);
                                    doc.Words.DS_WordName = dataTable.GetValue("U_WordName", 0);
                                    doc.Words.DS_WordRemarks = dataTable.GetValue("U_WordRemarks", 0);
                                    ((UIUDOBean)doc).LoadToForm(form);

                                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    {
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                            }
                        }
                        finally { Memory.ReleaseComObject(dataRows); }

                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally {
                    // The COM objects are released in the reverse of the order in which they were
                    // obtained.
                    Memory.ReleaseComObject(dataTable);
                    Memory.ReleaseComObject(chflEvent);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        [LogDebug(String.Empty)]
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Passes the activation event on to the business partner relations form.
                CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        [LogDebug(String.Empty)]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This handler claims only events from forms whose FormTypeEx is this form type.
            return itemEvent.FormTypeEx == "DORBEFEN_TestPrp";
        }

        [LogDebug(String.Empty)]
        public void InitializeFormResizeInfo()
        {
            // No extra resize items are given; the layout comes from the resource XML under the
            // current directory.
            List<IItemResizeInfo> extraItemsList = new List<IItemResizeInfo>(1);
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\Resource\\DORBEFEN_ResourceForm.xml", extraItemsList);
        }
    }
}
