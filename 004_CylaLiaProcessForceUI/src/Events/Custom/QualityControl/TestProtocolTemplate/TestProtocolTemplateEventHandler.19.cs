/*
 * Handles SAP Business One UI events for the form whose type is "DORBEFEN_TestTempl". Almost every
 * handler follows one pattern: build a new template object from the factory, copy the form's
 * current values into it with LoadFromForm, change it, and write it back with LoadToForm. The form
 * is therefore the only state carried between events. Link presses translate a business code into
 * the table Code and open the matching master data form. Choose-from-list results fill group,
 * property and reference fields, and resize events pass through a restore helper before the
 * XML-based resizer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    using CylaLia.Core.DI.Database;
    using Core.Exceptions;
    using Core.UI.Events;
    using Events;
    using Tools;
    using Forms.Custom.BusinessPartnerRelations;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.DI.Tools;
    using SAPbouiCOM;
    using API.Documents.QualityControl.TestProtocolTemplate;
    using API.Core;
    using API.Core.Factory;
    using API.UI;
    using CylaLia.ProcessForce.Tools;
    using Helpers;
    using Documents.QualityControl.TestProtocol;
    using API.Documents.QualityControl.TestProtocol;

    [EnableEvent("DORBEFEN_TestTempl")]
    class TestProtocolTemplateEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Tracks restore and resize handling for this form; while its DisableEventAfterResize flag
        /// is set, OnFormResizeAfter does nothing.
        /// </summary>
        private FormRestoreAdjustHelper formRestoreAdjHelper;

        public TestProtocolTemplateEventHandler()
        {
            // Item IDs whose changed values make OnValidateAfter rebuild the form from the
            // template; the capacity matches the four entries.
            validatingControls = new System.Collections.Generic.List<string>(4);
            validatingControls.Add("codTbx");
            validatingControls.Add("tmpCodTbx");
            validatingControls.Add("tptGrCTbx");
            validatingControls.Add("tptPrpMtx");

            // Sets the inherited formresizer, which OnFormResizeAfter uses, before any resize
            // event can arrive.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tptGrCLnk")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // Loading from the form means U_GrpCode is the value currently on screen, even
                    // if it is not yet saved.
                    ITestProtocolTemplate template = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.PF_TestTemplate);
                    (template as UIUDOBean).LoadFromForm(form);

                    // The bubble is cancelled before the lookup, so SAP's default link handling is
                    // skipped even when no code is found or the lookup throws.
                    SetBubbleEvent(false);

                    // Looks up the Code key of @DORBEFEN_OTCG from the group code shown on the
                    // form, because the master data form is opened by that key; an empty result
                    // opens nothing.
                    string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCG", "Code", "U_GrpCode", template.U_GrpCode); 
                    if (!string.IsNullOrEmpty(code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_52", code, ObjectTypes.PF_TestPrpertyGroup, false);
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    // Releasing in finally frees the COM reference on both the success and the
                    // error path.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tptPrpMtx")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    ITestProtocolTemplate template = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.PF_TestTemplate);
                    (template as UIUDOBean).LoadFromForm(form);
                    template.Properties.SetCurrentLine(itemEvent.Row - 1);

                    // Only these two columns cancel the bubble; links in any other column keep the
                    // default behaviour.
                    if (itemEvent.ColUID == "prpCodCol")
                    {
                        SetBubbleEvent(false);

                        string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTPR", "Code", "U_TestPrpCode", template.Properties.U_PrpCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_49", code, ObjectTypes.PF_TestProperty, false);
                        }
                    }
                    else if (itemEvent.ColUID == "prpRfCCol")
                    {
                        SetBubbleEvent(false);

                        // Reference codes are resolved through @DORBEFEN_OWRD by U_WordCode, the
                        // same way property codes are resolved through @DORBEFEN_OTPR.
                        string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", template.Properties.U_RefCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.PF_ReferenceCode, false);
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

        /// <summary>
        /// Uses the "Load" user data source as a countdown. While the value is positive, each
        /// matrix load event is cancelled and the counter drops by one; a value of 2 blocks the
        /// next two loads and then lets loads through.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // If the data source is missing or its value isn't an integer, the exception is
                // swallowed and the load goes ahead.
                int loadValue = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loadValue > 0)
                {
                    SetBubbleEvent(false);

                    form.DataSources.UserDataSources.Item("Load").Value = (loadValue - 1).ToString();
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

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tptPrpMtx" && itemEvent.ColUID == "prpExpCol")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops repainting while the template rewrites the form; the finally
                    // block unfreezes it, so an error never leaves the form frozen.
                    form.Freeze(true);
                    ITestProtocolTemplate template = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.PF_TestTemplate);
                    (template as UIUDOBean).LoadFromForm(form);
                    template.Properties.SetCurrentLine(itemEvent.Row - 1);

                    // Choosing a new expression on a line clears that line's upper range value to
                    // 0 before the form is rewritten.
                    template.Properties.U_RangeValueTo = 0;
                    // Recalculates which cells of the same matrix row can be edited, based on the
                    // newly chosen expression, before LoadToForm writes the template back.
                    QualityControlTools.SetExpressionEditableState(form, "tptPrpMtx", template.Properties.U_Expression, 8, itemEvent.Row); 
                    
                    (template as UIUDOBean).LoadToForm(form);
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

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only when the value really changed and the item is in validatingControls, so
            // tabbing through an unchanged field causes no refresh.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                // Created outside the try, so a failure in the factory is not caught or reported
                // by this handler.
                ITestProtocolTemplate template = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.PF_TestTemplate);

                try
                {
                    form.Freeze(true);
                    (template as UIUDOBean).LoadFromForm(form);
                    (template as UIUDOBean).LoadToForm(form);

                }
                catch (Exception e)
                {
                    // Unlike the other handlers, this one also shows a status bar message before
                    // registering the error.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.ChooseFromListEvent cfl_Event = ((SAPbouiCOM.ChooseFromListEvent)(itemEvent.CFL_Event));
            SAPbouiCOM.DataTable dataTable = null;

            dataTable = cfl_Event.SelectedObjects;

            try
            {
                // SelectedObjects can be null, for example when nothing was chosen; all field
                // updates are skipped in that case.
                if (dataTable != null)
                {
                    SAPbouiCOM.DataRows dataRows = dataTable.Rows;

                    try
                    {
                        if (dataRows.Count > 0)
                        {
                            // Only the first selected row is used for a group; its code and name
                            // are written together so the two stay consistent.
                            if (cfl_Event.ChooseFromListUID == "CFL_GroupCode")
                            {
                                ITestProtocolTemplate templateTmp = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.PF_TestTemplate);
                                (templateTmp as UIUDOBean).LoadFromForm(form);
                                templateTmp.U_GrpCode = dataTable.GetValue("U_GrpCode", 0);
                                templateTmp.DS_TestProtocolGroupName = dataTable.GetValue("U_GrpName", 0);
                                (templateTmp as UIUDOBean).LoadToForm(form);

                                // A document still being added stays in add mode; in any other
                                // mode it switches to update mode so the change is treated as
                                // unsaved.
                                if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                {
                                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            else if (cfl_Event.ChooseFromListUID == "CFL_PropertyCode")
                            {
                                SAPbouiCOM.DataRows dataRowsProps = dataTable.Rows;
                                // Handles a multi-select. The template is reloaded from the form
                                // on every pass, so each row builds on the previous LoadToForm.
                                for (int i = 0; i < dataTable.Rows.Count; i++)
                                {
                                    ITestProtocolTemplate templateTmp = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.PF_TestTemplate);
                                    (templateTmp as UIUDOBean).LoadFromForm(form);
                                    templateTmp.Properties.SetCurrentLine(itemEvent.Row - 1);
                                    if (i > 0)
                                        templateTmp.Properties.SetCurrentLine(templateTmp.Properties.Count - 1);
                                    else
                                        templateTmp.Properties.SetCurrentLine(itemEvent.Row - 1);

                                    templateTmp.Properties.U_PrpCode = dataTable.GetValue("U_TestPrpCode", i);
                                    templateTmp.Properties.DS_PropertyTableCode = dataTable.GetValue("Code", i);
                                    templateTmp.Properties.DS_PropertyName = dataTable.GetValue("U_TestPrpName", i);

                                    DateTime createDate = dataTable.GetValue("CreateDate", i);
                                    // DateTime.MinValue and the specific date compared here both
                                    // count as "no date" and are shown blank; any other date is
                                    // formatted as yyyy-MM-dd.
                                    if (createDate == DateTime.MinValue || createDate.ToString("yyyy-MM-dd") == "1899-12-30")
                                        templateTmp.Properties.DS_CreateDate = "";
                                    else
                                        templateTmp.Properties.DS_CreateDate = createDate.ToString("yyyy-MM-dd");

                                    // UpdateDate is read as an object and checked for null before
                                    // the cast, a check CreateDate does not get.
                                    object dateVal = dataTable.GetValue("UpdateDate", i);
                                    if (dateVal == null)
                                        templateTmp.Properties.DS_UpdateDate = "";
                                    else
                                    {
                                        DateTime updateDate = (DateTime)dateVal;
                                        if (updateDate == DateTime.MinValue || updateDate.ToString("yyyy-MM-dd") == "1899-12-30")
                                            templateTmp.Properties.DS_UpdateDate = "";
                                        else
                                            templateTmp.Properties.DS_UpdateDate = updateDate.ToString("yyyy-MM-dd");
                                    }
                                    (templateTmp as UIUDOBean).LoadToForm(form);

                                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    {
                                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                // This second Rows reference is released on its own, separately
                                // from dataRows, which the inner finally releases.
                                Memory.ReleaseComObject(dataRowsProps);
                            }
                            else if (cfl_Event.ChooseFromListUID == "CFL_ReferenceCode")
                            {
                                ITestProtocolTemplate templateTmp = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.PF_TestTemplate);
                                (templateTmp as UIUDOBean).LoadFromForm(form);

                                templateTmp.Properties.SetCurrentLine(itemEvent.Row - 1);
                                templateTmp.Properties.U_RefCode = dataTable.GetValue("U_WordCode", 0);
                                templateTmp.Properties.DS_ReferenceTableCode = dataTable.GetValue("Code", 0);
                                templateTmp.Properties.DS_ReferenceName = dataTable.GetValue("U_WordName", 0);
                                (templateTmp as UIUDOBean).LoadToForm(form);

                                if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                {
                                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                    }
                    finally
                    {
                        // The inner finally releases the rows before the outer finally releases
                        // the table, the event and the form, whether or not an update failed.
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
                Memory.ReleaseComObject(cfl_Event);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The helper can block handling right after it adjusts the form, so its own size
            // changes are not processed a second time.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;

            Form form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

            // Layout is only recalculated for a visible form; the form reference is released in
            // either case.
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }
            Memory.ReleaseComObject(form);
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Passes activation on to the business partner relations form so it can react when
            // this form becomes the active parent.
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }
        
        public override bool HandleEvent(ref Core.UI.Events.PItemEvent itemEvent)
        {
            // Accepts events only for this form type, the same ID named in the EnableEvent
            // attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_TestTempl";
        }

        public void InitializeFormResizeInfo()
        {
            // The layout XML path is built from the process working directory, so resizing depends
            // on where the application is started from.
            this.formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/QualityControl/TestProtocolTemplate/DORBEFEN_TestProtocolTemplateForm.xml");
        }
    }
}
