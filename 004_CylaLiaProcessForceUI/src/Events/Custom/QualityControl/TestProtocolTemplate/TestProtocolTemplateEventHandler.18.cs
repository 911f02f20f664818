/*
 * Handles SAP Business One UI item events for the test protocol template form, whose form type is
 * checked by both the EnableEvent attribute and HandleEvent. Most handlers share one pattern:
 * build an empty template document from the factory, fill it from the form with LoadFromForm,
 * change a header or a property line, then push it back with LoadToForm. Link handlers stop the
 * default link and open the related master data form by looking up a Code in a user table. Each
 * handler takes the form COM object from the event and releases it in a finally block, and resize
 * events go to a restore helper and a layout resizer built in the constructor.
 */
using System.Runtime.CompilerServices;
using CylaLia.Core.DI.Database;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.BOM;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Forms.Custom.UDLookup;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    [EnableEvent("DORBEFEN_TestTempl")]
    class TestProtocolTemplateEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets up the controls whose changes trigger a form refresh in OnValidateAfter, then loads
        /// the resize layout before creating the restore helper that OnFormResizeAfter consults
        /// first.
        /// </summary>
        public TestProtocolTemplateEventHandler()
        {
            // The list grows past its initial capacity of one as the four control IDs are added.
            validatingControls = new System.Collections.Generic.List<string>(1);
            validatingControls.Add("codTbx");
            validatingControls.Add("tmpCodTbx");
            validatingControls.Add("tptGrCTbx");
            validatingControls.Add("tptPrpMtx");

            InitializeFormResizeInfo();
            formRestoreAdjHelper = new Tools.FormRestoreAdjustHelper();
        }
        /// <summary>
        /// Handles the group code link button, opening the test protocol group master data record
        /// for the group code currently on the form.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = null;
            ITestProtocolTemplate testProtocolTemplate;

            try
            {
                if (itemEvent.ItemUID == "tptGrCLnk")
                {
                    oForm = itemEvent.CurrentForm;

                    // The template is rebuilt from the current form contents, so the group code
                    // used is whatever the user sees, including unsaved edits.
                    testProtocolTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProtocolTemplate);
                    (testProtocolTemplate as UIUDOBean).LoadFromForm(oForm);

                    // Bubbling is cancelled before the lookup, so even when no matching row is
                    // found the default link action does not run and nothing opens.
                    SetBubbleEvent(false);

                    // Reads Code from @DORBEFEN_OTCG, matched on U_GrpCode with the template's
                    // group code; an empty result skips opening the form.
                    string groupCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCG", "Code", "U_GrpCode", testProtocolTemplate.U_GrpCode);
                    if (!String.IsNullOrEmpty(groupCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_52", groupCode, ObjectTypes.otTestPrpGrLine);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are registered rather than rethrown, so a failed lookup or form open does
                // not break the event chain.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(oForm);
            }

        }
        /// <summary>
        /// Handles link arrows inside the properties matrix, opening the property master data for
        /// prpCodCol or the reference word for prpRfCCol; other columns keep the default behaviour.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = null;
            ITestProtocolTemplate testProtocolTemplate;

            try
            {
                if (itemEvent.ItemUID == "tptPrpMtx")
                {
                    oForm = itemEvent.CurrentForm;

                    testProtocolTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProtocolTemplate);
                    (testProtocolTemplate as UIUDOBean).LoadFromForm(oForm);

                    // Matrix rows are 1-based while the property line collection is 0-based, so
                    // clicking row 3 selects line index 2.
                    testProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);

                    if (itemEvent.ColUID == "prpCodCol")
                    {
                        SetBubbleEvent(false);

                        // Looks up the Code in @DORBEFEN_OTPR matched on U_TestPrpCode with the
                        // line's property code.
                        string propertiesCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTPR", "Code", "U_TestPrpCode", testProtocolTemplate.Properties.U_PrpCode);
                        if (!String.IsNullOrEmpty(propertiesCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_49", propertiesCode, ObjectTypes.otTestPrp);
                        }
                    }
                    else if (itemEvent.ColUID == "prpRfCCol")
                    {
                        SetBubbleEvent(false);
                        // Same pattern for reference words: Code from @DORBEFEN_OWRD matched on
                        // U_WordCode with the line's reference code.
                        string wordCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", testProtocolTemplate.Properties.U_RefCode);
                        if (!String.IsNullOrEmpty(wordCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, ObjectTypes.otRefWord);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(oForm);
            }
        }
        /// <summary>
        /// Uses the "Load" user data source as a countdown of matrix loads to suppress: while it is
        /// above zero the load is cancelled and the counter drops by one.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = null;

            try
            {
                oForm = itemEvent.CurrentForm;

                // With "Load" at "2", the next two matrix loads are cancelled, leaving it at "0",
                // and the third proceeds.
                int count = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);

                if (count > 0)
                {
                    SetBubbleEvent(false);
                    oForm.DataSources.UserDataSources.Item("Load").Value = (count - 1).ToString();
                }

            }
            catch
            { }
            finally
            {
                Memory.ReleaseComObject(oForm);
            }
        }
        /// <summary>
        /// When the expression combo in a property line changes, clears the line's upper range
        /// value and updates which range cells are editable for the new expression.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = null;
            ITestProtocolTemplate testProtocolTemplate;

            try
            {
                if (itemEvent.ItemUID == "tptPrpMtx" && itemEvent.ColUID == "prpExpCol")
                {
                    oForm = itemEvent.CurrentForm;
                    // The form is frozen while the whole template is written back, so the user
                    // sees a single redraw.
                    oForm.Freeze(true);

                    testProtocolTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProtocolTemplate);
                    (testProtocolTemplate as UIUDOBean).LoadFromForm(oForm);
                    testProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);

                    testProtocolTemplate.Properties.U_RangeValueTo = 0;
                    // Row is passed 1-based here, unlike the line index above, because the helper
                    // addresses the matrix row directly.
                    Helpers.QualityControlTools.SetExpressionEditableState(oForm, "tptPrpMtx", testProtocolTemplate.Properties.U_Expression,
                        (int)ExpresionCollTypeEnum.Admisibility, itemEvent.Row);

                    (testProtocolTemplate as UIUDOBean).LoadToForm(oForm);

                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // oForm stays null when the event is for another item or column, so freezing is
                // only undone when it was done.
                if (oForm != null)
                {
                    oForm.Freeze(false);
                    Memory.ReleaseComObject(oForm);
                }
            }
        }
        /// <summary>
        /// After a changed value in one of the validating controls, round-trips the template
        /// through the form so values derived by the document are refreshed on screen.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = null;
            ITestProtocolTemplate testProtocolTemplate;

            // The form is always taken from the event and is released on both paths below,
            // whether or not the item changed and is one of the validating controls.
            oForm = itemEvent.CurrentForm;
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                testProtocolTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProtocolTemplate);
                try
                {
                    oForm.Freeze(true);
                    (testProtocolTemplate as UIUDOBean).LoadFromForm(oForm);
                    (testProtocolTemplate as UIUDOBean).LoadToForm(oForm);
                }
                catch (Exception ex)
                {
                    // The user gets a status bar message as well as the registered error, since a
                    // failed refresh can leave the form showing stale values.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    oForm.Freeze(false);
                    Memory.ReleaseComObject(oForm);
                }
            }
            else
            {
                Memory.ReleaseComObject(oForm);
            }
        }
        /// <summary>
        /// Applies the rows selected in a Choose From List to the template: the group header, one
        /// or more property lines, or a line's reference word.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = null;
            ChooseFromListEvent oCFLEvent = null;
            DataTable oDataTable = null;
            DataRows oDataRows = null, propRows;
            ITestProtocolTemplate testProtocolTemplate;

            oForm = itemEvent.CurrentForm;
            oCFLEvent = itemEvent.CFL_Event;
            // These COM objects are read before the try block, so a failure while reading them is
            // not registered here and propagates to the caller.
            oDataTable = oCFLEvent.SelectedObjects;

            try
            {
                if (oDataTable != null)
                {
                    oDataRows = oDataTable.Rows;


                    // An empty selection, such as a cancelled list, changes nothing.
                    if (oDataRows.Count > 0)
                    {

                        if (oCFLEvent.ChooseFromListUID == "CFL_GroupCode")
                        {
                            testProtocolTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProtocolTemplate);
                            (testProtocolTemplate as UIUDOBean).LoadFromForm(oForm);

                            // Only the first selected row is used for the group, even if several
                            // were chosen.
                            testProtocolTemplate.U_GrpCode = oDataTable.GetValue("U_GrpCode", 0);
                            testProtocolTemplate.DS_TestProtocolGroupName = oDataTable.GetValue("U_GrpName", 0);

                            (testProtocolTemplate as UIUDOBean).LoadToForm(oForm);
                            // Any mode other than add is switched to update so the change can be
                            // saved; add mode is kept so the new record can still be added.
                            if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        else if (oCFLEvent.ChooseFromListUID == "CFL_PropertyCode")
                        {
                            System.DateTime createDate;
                            object updateDate;

                            propRows = oDataTable.Rows;

                            // The template is reloaded from the form on every pass, so each line
                            // written in an earlier pass is already part of the collection.
                            for (int i = 0; i < propRows.Count; i++)
                            {
                                testProtocolTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProtocolTemplate);
                                (testProtocolTemplate as UIUDOBean).LoadFromForm(oForm);

                                testProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);
                                // The first selected property fills the clicked row; each later
                                // one goes to the last line of the reloaded collection, so picking
                                // three properties on row 2 writes index 1 first and the last line
                                // twice more.
                                if (i > 0)
                                    testProtocolTemplate.Properties.SetCurrentLine(testProtocolTemplate.Properties.Count - 1);
                                else
                                    testProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);

                                testProtocolTemplate.Properties.U_PrpCode = oDataTable.GetValue("U_TestPrpCode", i);
                                testProtocolTemplate.Properties.DS_PropertyTableCode = oDataTable.GetValue("Code", i);
                                testProtocolTemplate.Properties.DS_PropertyName = oDataTable.GetValue("U_TestPrpName", i);

                                createDate = oDataTable.GetValue("CreateDate", i);
                                // Both DateTime.MinValue and 1899-12-30 count as having no date
                                // and give an empty string; any other date is shown as yyyy-MM-dd.
                                if (createDate == System.DateTime.MinValue || createDate.ToString("yyyy-MM-dd") == "1899-12-30")
                                    testProtocolTemplate.Properties.DS_CreateDate = "";
                                else
                                    testProtocolTemplate.Properties.DS_CreateDate = createDate.ToString("yyyy-MM-dd");

                                updateDate = oDataTable.GetValue("UpdateDate", i);
                                // A null UpdateDate gives an empty string; a non-null value that
                                // is not a DateTime makes the cast throw, and the outer catch
                                // registers it.
                                if (updateDate != null)
                                {
                                    var tmpUpdateDate = (System.DateTime)updateDate;
                                    if (tmpUpdateDate == System.DateTime.MinValue || tmpUpdateDate.ToString("yyyy-MM-dd") == "1899-12-30")
                                        testProtocolTemplate.Properties.DS_UpdateDate = "";
                                    else
                                        testProtocolTemplate.Properties.DS_UpdateDate = tmpUpdateDate.ToString("yyyy-MM-dd");
                                }
                                else
                                {
                                    testProtocolTemplate.Properties.DS_UpdateDate = "";
                                }



                                (testProtocolTemplate as UIUDOBean).LoadToForm(oForm);
                                if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            // propRows is a separate Rows object from oDataRows, so it is released
                            // here while oDataRows is released in the finally block.
                            Memory.ReleaseComObject(propRows);
                        }
                        else if (oCFLEvent.ChooseFromListUID == "CFL_ReferenceCode")
                        {
                            testProtocolTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProtocolTemplate);
                            (testProtocolTemplate as UIUDOBean).LoadFromForm(oForm);
                            testProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);

                            // Like the group code, the reference word uses only the first selected
                            // row and writes it to the clicked line.
                            testProtocolTemplate.Properties.U_RefCode = oDataTable.GetValue("U_WordCode", 0);
                            testProtocolTemplate.Properties.DS_ReferenceTableCode = oDataTable.GetValue("Code", 0);
                            testProtocolTemplate.Properties.DS_ReferenceName = oDataTable.GetValue("U_WordName", 0);

                            (testProtocolTemplate as UIUDOBean).LoadToForm(oForm);
                            if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // oDataRows is still null when the data table was null; every other object here
                // was assigned before the try block.
                Memory.ReleaseComObject(oDataRows);
                Memory.ReleaseComObject(oDataTable);
                Memory.ReleaseComObject(oCFLEvent);
                Memory.ReleaseComObject(oForm);
            }
        }
        /// <summary>
        /// Lets the restore helper handle the resize first, then reapplies the layout only while
        /// the form is visible.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = null;
            try
            {
                // When the helper has set this flag, the event returns before the form is fetched,
                // so the finally block releases a null reference.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;

                oForm = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(oForm, ref itemEvent);

                if (oForm.Visible)
                {
                    formresizer.Resize(ref oForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                Memory.ReleaseComObject(oForm);
            }
        }
        /// <summary>
        /// Passes activation to the business partner relations form, which handles forms it has
        /// opened from this one.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Claims the event only when the form type is DORBEFEN_TestTempl, the same ID given to the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result;
            try
            {
                result = (itemEvent.FormTypeEx == "DORBEFEN_TestTempl");
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }
        /// <summary>
        /// Builds the resize layout from the form's XML definition, located from the process's
        /// current directory.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            try
            {
                // Because the path starts at Environment.CurrentDirectory, the XML is found only
                // when the add-on runs from the folder that holds the UI directory.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI/Forms/Custom/QualityControl/TestProtocolTemplate/DORBEFEN_TestProtocolTemplateForm.xml");
            }
            catch (Exception)
            {
                throw;
            }

        }
    }
}
