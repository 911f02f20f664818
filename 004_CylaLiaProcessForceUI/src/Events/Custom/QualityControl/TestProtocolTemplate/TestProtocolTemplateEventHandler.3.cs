/*
 * Handles item events for forms of type DORBEFEN_TestTempl, the quality-control test protocol
 * template form. Most handlers follow one pattern: take the event's current form, create a
 * template document through UdoFactoryClass, fill it with LoadFromForm, change or read it, write
 * it back with LoadToForm where needed, and release the form's COM reference in a finally block.
 * Link presses in the header and in the property matrix cancel the default action, look up a code
 * and open the related master data form. Choose-from-list results fill the group header or
 * property rows. Validation of certain controls triggers a refresh, and resize events pass through
 * a restore helper and a layout resizer that the constructor prepares.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_TestTempl")]
    internal class TestProtocolTemplateEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets up the state that the handlers below rely on: the UIDs whose changed values
        /// OnValidateAfter reacts to, the resize layout, and the restore helper that
        /// OnFormResizeAfter checks first.
        /// </summary>
        public TestProtocolTemplateEventHandler()
        {
            // Holds the matrix UID tptPrpMtx and the header text boxes; a changed value in any of
            // them makes OnValidateAfter round-trip the document through the form.
            validatingControls = new List<string>(1);
            validatingControls.Add("codTbx");
            validatingControls.Add("tmpCodTbx");
            validatingControls.Add("tptGrCTbx");
            validatingControls.Add("tptPrpMtx");
            this.InitializeFormResizeInfo();
            this.formRestoreAdjHelper = new CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
        }

        /// <summary>
        /// Replaces the default behaviour of the group link button, tptGrCLnk, by resolving the
        /// group code shown on the form to a record and opening that record's master data form.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tptGrCLnk")
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // Filling the document from the form means U_GrpCode holds the value currently
                    // shown on the form, which is the key used for the lookup below.
                    API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate udoTestProtocolTemplate = (API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate)UdoFactoryClass.CreateDocument("DORBEFEN_TestTempl", API.Core.ObjectTypes.UDO_F_DORBEFEN_OTTP_D);
                    ((API.Core.UIUDOBean)udoTestProtocolTemplate).LoadFromForm(form);
                    // Bubbling is cancelled before the lookup, so the default link action stays
                    // suppressed even when the query finds nothing or throws.
                    this.SetBubbleEvent(false);
                    // Looks up a single string from @DORBEFEN_OTCG using the group code; a null or
                    // empty result leaves no form opened.
                    var group = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("DORBEFEN_QCT7POB", "@DORBEFEN_OTCG", "Code", "U_GrpCode", udoTestProtocolTemplate.U_GrpCode);
                    if (!string.IsNullOrEmpty(group))
                    {
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_52", group, API.Core.ObjectTypes.UDO_F_DORBEFEN_OTCG_D, false);
                    }
                }
                catch (Exception ex)
                {
                    // The exception is registered and not rethrown, so the event handler returns
                    // normally; the finally block still releases the form.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Handles link arrows inside the property matrix. Only the property code and reference
        /// code columns cancel bubbling and open a master data form, so links in other columns keep
        /// their default behaviour.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tptPrpMtx")
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate udoTestProtocolTemplate = (API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate)UdoFactoryClass.CreateDocument("DORBEFEN_TestTempl", API.Core.ObjectTypes.UDO_F_DORBEFEN_OTTP_D);
                    ((API.Core.UIUDOBean)udoTestProtocolTemplate).LoadFromForm(form);
                    ((API.Core.IUDOChildBean)udoTestProtocolTemplate.Properties).SetCurrentLine(itemEvent.Row - 1);
                    // The property code of the selected line is resolved against @DORBEFEN_OTPR
                    // before opening form DORBEFEN_49.
                    if (itemEvent.ColUID == "prpCodCol")
                    {
                        this.SetBubbleEvent(false);
                        var prpCode = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("DORBEFEN_QCT7POB", "@DORBEFEN_OTPR", "Code", "U_TestPrpCode", udoTestProtocolTemplate.Properties.U_PrpCode);
                        if (!string.IsNullOrEmpty(prpCode))
                        {
                            API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_49", prpCode, API.Core.ObjectTypes.UDO_F_DORBEFEN_OTPR_D, false);
                        }
                    }
                    else if (itemEvent.ColUID == "prpRfCCol")
                    {
                        this.SetBubbleEvent(false);
                        var refCode = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("DORBEFEN_QCT7POB", "@DORBEFEN_OWRD", "Code", "U_WordCode", udoTestProtocolTemplate.Properties.U_RefCode);
                        if (!string.IsNullOrEmpty(refCode))
                        {
                            API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", refCode, API.Core.ObjectTypes.UDO_F_DORBEFEN_OWRD_D, false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Uses the numeric value of the form's user data source Load as a countdown. While it is
        /// positive, each matrix load event is cancelled and the value drops by one; for example a
        /// value of 2 cancels the next two load events and lets the third through.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // A value that Convert.ToInt32 cannot parse throws into the empty catch, so the
                // load event then bubbles normally.
                int currentRow = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (currentRow > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (currentRow - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Reacts only to a combo change in the expression column of the property matrix. It resets
        /// that row's upper range value and lets FormTools set whether the value-to column is
        /// editable for the row.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tptPrpMtx" && itemEvent.ColUID == "prpExpCol")
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // Freezing suppresses repainting during the several updates below; the finally
                    // block unfreezes, so the form is not left frozen when an error occurs.
                    form.Freeze(true);
                    API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate udoTestProtocolTemplate = (API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate)UdoFactoryClass.CreateDocument("DORBEFEN_TestTempl", API.Core.ObjectTypes.UDO_F_DORBEFEN_OTTP_D);
                    ((API.Core.UIUDOBean)udoTestProtocolTemplate).LoadFromForm(form);
                    ((API.Core.IUDOChildBean)udoTestProtocolTemplate.Properties).SetCurrentLine(itemEvent.Row - 1);
                    // The reset is made on the document before LoadToForm, so the zero is what the
                    // form shows afterwards.
                    udoTestProtocolTemplate.Properties.U_RangeValueTo = 0;
                    // Receives the 1-based matrix row, unlike the 0-based SetCurrentLine index
                    // used just before.
                    FormTools.Set_ValueTo_ColumnAsEditable(form, udoTestProtocolTemplate, FormTools.QCMatrixKind.TestTemplate, itemEvent.Row);
                    ((API.Core.UIUDOBean)udoTestProtocolTemplate).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// After an edited value in a listed control, the form is refreshed by loading the document
        /// from the form and writing it straight back. Events for other controls, or with no
        /// change, only release the form.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                // The document is created before the try block, so a failure here is not caught by
                // this handler.
                API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate udoTestProtocolTemplate = (API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate)UdoFactoryClass.CreateDocument("DORBEFEN_TestTempl", API.Core.ObjectTypes.UDO_F_DORBEFEN_OTTP_D);
                try
                {
                    form.Freeze(true);
                    ((API.Core.UIUDOBean)udoTestProtocolTemplate).LoadFromForm(form);
                    ((API.Core.UIUDOBean)udoTestProtocolTemplate).LoadToForm(form);
                }
                catch (Exception e)
                {
                    // The user sees a status bar message in addition to the registered error.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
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

        /// <summary>
        /// Applies the objects picked in a choose-from-list dialog. The list UID selects the
        /// target: group fields in the header, one or more property rows, or the reference fields
        /// of a property row. After each write-back, a form outside add mode is switched to update
        /// mode, which marks the existing record as changed.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cfl = itemEvent.CFL_Event;
            var dt = cfl.SelectedObjects;
            try
            {
                // When the dialog returns no selection, nothing is applied and only the releases
                // in finally run.
                if (dt != null)
                {
                    var rows = dt.Rows;
                    try
                    {
                        if (rows.Count > 0)
                        {
                            // Only the first selected row is used for the group; both its code and
                            // its name are copied to the header.
                            if (cfl.ChooseFromListUID == "CFL_GroupCode")
                            {
                                API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate testProtocolTemplate = (API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate)UdoFactoryClass.CreateDocument("DORBEFEN_TestTempl", API.Core.ObjectTypes.UDO_F_DORBEFEN_OTTP_D);
                                ((API.Core.UIUDOBean)testProtocolTemplate).LoadFromForm(form);
                                testProtocolTemplate.U_GrpCode = (string)dt.GetValue("U_GrpCode", 0);
                                testProtocolTemplate.DS_TestProtocolGroupName = (string)dt.GetValue("U_GrpName", 0);
                                ((API.Core.UIUDOBean)testProtocolTemplate).LoadToForm(form);
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            else if (cfl.ChooseFromListUID == "CFL_PropertyCode")
                            {
                                var rh = dt.Rows;
                                // Handles multiple selections. Each selected row reloads the
                                // document from the form, so it sees what the previous iteration
                                // wrote. The first selection goes into the line the event came
                                // from, and each later one goes into the last line of the property
                                // collection.
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate testProtocolTemplate = (API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate)UdoFactoryClass.CreateDocument("DORBEFEN_TestTempl", API.Core.ObjectTypes.UDO_F_DORBEFEN_OTTP_D);
                                    ((API.Core.UIUDOBean)testProtocolTemplate).LoadFromForm(form);
                                    ((API.Core.IUDOChildBean)testProtocolTemplate.Properties).SetCurrentLine(itemEvent.Row - 1);
                                    if (i > 0)
                                    {
                                        ((API.Core.IUDOChildBean)testProtocolTemplate.Properties).SetCurrentLine(((API.Core.IUDOChildBean)testProtocolTemplate.Properties).Count - 1);
                                    }
                                    else
                                    {
                                        ((API.Core.IUDOChildBean)testProtocolTemplate.Properties).SetCurrentLine(itemEvent.Row - 1);
                                    }
                                    // The property code, table code and name come from the
                                    // selected row i, in step with the line chosen above.
                                    testProtocolTemplate.Properties.U_PrpCode = dt.GetValue("U_TestPrpCode", i);
                                    testProtocolTemplate.Properties.DS_PropertyTableCode = dt.GetValue("Code", i);
                                    testProtocolTemplate.Properties.DS_PropertyName = dt.GetValue("U_TestPrpName", i);
                                    DateTime createdate = dt.GetValue("CreateDate", i);
                                    // A create date equal to DateTime.MinValue, or one that
                                    // formats to the literal compared here, is shown as empty
                                    // text. Any other date is stored as yyyy-MM-dd text.
                                    if (createdate == DateTime.MinValue || createdate.ToString("yyyy-MM-dd") == "1899-12-30")
                                    {
                                        testProtocolTemplate.Properties.DS_CreateDate = "";
                                    }
                                    else
                                    {
                                        testProtocolTemplate.Properties.DS_CreateDate = createdate.ToString("yyyy-MM-dd");
                                    }

                                    // The update date is read as object and checked for null
                                    // before the cast, so a missing value becomes empty text
                                    // instead of failing the cast.
                                    object updatedate = dt.GetValue("UpdateDate", i);
                                    if (updatedate == null)
                                    {
                                        testProtocolTemplate.Properties.DS_UpdateDate = "";
                                    }
                                    else
                                    {
                                        DateTime dateTimeUpdate = (DateTime)updatedate;
                                        if (dateTimeUpdate == DateTime.MinValue || dateTimeUpdate.ToString("yyyy-MM-dd") == "1899-12-30")
                                        {
                                            testProtocolTemplate.Properties.DS_UpdateDate = "";
                                        }
                                        else
                                        {
                                            testProtocolTemplate.Properties.DS_UpdateDate = dateTimeUpdate.ToString("yyyy-MM-dd");
                                        }
                                    }

                                    ((API.Core.UIUDOBean)testProtocolTemplate).LoadToForm(form);
                                    // The mode is set inside the loop, after every row written.
                                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    {
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                // This releases the rows collection read a second time for the
                                // loop; the one held in rows is released in the inner finally.
                                Memory.ReleaseComObject(rh);
                            }
                            else if (cfl.ChooseFromListUID == "CFL_ReferenceCode")
                            {
                                API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate testProtocolTemplate = (API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate)UdoFactoryClass.CreateDocument("DORBEFEN_TestTempl", API.Core.ObjectTypes.UDO_F_DORBEFEN_OTTP_D);
                                ((API.Core.UIUDOBean)testProtocolTemplate).LoadFromForm(form);
                                ((API.Core.IUDOChildBean)testProtocolTemplate.Properties).SetCurrentLine(itemEvent.Row - 1);
                                // Only the first selected row is used, and it is written into the
                                // property line the event came from.
                                testProtocolTemplate.Properties.U_RefCode = (string)dt.GetValue("U_WordCode", 0);
                                testProtocolTemplate.Properties.DS_ReferenceTableCode = (string)dt.GetValue("Code", 0);
                                testProtocolTemplate.Properties.DS_ReferenceName = (string)dt.GetValue("U_WordName", 0);
                                ((API.Core.UIUDOBean)testProtocolTemplate).LoadToForm(form);
                                // The font colour is set after LoadToForm, so it applies to the
                                // matrix row as refreshed from the document.
                                FormTools.SetFontColorInMatrix(form, testProtocolTemplate, FormTools.QCMatrixKind.TestTemplate, itemEvent.Row);
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Released in an inner finally so the rows collection is freed even when
                        // applying a selection throws; dt, cfl and form are freed in the outer
                        // finally.
                        Memory.ReleaseComObject(rows);
                    }
                }
            }
            catch (Exception exChoose)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exChoose.Message, true, exChoose);
            }
            finally
            {
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(cfl);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Skips all work while the restore helper reports that events after a resize are disabled.
        /// Otherwise the helper handles the event first, and the layout resizer repositions items
        /// only when the form is visible.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (this.formRestoreAdjHelper.DisableEventAfterResize)
            {
                return;
            }
            var form = itemEvent.CurrentForm;
            this.formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

            if (form.Visible)
            {
                // The form is passed by reference to the resizer.
                formresizer.Resize(ref form);
            }
            Memory.ReleaseComObject(form);
        }

        /// <summary>
        /// Forwards activation of this form to the business partner relations form so that it can
        /// respond to the activation of its parent.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_TestTempl reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_TestTempl";
        }

        /// <summary>
        /// Builds the layout file path by appending to Environment.CurrentDirectory, so the XML is
        /// found only when the process working directory contains the UI folder.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            this.formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/QualityControl/TestProtocolTemplate/DORBEFEN_TestProtocolTemplateForm.xml");
        }
    }
}
