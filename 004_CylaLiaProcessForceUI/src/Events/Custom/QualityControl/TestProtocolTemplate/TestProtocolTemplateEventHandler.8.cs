/*
 * Handles SAP Business One UI item events for the test protocol template form by keeping the form
 * and an ITestProtocolTemplate document in step. Most handlers create a fresh document through
 * UdoFactoryClass, load it from the form, change one field or move to one Properties line, and
 * write it back with LoadToForm, so the state between events lives in the form itself. Link
 * presses cancel the default event and open group, property or reference master data through a
 * code looked up in the database. Choose-from-list results fill group, property and reference
 * fields and switch the form to update mode. The constructor prepares the validating-control list
 * and the resize helpers that the validate and resize handlers rely on.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Documents.DocumentsCommons;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    /// <summary>
    /// The form type given here is the same string HandleEvent compares against FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_TestTempl")]
    class TestProtocolTemplateEventHandler : ApplicationItemEvent
    {
        public TestProtocolTemplateEventHandler() : base()
        {
            // OnValidateAfter refreshes the form only when one of these item IDs changed, so a new
            // edit control whose change should refresh the form must be added here. The list grows
            // past its initial capacity of one as items are added.
            validatingControls = new List<string>(1);
            validatingControls.Add("codTbx");
            validatingControls.Add("tmpCodTbx");
            validatingControls.Add("tptGrCTbx");
            validatingControls.Add("tptPrpMtx");
            // The resizer must be built before any resize event arrives, because OnFormResizeAfter
            // uses formresizer without a null check.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new Tools.FormRestoreAdjustHelper();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the group-code link button is handled here; any other pressed item falls
                // through and keeps its default behaviour.
                if (itemEvent.ItemUID == "tptGrCLnk")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    try
                    {
                        ITestProtocolTemplate testProtocol = UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProtocolTemplate);
                        (testProtocol as UIUDOBean).LoadFromForm(form);
                        // Bubbling is cancelled before the lookup, so the default link action is
                        // suppressed even when the lookup fails or returns nothing.
                        SetBubbleEvent(false);
                        // The group code entered on the form is used to query the @DORBEFEN_OTCG
                        // table for the Code value needed to open the group record.
                        string CodeForOpen = Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCG", "Code", "U_GrpCode", testProtocol.U_GrpCode);
                        // An empty or null result means no matching group, and then no form is
                        // opened.
                        if (!String.IsNullOrEmpty(CodeForOpen))
                            FormOpener.OpenMasterDataForm("DORBEFEN_52", CodeForOpen, ObjectTypes.otTestProtocolTemplateGroup, false);

                    }
                    catch (Exception ex)
                    {
                        // Errors are registered rather than thrown, so a failed lookup doesn't
                        // break the event chain; the finally block still releases the form.
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);

                    }
                }

            }
            catch (Exception)
            {
                // The bare throw rethrows with the original stack trace; the outer try adds no
                // handling of its own.
                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "tptPrpMtx")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    ITestProtocolTemplate document;
                    try
                    {
                        document = UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProtocolTemplate);
                        (document as UIUDOBean).LoadFromForm(form);
                        document.Properties.SetCurrentLine(itemEvent.Row - 1);
                        // Only the property-code and reference-code columns open a linked form;
                        // for other columns the default link behaviour is kept because bubbling
                        // stays on.
                        if (itemEvent.ColUID == "prpCodCol")
                        {
                            SetBubbleEvent(false);
                            // The property code from the current line is used to query
                            // @DORBEFEN_OTPR for the Code that opens the property master data
                            // form.
                            string CodeForOpen = Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTPR", "Code", "U_TestPrpCode", document.Properties.U_PrpCode);
                            if (!String.IsNullOrEmpty(CodeForOpen))
                                FormOpener.OpenMasterDataForm("DORBEFEN_49", CodeForOpen, ObjectTypes.otTestProtocolProperty, false);
                        }
                        else if (itemEvent.ColUID == "prpRfCCol")
                        {
                            SetBubbleEvent(false);
                            // Same pattern for references: the reference code is used to query
                            // @DORBEFEN_OWRD, and the returned Code opens the reference form.
                            string CodeForOpen = Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", document.Properties.U_RefCode);
                            if (!String.IsNullOrEmpty(CodeForOpen))
                                FormOpener.OpenMasterDataForm("DORBEFEN_34", CodeForOpen, ObjectTypes.otReference, false);
                        }

                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);

                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // The "Load" user data source acts as a counter of matrix loads to suppress.
                    // With a value of "2", the next two loads are cancelled and the counter goes 2
                    // to 1 to 0, after which loads run normally.
                    Int32 loadValue = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loadValue > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadValue - 1).ToString();
                    }
                }
                catch (Exception) { }
                finally
                {
                    Memory.ReleaseComObject(form);

                }

            }
            catch (Exception)
            {
                throw;
            }



        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only a combo change in the expression column of the properties matrix triggers
                // this refresh.
                if (itemEvent.ItemUID == "tptPrpMtx" && itemEvent.ColUID == "prpExpCol")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops the form redrawing during the load, change and
                        // write-back; the finally block unfreezes it even if something throws.
                        form.Freeze(true);
                        ITestProtocolTemplate document;

                        document = UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProtocolTemplate);
                        (document as UIUDOBean).LoadFromForm(form);
                        document.Properties.SetCurrentLine(itemEvent.Row - 1);


                        // Changing the expression resets the upper range value to 0 on the
                        // selected line before the editable state is recalculated.
                        document.Properties.U_RangeValueTo = 0;
                        // Enables or disables the matrix cells for this row according to the newly
                        // chosen expression; the matrix item ID and 1-based row are passed as the
                        // event reports them.
                        QualityControlTools.SetExpressionEditableState(form, itemEvent.ItemUID, document.Properties.U_Expression, 8, itemEvent.Row);
                        (document as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);

                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // ItemChanged filters out validations where the value didn't change, which avoids
                // a full form round-trip on every focus change.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    // The document is created outside the try, so a factory failure skips the
                    // status message and propagates to the outer rethrow.
                    ITestProtocolTemplate testProtocol = UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProtocolTemplate);
                    try
                    {
                        // Loading from the form and writing straight back lets the document
                        // rewrite the form's fields, such as dependent display values, from the
                        // changed input.
                        form.Freeze(true);
                        (testProtocol as UIUDOBean).LoadFromForm(form);
                        (testProtocol as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // The user gets a status-bar message as well as the registered error,
                        // because a failed refresh can leave the form showing stale values.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                DataTable oDataTable = oCFLEvento.SelectedObjects;

                try
                {
                    // A cancelled choose-from-list gives no selected objects; the null check and
                    // the row-count check below leave the form untouched in that case.
                    if (oDataTable != null)
                    {
                        SAPbouiCOM.DataRows rows = oDataTable.Rows;
                        try
                        {
                            if (rows.Count > 0)
                            {
                                if (oCFLEvento.ChooseFromListUID == "CFL_GroupCode")
                                {
                                    ITestProtocolTemplate currentDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProtocolTemplate);
                                    (currentDocument as UIUDOBean).LoadFromForm(form);
                                    currentDocument.U_GrpCode = oDataTable.GetValue("U_GrpCode", 0);
                                    currentDocument.DS_TestProtocolGroupName = oDataTable.GetValue("U_GrpName", 0);
                                    (currentDocument as UIUDOBean).LoadToForm(form);
                                    // Add mode is kept as is; in other modes the form is set to
                                    // update mode so the changed values are marked for saving.
                                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;

                                }
                                else if (oCFLEvento.ChooseFromListUID == "CFL_PropertyCode")
                                {
                                    SAPbouiCOM.DataRows propertiesRows = oDataTable.Rows;
                                    for (int i = 0; i < oDataTable.Rows.Count; i++)
                                    {
                                        ITestProtocolTemplate currentDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProtocolTemplate);
                                        (currentDocument as UIUDOBean).LoadFromForm(form);
                                        currentDocument.Properties.SetCurrentLine(itemEvent.Row - 1);
                                        if (i > 0)
                                            currentDocument.Properties.SetCurrentLine(currentDocument.Properties.Count - 1);
                                        else
                                            currentDocument.Properties.SetCurrentLine(itemEvent.Row - 1);
                                        currentDocument.Properties.U_PrpCode = oDataTable.GetValue("U_TestPrpCode", i);
                                        currentDocument.Properties.DS_PropertyTableCode = oDataTable.GetValue("Code", i);
                                        currentDocument.Properties.DS_PropertyName = oDataTable.GetValue("U_TestPrpName", i);
                                        // CreateDate is read as a DateTime directly;
                                        // DateTime.MinValue and the compared date string are both
                                        // shown as an empty field instead of a date.
                                        DateTime createDateTime = oDataTable.GetValue("CreateDate", i);
                                        if (createDateTime == DateTime.MinValue || createDateTime.ToString("yyyy-MM-dd") == "1899-12-30")
                                            currentDocument.Properties.DS_CreateDate = "";
                                        else
                                            currentDocument.Properties.DS_CreateDate = createDateTime.ToString("yyyy-MM-dd");
                                        // UpdateDate can come back null, so it is read as object
                                        // and checked before the cast, and an empty string is
                                        // shown in that case.
                                        object updateDateFromTable = oDataTable.GetValue("UpdateDate", i);
                                        if (updateDateFromTable == null)
                                            currentDocument.Properties.DS_UpdateDate = "";
                                        else
                                        {
                                            DateTime updateDate = (DateTime)updateDateFromTable;
                                            if (updateDate == DateTime.MinValue || updateDate.ToString("yyyy-MM-dd") == "1899-12-30")
                                                currentDocument.Properties.DS_UpdateDate = "";
                                            else
                                                currentDocument.Properties.DS_UpdateDate = updateDate.ToString("yyyy-MM-dd");
                                        }
                                        (currentDocument as UIUDOBean).LoadToForm(form);
                                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;

                                    }
                                    // propertiesRows is a separate reference to the Rows
                                    // collection, released on its own here, while rows is released
                                    // in the finally below.
                                    Memory.ReleaseComObject(propertiesRows);
                                }
                                else if (oCFLEvento.ChooseFromListUID == "CFL_ReferenceCode")
                                {
                                    ITestProtocolTemplate currentDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProtocolTemplate);
                                    (currentDocument as UIUDOBean).LoadFromForm(form);
                                    currentDocument.Properties.SetCurrentLine(itemEvent.Row - 1);
                                    // Only the first selected reference is used, and it goes into
                                    // the line of the clicked row.
                                    currentDocument.Properties.U_RefCode = oDataTable.GetValue("U_WordCode", 0);
                                    currentDocument.Properties.DS_ReferenceTableCode = oDataTable.GetValue("Code", 0);
                                    currentDocument.Properties.DS_ReferenceName = oDataTable.GetValue("U_WordName", 0);
                                    (currentDocument as UIUDOBean).LoadToForm(form);
                                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        finally
                        {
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
                    // The COM objects taken from the event are released in every outcome,
                    // including after a registered error.
                    Memory.ReleaseComObject(oDataTable);
                    Memory.ReleaseComObject(oCFLEvento);
                    Memory.ReleaseComObject(form);

                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the restore helper has set this flag, the resize is ignored entirely; the
                // form is obtained only after this check, so nothing is left to release on the
                // early return.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                // Layout is recalculated only for a visible form, while the restore helper sees
                // every resize.
                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }
                // The form is released here rather than in a finally, so it is released only when
                // no exception occurs above.
                Memory.ReleaseComObject(form);

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Activation is passed on to the business partner relations form, which handles
                // its link to this parent form.
                BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // This handler reacts only to forms of type DORBEFEN_TestTempl.
                return itemEvent.FormTypeEx == "DORBEFEN_TestTempl";
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout XML path is built from the process working directory, so the resizer
                // depends on the application starting in the directory that holds the UI folder.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/QualityControl/TestProtocolTemplate/DORBEFEN_TestProtocolTemplateForm.xml");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
