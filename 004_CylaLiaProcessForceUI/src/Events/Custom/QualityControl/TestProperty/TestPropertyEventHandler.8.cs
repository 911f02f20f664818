/*
 * Handles SAP Business One item events for forms whose type is "DORBEFEN_TestPrp", a test property
 * with a group and a matrix of words. Most handlers follow the same pattern. They take the current
 * form from the event and create an empty TestProperty document through UdoFactoryClass. They fill
 * it from the form with LoadFromForm, then read it or change it and write it back with LoadToForm.
 * COM objects are released in finally blocks. Link presses are cancelled and replaced by opening
 * the matching master-data form, choose-from-list picks copy group or word fields into the
 * document, and matrix loads are skipped while the form's "Load" counter is positive.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    using System;
    using System.Collections.Generic;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.ProcessForce.API.UI;
    using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
    using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
    using SAPbouiCOM;
    using CylaLia.ProcessForce.API.Core;

    [EnableEvent("DORBEFEN_TestPrp")]
    internal class TestPropertyEventHandler : ApplicationItemEvent
    {

        public TestPropertyEventHandler() : base()
        {
            // Item IDs whose changed values cause OnValidateAfter to refresh the whole form from
            // the document: group code, the code box and the word matrix.
            validatingControls = new List<string>(1){
                    "tprCodTbx",
                    "tprGrCTbx",
                    "tstWrdMtx"};

            // Sets up formresizer once per handler instance, before any event is handled.
            InitializeFormResizeInfo();

        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the group-code link button is intercepted, and every other item press
                // passes through untouched.
                if (itemEvent.ItemUID == "tprGrCLnk")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // The document is built from the form's current, possibly unsaved values
                        // rather than read from the database, so the group code used for the
                        // lookup is what the user sees.
                        ITestProperty TestProperty = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProperty);
                        (TestProperty as UIUDOBean).LoadFromForm(form);
                        // Cancelling the event here, before the lookup, means the default link
                        // action stays suppressed even if the lookup or form opening throws.
                        SetBubbleEvent(false);

                        // The form holds the group's user code, not the table key, so the key is
                        // looked up in @DORBEFEN_OTPG by U_TestPrpGrpCode before the master-data form
                        // can be opened.
                        string Code = QueryManager.ExecuteSimpleQuery<string>(Constants.Queries.TestPropertyGroup.GetTestPropertyGroupByTableTestPropertyGroupCode, "@DORBEFEN_OTPG", "Code", "U_TestPrpGrpCode", TestProperty.U_TestPrpGrpCode);
                        if (!string.IsNullOrEmpty(Code)) FormOpener.OpenMasterDataForm("DORBEFEN_50", Code, API.Core.ObjectTypes.TestPropertyGroups, false);

                    }
                    catch (Exception e)
                    {
                        // Failures inside the handler are registered and not rethrown, and the
                        // finally block still releases the form.
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);
                    }


                }
            }
            catch (Exception e)
            {

                // A bare throw rethrows with the original stack trace, so anything escaping the
                // inner handling reaches the caller unchanged.
                throw;
            }

        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only presses on the word-code column of the word matrix are handled.
                if ((itemEvent.ItemUID == "tstWrdMtx")
                      && (itemEvent.ColUID == "wrdCodCol"))
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        ITestProperty TestProperty = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProperty);
                        (TestProperty as UIUDOBean).LoadFromForm(form);
                        (TestProperty.Words as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                        SetBubbleEvent(false);

                        // The word's table key is resolved from @DORBEFEN_OWRD by U_WordCode. If
                        // nothing matches, the result is empty and no form opens.
                        string Code = QueryManager.ExecuteSimpleQuery<string>(Constants.Queries.Words.GetWordsByTableWordCode, "@DORBEFEN_OWRD", "Code", "U_WordCode", TestProperty.Words.U_WordCode);
                        if (!string.IsNullOrEmpty(Code)) FormOpener.OpenMasterDataForm("DORBEFEN_34", Code, API.Core.ObjectTypes.Words, false);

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
            catch (Exception e)
            {

                throw;
            }

        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                Form form = itemEvent.CurrentForm;

                try
                {
                    // The "Load" user data source holds a counter as text. A value that cannot be
                    // converted throws, is swallowed by the empty catch, and lets the load go
                    // ahead.
                    int loadCount = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    // Each positive count cancels one matrix load and lowers the counter. A value
                    // of "2" skips the next two loads, and after that the count is 0 and loads
                    // pass.
                    if (loadCount > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadCount - 1).ToString();

                    }

                }
                catch (Exception e)
                {
                    //Do nothing
                }
                finally
                {
                    Memory.ReleaseComObject(form);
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
                Form form = itemEvent.CurrentForm;
                // A refresh is done only when the value really changed and the item is one of
                // validatingControls, so ordinary edits elsewhere do nothing.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    ITestProperty TestProperty = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProperty);
                    try
                    {
                        // Freezing stops the form from redrawing while it is read and rewritten.
                        // The matching Freeze(false) sits in finally so an error cannot leave the
                        // form frozen.
                        form.Freeze(true);
                        (TestProperty as UIUDOBean).LoadFromForm(form);
                        (TestProperty as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception e)
                    {
                        // The user gets a status-bar error through the message key, and the
                        // exception is also registered.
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
            catch (Exception e)
            {
                throw;
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                Form form = itemEvent.CurrentForm;
                ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                // SelectedObjects can be null, and that case is skipped without touching the
                // document.
                DataTable oDataTable = oCFLEvento.SelectedObjects;
                try
                {
                    if (oDataTable != null)
                    {
                        DataRows oDataRows = oDataTable.Rows;
                        try
                        {
                            if (oDataRows.Count > 0)
                            {
                                // The CFL's unique ID decides which fields are copied:
                                // "CFL_GroupCode" fills the header group fields and "CFL_WordCode"
                                // fills one word line.
                                if (oCFLEvento.ChooseFromListUID == "CFL_GroupCode")
                                {
                                    ITestProperty TestProperty = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProperty);
                                    (TestProperty as UIUDOBean).LoadFromForm(form);

                                    // Only the first selected row (index 0) is used, even if
                                    // several were chosen.
                                    TestProperty.U_TestPrpGrpCode = oDataTable.GetValue("U_TestPrpGrpCode", 0);
                                    TestProperty.DS_TestPropertyGroupTableCode = oDataTable.GetValue("Code", 0);
                                    TestProperty.DS_TestPropertyGroupName = oDataTable.GetValue("U_TestPrpGrpName", 0);
                                    TestProperty.DS_TestPropertyGroupRemarks = oDataTable.GetValue("U_TestPrpGrpRemarks", 0);

                                    (TestProperty as UIUDOBean).LoadToForm(form);
                                    // Outside add mode the form is switched to update mode so the
                                    // changed group is saved. In add mode it stays as is so the
                                    // record is still created.
                                    if (form.Mode != BoFormMode.fm_ADD_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                else if (oCFLEvento.ChooseFromListUID == "CFL_WordCode")
                                {
                                    ITestProperty TestProperty = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProperty);
                                    (TestProperty as UIUDOBean).LoadFromForm(form);
                                    (TestProperty.Words as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);

                                    TestProperty.Words.U_WordCode = oDataTable.GetValue("U_WordCode", 0);
                                    TestProperty.Words.DS_WordName = oDataTable.GetValue("U_WordName", 0);
                                    TestProperty.Words.DS_WordRemarks = oDataTable.GetValue("U_WordRemarks", 0);

                                    (TestProperty as UIUDOBean).LoadToForm(form);
                                    if (form.Mode != BoFormMode.fm_ADD_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        finally
                        {
                            // Rows are released in their own finally, before the data table they
                            // came from.
                            Memory.ReleaseComObject(oDataRows);
                        }


                    }

                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    // COM objects are released in reverse order of how they were obtained: table,
                    // then event, then form.
                    Memory.ReleaseComObject(oDataTable);
                    Memory.ReleaseComObject(oCFLEvento);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Every activation of this form type is passed to
                // BusinessPartnerRelationsForm.OnParentFormActivate with the same event.
                BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The filter uses the same form type ID as the EnableEvent attribute, so this handler
            // accepts only that form type.
            return itemEvent.FormTypeEx == "DORBEFEN_TestPrp";
        }
        public void InitializeFormResizeInfo()
        {
            List<IItemResizeInfo> resizeInfoItems = new List<IItemResizeInfo>(1);

            // The resource path depends on the process's current directory, and the item list
            // passed in is empty.
            formresizer = new FormResizeInfo(
                        System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\Resource\\DORBEFEN_ResourceForm.xml",
                                           resizeInfoItems);
        }
    }
}
