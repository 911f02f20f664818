/*
 * Handles item events on the test protocol template form. It opens the linked master data forms
 * for group, property and reference codes, fills header and matrix fields from choose-from-list
 * selections, refreshes the form after edits and adjusts the layout when the form is resized. Most
 * handlers follow one pattern: take itemEvent.CurrentForm, create a fresh template document
 * through UdoFactoryClass, copy the form into it with LoadFromForm, change it, write it back with
 * LoadToForm, and release the form COM object in a finally block. The constructor fills
 * validatingControls and builds formresizer and formRestoreAdjHelper, which the validate and
 * resize handlers later read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using ITestProtocolTemplate = CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate;

#region CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    /// <summary>
    /// Handles item events for forms of type DORBEFEN_TestTempl; HandleEvent applies the same filter
    /// on FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_TestTempl")]
    class TestProtocolTemplateEventHandler : ApplicationItemEvent
    {
        public TestProtocolTemplateEventHandler()
        {
            // The initial capacity of 1 is only a starting size, and the list grows to hold all
            // four IDs. OnValidateAfter refreshes the form only when a changed item is in this
            // list, and the matrix ID covers edits in any of its cells.
            validatingControls = new List<string>(1);
            validatingControls.Add("codTbx");
            validatingControls.Add("tmpCodTbx");
            validatingControls.Add("tptGrCTbx");
            validatingControls.Add("tptPrpMtx");

            // Builds formresizer from the form layout XML, and OnFormResizeAfter uses it to
            // rearrange the form.
            InitializeFormResizeInfo();
            // The DisableEventAfterResize flag on this helper decides whether OnFormResizeAfter
            // does anything at all.
            formRestoreAdjHelper = new Tools.FormRestoreAdjustHelper();
        }

        /// <summary>
        /// Reacts only to the group link button tptGrCLnk, and every other item press passes
        /// through untouched.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form;
            ITestProtocolTemplate TestProtocolTemplate;
            string defaultCode;
            try
            {
                if (itemEvent.ItemUID == "tptGrCLnk")
                {
                    form = itemEvent.CurrentForm;
                    try
                    {
                        // A new document is loaded from the form so that U_GrpCode holds the value
                        // currently on screen, including unsaved edits.
                        TestProtocolTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.otDORBEFEN_TestTempl);
                        (TestProtocolTemplate as UIUDOBean).LoadFromForm(form);
                        // Cancelling the event before the lookup suppresses the default link
                        // action even when no matching Code is found, so in that case no form
                        // opens at all.
                        SetBubbleEvent(false);
                        // The template stores the group's U_GrpCode, but the master data form is
                        // keyed by Code, so the Code is looked up in @DORBEFEN_OTCG.
                        defaultCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCG", "Code", "U_GrpCode", (object) TestProtocolTemplate.U_GrpCode);
                        // An empty or missing lookup result opens nothing and shows no message.
                        if (!string.IsNullOrEmpty(defaultCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_52", defaultCode, ObjectTypes.otDORBEFEN_TestPrpGroup, false);
                        }

                    }
                    catch (System.Exception e)
                    {
                        // With exceptionRethrow set, the error is registered and then propagates
                        // through the outer catch, which rethrows it unchanged.
                        ExceptionHandler.RegisterError(e.Message, exceptionRethrow: true, exception: e);
                    }
                    finally
                    {
                        // The form is released whether the lookup succeeded or threw.
                        Memory.ReleaseComObject(form);
                    }
                }
                
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Handles link arrows in the property matrix: the property code column opens the test
        /// property record, and the reference code column opens the word record. Links in other
        /// columns are not cancelled and keep their default behaviour.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form;
            ITestProtocolTemplate TestProtocolTemplate;
            string defaultCode;
            string defaultCode2;
            try
            {
                if (itemEvent.ItemUID == "tptPrpMtx")
                {
                    form = itemEvent.CurrentForm;
                    try
                    {
                        TestProtocolTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.otDORBEFEN_TestTempl);
                        (TestProtocolTemplate as UIUDOBean).LoadFromForm(form);
                        TestProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);


                        if (itemEvent.ColUID == "prpCodCol")
                        {
                            SetBubbleEvent(false);
                            // Matches the line's U_PrpCode against U_TestPrpCode in @DORBEFEN_OTPR
                            // and takes its Code, the key the property master data form expects.
                            defaultCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTPR", "Code", "U_TestPrpCode", (object)TestProtocolTemplate.Properties.U_PrpCode);
                            if (!string.IsNullOrEmpty(defaultCode))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_49", defaultCode, ObjectTypes.otDORBEFEN_TestPrp, false);
                            }

                        }
                        else if (itemEvent.ColUID == "prpRfCCol")
                        {
                            SetBubbleEvent(false);
                            // The reference code is matched against U_WordCode in @DORBEFEN_OWRD to
                            // find the Code of the word record.
                            defaultCode2 = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", (object)TestProtocolTemplate.Properties.U_RefCode);
                            if (!string.IsNullOrEmpty(defaultCode2))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_34", defaultCode2, ObjectTypes.otDORBEFEN_TestWord, false);
                            }

                        }
                    }
                    catch (System.Exception e)
                    {
                        ExceptionHandler.RegisterError(e.Message, exceptionRethrow: true, exception: e);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Uses the "Load" user data source as a countdown that applies to every matrix load on
        /// this form. While it is positive, each load is cancelled and the value drops by one, so a
        /// value of 2 skips the next two loads and lets the third one run.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form;
            int val;
            try
            {
                form = itemEvent.CurrentForm;
                try
                {
                    // If the value is missing or not numeric, the conversion throws, the empty
                    // catch swallows the error, and the load proceeds because the bubble event is
                    // left unchanged.
                    val = System.Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (val > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (val - 1).ToString();
                    }
                }
                catch (System.Exception)
                {
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Runs only after a selection in the prpExpCol combo of the property matrix.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form;
            ITestProtocolTemplate TestProtocolTemplate;
            try
            {
                if (itemEvent.ItemUID == "tptPrpMtx" &&
                    itemEvent.ColUID == "prpExpCol"
                )
                {
                    form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops the form from redrawing during the reload, and the
                        // finally block always unfreezes it.
                        form.Freeze(true);
                        TestProtocolTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.otDORBEFEN_TestTempl);
                        (TestProtocolTemplate as UIUDOBean).LoadFromForm(form);
                        TestProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);
                        // A new combo choice resets the line's U_RangeValueTo to 0 before the
                        // helper, which gets the model, the enum's default value and the 1-based
                        // row, sets up that row's value-to column. LoadToForm then shows the reset
                        // value.
                        TestProtocolTemplate.Properties.U_RangeValueTo = 0;
                        FormTools.Set_ValueTo_ColumnAsEditable(form, TestProtocolTemplate, default(FormTools.QCMatrixKind), itemEvent.Row);
                        // Refresh Form Data
                        (TestProtocolTemplate as UIUDOBean).LoadToForm(form);
                    }
                    catch (System.Exception e)
                    {
                        ExceptionHandler.RegisterError(e.Message, exceptionRethrow: true, exception: e);
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Runs only when a listed control reports ItemChanged. The LoadFromForm and LoadToForm
        /// round trip rewrites the form from the model, so any values the model fills in appear on
        /// screen.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form;
            ITestProtocolTemplate TestProtocolTemplate;
            try
            {
                if ((itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID)))
                {
                    form = itemEvent.CurrentForm;
                    // Because the document is created outside the inner try, a failure here skips
                    // the status bar message and goes straight to the outer catch.
                    TestProtocolTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.otDORBEFEN_TestTempl);
                    try
                    {
                        form.Freeze(true);
                        (TestProtocolTemplate as UIUDOBean).LoadFromForm(form);
                        // Refresh Form Data
                        (TestProtocolTemplate as UIUDOBean).LoadToForm(form);
                    }
                    catch (System.Exception e)
                    {
                        // The user sees the refresh error on the status bar before it is
                        // registered and rethrown.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                        ExceptionHandler.RegisterError(e.Message, exceptionRethrow: true, exception: e);
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }

                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Writes choose-from-list selections into the model, keyed by ChooseFromListUID. The group
        /// list fills the header, the property list fills one or more matrix lines, and the
        /// reference list fills the clicked line. A null or empty selection changes nothing, and
        /// only the COM objects are released.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form;
            ChooseFromListEvent cflEvent;
            DataTable dt;
            DataRows drows;
            DataRows drows2;
            int i;
            ITestProtocolTemplate TestProtocolTemplate;
            DateTime createDate;
            object dt2;
            DateTime updateDate;
            ITestProtocolTemplate TestProtocolTemplate2;
            try
            {
                form = itemEvent.CurrentForm;
                cflEvent = itemEvent.CFL_Event;
                dt = cflEvent.SelectedObjects;

                try
                {
                    if (dt != null)
                    {
                        drows = dt.Rows;
                        try
                        {
                            if (drows.Count > 0)
                            {
                                if (cflEvent.ChooseFromListUID == "CFL_GroupCode")
                                {
                                    //Prepare Model
                                    TestProtocolTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.otDORBEFEN_TestTempl);
                                    (TestProtocolTemplate as UIUDOBean).LoadFromForm(form);
                                    //Update Master Data
                                    TestProtocolTemplate.U_GrpCode = (string)dt.GetValue("U_GrpCode", 0);
                                    // Only the first selected row is used. The group code and the
                                    // display-only name both come from it.
                                    TestProtocolTemplate.DS_TestProtocolGroupName = (string)dt.GetValue("U_GrpName", 0);
                                    (TestProtocolTemplate as UIUDOBean).LoadToForm(form);
                                    //Set Form Mode after Edit
                                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    {
                                        // Any mode except ADD is switched to UPDATE so the edit
                                        // can be saved, while a record being added stays in ADD
                                        // mode.
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                else if (cflEvent.ChooseFromListUID == "CFL_PropertyCode")
                                {
                                    drows2 = dt.Rows;
                                    // Each selected row gets its own pass. On every pass the model
                                    // is reloaded from the form, so it sees values written by
                                    // earlier passes.
                                    for (i = 0; i < dt.Rows.Count; i++)
                                    {
                                        //Prepare Model
                                        TestProtocolTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.otDORBEFEN_TestTempl);
                                        (TestProtocolTemplate as UIUDOBean).LoadFromForm(form);
                                        // This first positioning is replaced by the if/else below.
                                        // The first selection goes to the clicked row, and each
                                        // later one goes to whatever is the model's last line at
                                        // that moment.
                                        TestProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);
                                        if (i > 0)
                                        {
                                            TestProtocolTemplate.Properties.SetCurrentLine(TestProtocolTemplate.Properties.Count - 1);
                                        }
                                        else
                                        {
                                            TestProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);
                                        }
                                        //Update Master Data
                                        TestProtocolTemplate.Properties.U_PrpCode = (string)dt.GetValue("U_TestPrpCode", i);
                                        TestProtocolTemplate.Properties.DS_PropertyTableCode = (string)dt.GetValue("Code", i);
                                        TestProtocolTemplate.Properties.DS_PropertyName = (string)dt.GetValue("U_TestPrpName", i);

                                        // The create date is cast directly without a null check,
                                        // whereas the update date below is checked for null first.
                                        createDate = (DateTime)dt.GetValue("CreateDate", i);
                                        // Both DateTime.MinValue and the OLE Automation zero date
                                        // count as no date and are shown as an empty string. Any
                                        // other date is shown in yyyy-MM-dd form.
                                        if (createDate == DateTime.MinValue || createDate.ToString("yyyy-MM-dd") == "1899-12-30")
                                        {
                                            TestProtocolTemplate.Properties.DS_CreateDate = "";
                                        }
                                        else
                                        {
                                            TestProtocolTemplate.Properties.DS_CreateDate = createDate.ToString("yyyy-MM-dd");
                                        }
                                        // A null update date also becomes an empty string, and a
                                        // non-null value then goes through the same empty-date
                                        // check as the create date.
                                        dt2 = dt.GetValue("UpdateDate", i);
                                        if (dt2 == null)
                                        {
                                            TestProtocolTemplate.Properties.DS_UpdateDate = "";
                                        }
                                        else
                                        {
                                            updateDate = (DateTime)dt2;
                                            if (updateDate == DateTime.MinValue || updateDate.ToString("yyyy-MM-dd") == "1899-12-30")
                                            {
                                                TestProtocolTemplate.Properties.DS_UpdateDate = "";
                                            }
                                            else
                                            {
                                                TestProtocolTemplate.Properties.DS_UpdateDate = updateDate.ToString("yyyy-MM-dd");
                                            }

                                        }//End-else

                                        //Refresh Model
                                        (TestProtocolTemplate as UIUDOBean).LoadToForm(form);
                                        //Set Form Mode after Edit
                                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                                        {
                                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                                        }
                                    }//End-for
                                    // drows2 is released here, once after the loop, while drows is
                                    // released separately in the enclosing finally.
                                    Memory.ReleaseComObject(drows2);
                                }
                                else if (cflEvent.ChooseFromListUID == "CFL_ReferenceCode")
                                {
                                    //Prepare Model
                                    TestProtocolTemplate2 = UdoFactoryClass.CreateDocument("", ObjectTypes.otDORBEFEN_TestTempl);
                                    (TestProtocolTemplate2 as UIUDOBean).LoadFromForm(form);
                                    // Fills the clicked line from the first selected word row.
                                    // After LoadToForm, the font colour of that matrix row is set
                                    // from the updated model.
                                    TestProtocolTemplate2.Properties.SetCurrentLine(itemEvent.Row - 1);
                                    //Update Master Data
                                    TestProtocolTemplate2.Properties.U_RefCode = (string)dt.GetValue("U_WordCode", 0);
                                    // The table Code is stored next to the word code so that a
                                    // later link press can resolve the record.
                                    TestProtocolTemplate2.Properties.DS_ReferenceTableCode = (string)dt.GetValue("Code", 0);
                                    TestProtocolTemplate2.Properties.DS_ReferenceName = (string)dt.GetValue("U_WordName", 0);

                                    (TestProtocolTemplate2 as UIUDOBean).LoadToForm(form);
                                    //Setting Font Color
                                    FormTools.SetFontColorInMatrix(form, TestProtocolTemplate2, default(FormTools.QCMatrixKind), itemEvent.Row); 
                                    //Set Form Mode after Edit
                                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    {
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // Released even when the selection was empty or a branch threw.
                            Memory.ReleaseComObject(drows);
                        }

                    }
                }
                catch (System.Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, exceptionRethrow: true, exception: e);
                }
                finally
                {
                    // Releases the selection table, the event and the form in this order, on
                    // success and on failure alike.
                    Memory.ReleaseComObject(dt);
                    Memory.ReleaseComObject(cflEvent);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Nothing happens while the helper's DisableEventAfterResize flag is set.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form;
            try
            {
                if (formRestoreAdjHelper.DisableEventAfterResize == false)
                {
                    form = itemEvent.CurrentForm;
                    try
                    {
                        formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                        // Only a visible form is rearranged, although the helper above is called
                        // in either case.
                        if (form.Visible)
                        {
                            formresizer.Resize(ref form);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Forwards every activation of this form to BusinessPartnerRelationsForm so that it can
        /// react to its parent form being activated.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns true only for forms whose FormTypeEx is DORBEFEN_TestTempl, so events from other
        /// forms are ignored.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return (itemEvent.FormTypeEx == "DORBEFEN_TestTempl");
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout XML path is built from Environment.CurrentDirectory, so it depends on
                // the process working directory at the moment the handler is constructed.
                formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + @"\UI/Forms/Custom/QualityControl/TestProtocolTemplate/DORBEFEN_TestProtocolTemplateForm.xml");
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}

#endregion
