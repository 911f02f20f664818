/*
 * Handles UI events for the form type "DORBEFEN_TestTempl", which edits a test protocol template
 * and its matrix of test properties. Most handlers follow the same pattern: take the current form,
 * create an empty template document through the UDO factory, copy the form's data into it with
 * LoadFromForm, change fields or the current property line, then write it back with LoadToForm.
 * Link presses instead read a code from the document, look up the master-data key with a simple
 * query, and open the matching master-data form. The handlers share the validatingControls list,
 * the "Load" user data source, formresizer and formRestoreAdjHelper. Each handler releases the COM
 * form object in a finally block or on its non-working branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Serialization;
using CylaLia.ProcessForce.UI.Forms.CompanyEntities.QCBatch;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using System.Data;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.API.Validation.Document.QualityControl.TestProtocol;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Utilities.Data;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.Messages;
using CylaLia.Core.UI.Common;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    /// <summary>
    /// The attribute names the same form type that HandleEvent compares against FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_TestTempl")]
    class TestProtocolTemplateEventHandler : ApplicationItemEvent
    {
        public TestProtocolTemplateEventHandler()
        {

            // Only these four item UIDs make OnValidateAfter refresh the form; a change in any
            // other item is ignored there.
            validatingControls = new List<string>(1);
            validatingControls.Add("codTbx");
            validatingControls.Add("tmpCodTbx");
            validatingControls.Add("tptGrCTbx");
            validatingControls.Add("tptPrpMtx");
            // The resize info is built here, once per handler instance, before any resize event
            // can reach formresizer.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
        }

        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only the group-code link button is handled; presses on other items fall through with
            // the event still bubbling.
            if (itemEvent.ItemUID == "tptGrCLnk")
            {
                SAPbouiCOM.Form uiForm = itemEvent.CurrentForm;
                try
                {
                    API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate testProtocolTemplate = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestProtocolTemplate) as API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate;
                    (testProtocolTemplate as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(uiForm);
                    // Bubbling is turned off before the lookup, so the default link behaviour is
                    // suppressed even when no group is found or the query throws.
                    SetBubbleEvent(false);
                    // Looks up the Code key of the @DORBEFEN_OTCG row whose U_GrpCode equals the
                    // template's group code; the form DORBEFEN_52 is opened by that key, not by
                    // the group code itself.
                    string code = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCG", "Code", "U_GrpCode", testProtocolTemplate.U_GrpCode);
                    if (!String.IsNullOrEmpty(code))
                    {
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_52", code, ObjectTypes.TestProtocolTemplateGroup);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // The form came from itemEvent.CurrentForm as a COM object, so it is released
                    // here whether or not the lookup succeeded.
                    Memory.ReleaseComObject(uiForm);
                }

            }
        }

        /// <summary>
        /// Handles link arrows inside the property matrix; the clicked column decides which
        /// master-data table is queried and which form is opened.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tptPrpMtx")
            {
                SAPbouiCOM.Form uiForm = itemEvent.CurrentForm;
                try
                {
                    API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate testProtocolTemplate = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestProtocolTemplate) as API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate;
                    (testProtocolTemplate as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(uiForm);
                    testProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);

                    // Columns other than these two keep bubbling, so their default link behaviour
                    // still runs.
                    if (itemEvent.ColUID == "prpCodCol")
                    {
                        SetBubbleEvent(false);
                        // Maps the line's property code to the Code key of @DORBEFEN_OTPR through
                        // its U_TestPrpCode column.
                        string code = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTPR", "Code", "U_TestPrpCode", testProtocolTemplate.Properties.U_PrpCode);
                        if (!String.IsNullOrEmpty(code))
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_49", code, ObjectTypes.QCTestPropertySP);
                        }
                    }
                    else if (itemEvent.ColUID == "prpRfCCol")
                    {
                        SetBubbleEvent(false);
                        // Maps the line's reference code to the Code key of @DORBEFEN_OWRD through
                        // its U_WordCode column.
                        string code = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", testProtocolTemplate.Properties.U_RefCode);
                        if (!String.IsNullOrEmpty(code))
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.QCWordSP);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(uiForm);
                }

            }
        }

        /// <summary>
        /// Runs for every matrix load on this form, with no item or column filter.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form uiForm = itemEvent.CurrentForm;
            try
            {
                // The "Load" user data source works as a countdown of matrix loads to skip: with
                // "2" the next load is cancelled and the value becomes "1", the one after is
                // cancelled and it becomes "0", and later loads go ahead.
                int load = Convert.ToInt32(uiForm.DataSources.UserDataSources.Item("Load").Value);
                // At zero or below the load runs and the counter is left unchanged.
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    // The counter is written back as a string because user data source values are
                    // strings.
                    uiForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch//nothing to do if flag value is not set
            {
            }
            finally
            {
                Memory.ReleaseComObject(uiForm);
            }
        }

        /// <summary>
        /// Combo select
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Reacts only to a new selection in the expression column of the property matrix.
            if (itemEvent.ItemUID == "tptPrpMtx" && itemEvent.ColUID == "prpExpCol")
            {
                SAPbouiCOM.Form uiForm = itemEvent.CurrentForm;
                try
                {
                    // Redraw is frozen while the document is rebuilt and written back; the finally
                    // block unfreezes it even if a step throws.
                    uiForm.Freeze(true);
                    API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate testProtocolTemplate = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestProtocolTemplate) as API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate;
                    (testProtocolTemplate as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(uiForm);
                    testProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);
                    // Changing the expression clears the upper range value on that line before the
                    // column editability is recalculated.
                    testProtocolTemplate.Properties.U_RangeValueTo = 0;
                    // Receives the matrix row (1-based) together with the document whose current
                    // line was set from it; LoadToForm then runs after it, so the cleared value
                    // reaches the form.
                    API.UI.Tools.FormTools.Set_ValueTo_ColumnAsEditable(uiForm, testProtocolTemplate, API.UI.Tools.FormTools.QCMatrixKind.TestProtocol, itemEvent.Row);
                    (testProtocolTemplate as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(uiForm);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    uiForm.Freeze(false);
                    Memory.ReleaseComObject(uiForm);
                }
            }

        }

        /// <summary>
        /// Validate after
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form uiForm = itemEvent.CurrentForm;
            // The round trip runs only when the item's value changed and the item is one of the
            // controls listed in the constructor.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate testProtocolTemplate = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestProtocolTemplate);

                try
                {
                    // LoadFromForm followed directly by LoadToForm refreshes every bound field
                    // from the document, so values it derives show up after the edit.
                    uiForm.Freeze(true);
                    (testProtocolTemplate as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(uiForm);
                    (testProtocolTemplate as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(uiForm);

                }
                catch (Exception ex)
                {
                    // A refresh failure is shown on the status bar and also registered with the
                    // exception handler.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new Object[] { ex.Message });
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    uiForm.Freeze(false);
                    Memory.ReleaseComObject(uiForm);
                }
            }
            else
            {
                // Without a refresh the form is still released here, so each path through this
                // handler releases it exactly once.
                Memory.ReleaseComObject(uiForm);
            }
        }

        /// <summary>
        /// Choose from list
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form uiForm = itemEvent.CurrentForm;
            // The choose-from-list details are cast from the generic event, and the result table
            // holds the objects the user picked.
            SAPbouiCOM.ChooseFromListEvent choosFromListEvent = (SAPbouiCOM.ChooseFromListEvent)itemEvent.CFL_Event;
            SAPbouiCOM.DataTable selectedData = choosFromListEvent.SelectedObjects;
            try
            {
                // A cancelled list gives no selection; then nothing is changed and the finally
                // block still releases the COM objects.
                if (selectedData != null)
                {
                    SAPbouiCOM.DataRows rows = selectedData.Rows;

                    try
                    {
                        if (rows.Count > 0)
                        {
                            // Group selection uses only the first selected row, even if several
                            // were picked.
                            if (choosFromListEvent.ChooseFromListUID == "CFL_GroupCode")
                            {


                                API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate testProtocolTemplate = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestProtocolTemplate) as API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate;
                                (testProtocolTemplate as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(uiForm);
                                testProtocolTemplate.U_GrpCode = (String)selectedData.GetValue("U_GrpCode", 0);
                                testProtocolTemplate.DS_TestProtocolGroupName = (String)selectedData.GetValue("U_GrpName", 0);
                                (testProtocolTemplate as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(uiForm);
                                // Outside add mode the form is switched to update mode so the
                                // changed values can be saved; in add mode that mode is kept.
                                if (uiForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                {
                                    uiForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            else if (choosFromListEvent.ChooseFromListUID == "CFL_PropertyCode")
                            {
                                

                                SAPbouiCOM.DataRows rowsTest = selectedData.Rows;
                                // Several properties can be picked at once; each row is handled by
                                // a fresh document loaded from the form, so it sees what the
                                // previous pass wrote back.
                                for (int i = 0; i < rowsTest.Count; i++)
                                {
                                    API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate testProtocolTemplate = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestProtocolTemplate) as API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate;
                                    (testProtocolTemplate as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(uiForm);
                                    testProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);
                                    // The first selected row fills the matrix row that opened the
                                    // list, and every later row is written to the last line of the
                                    // collection as it stands after the previous write-back.
                                    if (i > 0)
                                    {
                                        testProtocolTemplate.Properties.SetCurrentLine(testProtocolTemplate.Properties.Count - 1);
                                    }
                                    else
                                    {
                                        testProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);
                                    }
                                    // Copies the property code, its table key and its name from
                                    // the selected row into the current line.
                                    testProtocolTemplate.Properties.U_PrpCode = (String)selectedData.GetValue("U_TestPrpCode", i);
                                    testProtocolTemplate.Properties.DS_PropertyTableCode = (String)selectedData.GetValue("Code", i);
                                    testProtocolTemplate.Properties.DS_PropertyName = (String)selectedData.GetValue("U_TestPrpName", i);
                                    // CreateDate is cast straight to DateTime; DateTime.MinValue
                                    // and the sentinel date in this check both become an empty
                                    // string, and any other date is stored as yyyy-MM-dd.
                                    DateTime dt = (DateTime)selectedData.GetValue("CreateDate", i);
                                    if (dt == DateTime.MinValue || dt.ToString("yyyy-MM-dd") == "1899-12-30")
                                    {
                                        testProtocolTemplate.Properties.DS_CreateDate = "";
                                    }
                                    else
                                    {
                                        testProtocolTemplate.Properties.DS_CreateDate = dt.ToString("yyyy-MM-dd");
                                    }
                                    // UpdateDate can come back null, so it is checked before the
                                    // cast; null, MinValue and the sentinel date all become an
                                    // empty string.
                                    object oUD = selectedData.GetValue("UpdateDate", i);
                                    if (oUD == null)
                                    {
                                        testProtocolTemplate.Properties.DS_UpdateDate = "";
                                    }
                                    else
                                    {
                                        DateTime dud = (DateTime)oUD;
                                        if (dud == DateTime.MinValue || dud.ToString("yyyy-MM-dd") == "1899-12-30")
                                        {
                                            testProtocolTemplate.Properties.DS_UpdateDate = "";
                                        }
                                        else
                                        {
                                            testProtocolTemplate.Properties.DS_UpdateDate = dud.ToString("yyyy-MM-dd");
                                        }
                                    }
                                    (testProtocolTemplate as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(uiForm);

                                    if (uiForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    {
                                        uiForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                // The second Rows reference gets its own release; the outer Rows
                                // object is released in the inner finally.
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rowsTest);
                            }
                            else if (choosFromListEvent.ChooseFromListUID == "CFL_ReferenceCode")
                            {


                                API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate testProtocolTemplate = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestProtocolTemplate) as API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate;
                                (testProtocolTemplate as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(uiForm);
                                // The reference code goes into the matrix line that opened the
                                // list, again by converting the 1-based row.
                                testProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);
                                testProtocolTemplate.Properties.U_RefCode = (String)selectedData.GetValue("U_WordCode", 0);
                                testProtocolTemplate.Properties.DS_ReferenceTableCode = (String)selectedData.GetValue("Code", 0);
                                testProtocolTemplate.Properties.DS_ReferenceName = (String)selectedData.GetValue("U_WordName", 0);
                                (testProtocolTemplate as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(uiForm);
                                // Font colours for the row are set after LoadToForm, so they apply
                                // to the values now shown.
                                API.UI.Tools.FormTools.SetFontColorInMatrix(uiForm, testProtocolTemplate, API.UI.Tools.FormTools.QCMatrixKind.TestProtocol, itemEvent.Row);
                                if (uiForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                {
                                    uiForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                    }
                    finally
                    {
                        // The rows collection is released even when processing a choice throws.
                        Memory.ReleaseComObject(rows);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Release order runs from the selection table to the event and finally to the
                // form.
                Memory.ReleaseComObject(selectedData);
                Memory.ReleaseComObject(choosFromListEvent);
                Memory.ReleaseComObject(uiForm);
            }
        }


        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // While the restore helper has set its flag, resize events are ignored completely and
            // the form is not fetched.
            if (formRestoreAdjHelper.DisableEventAfterResize) return;
            SAPbouiCOM.Form uiForm = itemEvent.CurrentForm;
            // The restore helper sees the resize first; the layout from the XML is applied only
            // when the form is visible.
            formRestoreAdjHelper.OnFormResize(uiForm, ref itemEvent);
            if (uiForm.Visible) formresizer.Resize(ref uiForm);
        }

        public override void OnFormActivateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
           // Activation is passed to the business partner relations form through its static
           // OnParentFormActivate, together with the event.
           UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }


        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The dispatcher routes an event here only when its extended form type equals the type
            // named in EnableEvent.
            return itemEvent.FormTypeEx == "DORBEFEN_TestTempl";
        }

        public void InitializeFormResizeInfo()
        {
            // The layout XML path is built from the process's current directory when the handler
            // is constructed, so a different working directory at that moment points to a
            // different file.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + @"\UI/Forms/Custom/QualityControl/TestProtocolTemplate/DORBEFEN_TestProtocolTemplateForm.xml");
        }

    }
}
