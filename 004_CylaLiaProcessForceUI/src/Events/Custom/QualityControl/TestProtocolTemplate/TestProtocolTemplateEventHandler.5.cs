/*
 * Handles SAP Business One UI item events for the test protocol template form. Most handlers
 * follow one pattern: take the current form and build an ITestProtocolTemplate through
 * UdoFactoryClass. They copy the form's data into it with LoadFromForm, change header fields or a
 * chosen matrix line, write it back with LoadToForm, and release the COM form in a finally block.
 * Link presses resolve a code through QueryManager and open the related master data form, while
 * choose-from-list selections fill fields and move a form that is not in add mode into update
 * mode. Resize events go through a shared FormRestoreAdjustHelper and a FormResizeInfo built from
 * the form's XML layout.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    /// <summary>
    /// Uses the same form type string that HandleEvent compares against.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_TestTempl")]
    class TestProtocolTemplateEventHandler : ApplicationItemEvent
    {
        public TestProtocolTemplateEventHandler()
        {
            // These item UIDs are the only ones whose changed validate events make OnValidateAfter
            // refresh the form. The capacity of 1 is only an initial size, and the list holds four
            // entries. The resize info is built here so that formresizer exists before the first
            // resize event.
            validatingControls = new List<string>(1); validatingControls.Add("codTbx"); validatingControls.Add("tmpCodTbx"); validatingControls.Add("tptGrCTbx"); validatingControls.Add("tptPrpMtx"); InitializeFormResizeInfo();
            // Its DisableEventAfterResize flag decides whether OnFormResizeAfter does anything.
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            // The layout path starts from the process's current directory, so the XML file is
            // looked up relative to the working directory.
            formresizer = new Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + "\\UI/Forms/" + "Custom/QualityControl/TestProtocolTemplate/DORBEFEN_TestProtocolTemplateForm.xml");
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the group link button is handled, and presses on other items keep their default
            // behavior.
            if (itemEvent.ItemUID == "tptGrCLnk")
            {
                SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
                try
                {
                    // The template is read from the form, so the group code is the one currently
                    // shown, including unsaved edits.
                    ITestProtocolTemplate testProtocolTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                    (testProtocolTemplate as UIUDOBean).LoadFromForm(currentForm);
                    // The default link action is cancelled before the lookup runs. An empty or
                    // failed lookup therefore still suppresses it.
                    SetBubbleEvent(false);
                    // Resolves the group's Code from table @DORBEFEN_OTCG using the template's
                    // U_GrpCode.
                    string testProtocolGroupCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCG", "Code", "U_GrpCode", testProtocolTemplate.U_GrpCode);
                    // An empty result opens nothing, but the press stays cancelled.
                    if (!string.IsNullOrEmpty(testProtocolGroupCode))
                        FormOpener.OpenMasterDataForm("DORBEFEN_52", testProtocolGroupCode, ObjectTypes.TestProtocolGroup);
                }
                catch (Exception ex)
                {
                    // Errors are registered rather than rethrown, so the event loop keeps running.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                } finally
                {
                    // The COM reference to the form is released whether or not the lookup
                    // succeeded.
                    Memory.ReleaseComObject(currentForm);
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tptPrpMtx")
            {
                SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
                try
                {
                    ITestProtocolTemplate testProtocolTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                    (testProtocolTemplate as UIUDOBean).LoadFromForm(currentForm);
                    testProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);
                    // Only the property code and reference code columns are handled. Link presses
                    // in any other column are left to bubble.
                    if (itemEvent.ColUID == "prpCodCol")
                    {
                        SetBubbleEvent(false);
                        // Resolves the property table Code from @DORBEFEN_OTPR using the selected
                        // line's U_PrpCode.
                        string testPropertyTableCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTPR", "Code", "U_TestPrpCode", testProtocolTemplate.Properties.U_PrpCode);
                        if (!string.IsNullOrEmpty(testPropertyTableCode))
                            FormOpener.OpenMasterDataForm("DORBEFEN_49", testPropertyTableCode, ObjectTypes.TestProtocolPropertyTable);
                    }
                    else if (itemEvent.ColUID == "prpRfCCol")
                    {
                        SetBubbleEvent(false);
                        // Resolves the word template Code from @DORBEFEN_OWRD using the line's
                        // U_RefCode.
                        string wordCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", testProtocolTemplate.Properties.U_RefCode);
                        if (!string.IsNullOrEmpty(wordCode))
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, ObjectTypes.WordTemplate);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(currentForm);
                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
            // The "Load" user data source acts as a countdown of matrix loads to cancel. If it is
            // missing or not numeric, the empty catch lets the load proceed silently.
            try
            {
                int load = Convert.ToInt32(currentForm.DataSources.UserDataSources.Item("Load").Value);
                // A value of 2 cancels the next two loads and stores 1 and then 0, so the third
                // load goes ahead. Zero or negative values never cancel.
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    currentForm.DataSources.UserDataSources.Item("Load").Value = (load -1).ToString();
                }
            }
            catch (Exception)
            {
            } finally
            {
                Memory.ReleaseComObject(currentForm);
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Reacts only to combo changes in the prpExpCol column of the properties matrix.
            if (itemEvent.ItemUID == "tptPrpMtx" && itemEvent.ColUID == "prpExpCol")
            {
                SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
                try
                {
                    // Freezing prevents the matrix from repainting during the read, change and
                    // write sequence.
                    currentForm.Freeze(true);
                    ITestProtocolTemplate testProtocolTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                    (testProtocolTemplate as UIUDOBean).LoadFromForm(currentForm);
                    testProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);
                    // The upper range value of the changed line is reset to 0 whenever this combo
                    // changes.
                    testProtocolTemplate.Properties.U_RangeValueTo = 0;
                    // This receives the 1-based event row directly, unlike SetCurrentLine above.
                    // It adjusts the matrix before LoadToForm writes the reset value back.
                    FormTools.Set_ValueTo_ColumnAsEditable(currentForm, testProtocolTemplate, FormTools.QCMatrixKind.TestProtocolTemplate, itemEvent.Row);
                    (testProtocolTemplate as UIUDOBean).LoadToForm(currentForm);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Unfreezing in finally keeps an error from leaving the form frozen.
                    currentForm.Freeze(false);
                    Memory.ReleaseComObject(currentForm);
                }
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
            // Only validate events that report a change on one of the listed items trigger the
            // refresh.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                ITestProtocolTemplate testProtocolTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                try
                {
                    // A round trip through the bean rewrites the form from the data it has just
                    // read.
                    currentForm.Freeze(true);
                    (testProtocolTemplate as UIUDOBean).LoadFromForm(currentForm);
                    (testProtocolTemplate as UIUDOBean).LoadToForm(currentForm);
                }
                catch (Exception ex)
                {
                    // Besides registering the error, this shows a status bar message so the user
                    // sees that the refresh failed.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    currentForm.Freeze(false);
                    Memory.ReleaseComObject(currentForm);
                }
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
            SAPbouiCOM.ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
            SAPbouiCOM.DataTable oDataTable = oCFLEvento.SelectedObjects;
            try
            {
                // Nothing is done when no selection table is returned or it has no rows.
                if (oDataTable != null)
                {
                    SAPbouiCOM.DataRows oRows = null;
                    oRows = oDataTable.Rows;
                    try
                    {
                        if (oRows.Count > 0)
                        {
                            if (oCFLEvento.ChooseFromListUID == "CFL_GroupCode")
                            {
                                ITestProtocolTemplate testProtocolTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                                (testProtocolTemplate as UIUDOBean).LoadFromForm(currentForm);

                                // Takes the group code and name from the first selected row only.
                                testProtocolTemplate.U_GrpCode = oDataTable.GetValue("U_GrpCode", 0);
                                testProtocolTemplate.DS_TestProtocolGroupName = oDataTable.GetValue("U_GrpName", 0);

                                (testProtocolTemplate as UIUDOBean).LoadToForm(currentForm);
                                // A form in add mode stays in add mode. Any other mode is switched
                                // to update so the change can be saved.
                                if (currentForm.Mode != BoFormMode.fm_ADD_MODE)
                                    currentForm.Mode = BoFormMode.fm_UPDATE_MODE;

                            }
                            else if (oCFLEvento.ChooseFromListUID == "CFL_PropertyCode")
                            {
                                SAPbouiCOM.DataRows oRowsSelcted = oDataTable.Rows;
                                // Writes every selected property into the matrix. The first row
                                // overwrites the line the list was opened from, and each later row
                                // goes to the last line of Properties.
                                for (int i = 0; i < oDataTable.Rows.Count; i++)
                                {
                                    ITestProtocolTemplate testProtocolTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                                    (testProtocolTemplate as UIUDOBean).LoadFromForm(currentForm);
                                    testProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);
                                    if (i > 0)
                                        testProtocolTemplate.Properties.SetCurrentLine(testProtocolTemplate.Properties.Count - 1);
                                    else
                                        testProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);
                                    testProtocolTemplate.Properties.U_PrpCode = oDataTable.GetValue("U_TestPrpCode", i);
                                    testProtocolTemplate.Properties.DS_PropertyTableCode = oDataTable.GetValue("Code", i);
                                    testProtocolTemplate.Properties.DS_PropertyName = oDataTable.GetValue("U_TestPrpName", i);
                                    DateTime createDate = oDataTable.GetValue("CreateDate", i);
                                    // A date equal to DateTime.MinValue or formatting as the fixed
                                    // compared string is stored as empty. Any other date is stored
                                    // as yyyy-MM-dd text.
                                    if (createDate != System.DateTime.MinValue && createDate.ToString("yyyy-MM-dd") != "1899-12-30")
                                        testProtocolTemplate.Properties.DS_CreateDate = createDate.ToString("yyyy-MM-dd");
                                    else
                                        testProtocolTemplate.Properties.DS_CreateDate = "";
                                    // Read as object so that a null value can be checked before
                                    // the cast to DateTime.
                                    object updateDate = oDataTable.GetValue("UpdateDate", i);
                                    if (updateDate == null)
                                        testProtocolTemplate.Properties.DS_UpdateDate = "";
                                    else
                                    {
                                        DateTime upDate = (DateTime)updateDate;
                                        if (upDate != System.DateTime.MinValue && upDate.ToString("yyyy-MM-dd") != "1899-12-30")
                                            testProtocolTemplate.Properties.DS_UpdateDate = upDate.ToString("yyyy-MM-dd");
                                        else
                                            testProtocolTemplate.Properties.DS_UpdateDate = "";
                                    }
                                    (testProtocolTemplate as UIUDOBean).LoadToForm(currentForm);
                                    if (currentForm.Mode != BoFormMode.fm_ADD_MODE)
                                        currentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                }

                                Memory.ReleaseComObject(oRowsSelcted);

                            }
                            else if (oCFLEvento.ChooseFromListUID == "CFL_ReferenceCode")
                            {
                                ITestProtocolTemplate testProtocolTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                                (testProtocolTemplate as UIUDOBean).LoadFromForm(currentForm);
                                testProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);
                                // The reference code, table code and name come from the first
                                // selected row and go into the matrix line of the event row.
                                testProtocolTemplate.Properties.U_RefCode = oDataTable.GetValue("U_WordCode", 0);
                                testProtocolTemplate.Properties.DS_ReferenceTableCode = oDataTable.GetValue("Code", 0);
                                testProtocolTemplate.Properties.DS_ReferenceName = oDataTable.GetValue("U_WordName", 0);
                                (testProtocolTemplate as UIUDOBean).LoadToForm(currentForm);
                                // Font colors for the row are set after the write back, so they
                                // apply to the values now on the form.
                                FormTools.SetFontColorInMatrix(currentForm, testProtocolTemplate, FormTools.QCMatrixKind.TestProtocolTemplate, itemEvent.Row);
                                if (currentForm.Mode != BoFormMode.fm_ADD_MODE)
                                    currentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                    finally
                    {
                        // The inner finally releases the rows before the outer finally releases
                        // the table, the event and the form.
                        Memory.ReleaseComObject(oRows);
                    }
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Released even when an exception occurred or no row was selected.
                Memory.ReleaseComObject(oDataTable);
                Memory.ReleaseComObject(oCFLEvento);
                Memory.ReleaseComObject(currentForm);
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the helper's flag is set, resize events are ignored entirely.
            if (formRestoreAdjHelper.DisableEventAfterResize) return;
            var itemEventForm = itemEvent.CurrentForm;
            // The helper sees each resize first. The layout is recalculated only while the form is
            // visible.
            formRestoreAdjHelper.OnFormResize(itemEventForm, ref itemEvent);
            if (itemEventForm.Visible)
                formresizer.Resize(ref itemEventForm);
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Form activation is passed to BusinessPartnerRelationsForm together with the event.
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This handler claims only events from forms of type DORBEFEN_TestTempl.
            return itemEvent.FormTypeEx == "DORBEFEN_TestTempl" ? true : false;
        }

    }
}
