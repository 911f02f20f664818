/*
 * Handles SAP Business One item events for the test protocol template form type that HandleEvent
 * accepts. Most handlers run the same cycle: read the current form into a new template document
 * from the factory, change header or property-line fields on it, then write it back with
 * LoadToForm. The form, not the template object, therefore holds the state between events. Link
 * handlers cancel the default action and open the related master data form found by a code lookup.
 * Each handler releases the COM objects it fetched in a finally block, and most handlers log inner
 * failures instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Framework;
using CylaLia.ProcessForce.Framework.MVP;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    [EnableEvent("DORBEFEN_TestTempl")] 
    internal class TestProtocolTemplateEventHandler : ApplicationItemEvent
    {
        public TestProtocolTemplateEventHandler()
        {
            // Item UIDs listed here are the only ones whose validated changes make OnValidateAfter
            // refresh the form from the template; the list grows beyond its initial capacity as
            // items are added.
            validatingControls = new System.Collections.Generic.List<string>(1);
            validatingControls.Add("codTbx");
            validatingControls.Add("tmpCodTbx");
            validatingControls.Add("tptGrCTbx");
            validatingControls.Add("tptPrpMtx");
            // The resize layout must exist before any resize event arrives, because
            // OnFormResizeAfter uses formresizer directly.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        /// <summary>
        /// The default link action is cancelled so that the group code is resolved to its table key
        /// and the group master data form opens with that key.
        /// </summary>
        public override void  OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "tptGrCLnk")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                         ITestProtocolTemplate template = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                        (template as UIUDOBean).LoadFromForm(form);
                        // Bubbling is turned off before the lookup, so the default action stays
                        // cancelled even if the query or form opening fails.
                        SetBubbleEvent(false);
                        // Finds the Code of the @DORBEFEN_OTCG row whose U_GrpCode equals the
                        // template's group code. An empty result opens no form.
                        var code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCG", "Code", "U_GrpCode", template.U_GrpCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_52", code, ObjectTypes.TestProtocolGroup, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged here and go no further, so the outer catch only sees
                        // failures from reading the event itself.
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally 
                    {
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// Matrix link arrows in the properties matrix open the property or reference master data
        /// form for the clicked row. Links in other columns keep their default behaviour because
        /// bubbling stays on.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "tptPrpMtx")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                          ITestProtocolTemplate template = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                        (template as UIUDOBean).LoadFromForm(form);
                        // Matrix rows in the event are 1-based and template lines are 0-based, so
                        // clicking row 3 selects line index 2.
                        template.Properties.SetCurrentLine(itemEvent.Row-1);
                            if (itemEvent.ColUID == "prpCodCol")
                            {
                                SetBubbleEvent(false);
                                // Looks up the table Code for the property code on the selected
                                // line, for example a line whose U_PrpCode matches a
                                // @DORBEFEN_OTPR row's U_TestPrpCode.
                                var code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTPR", "Code", "U_TestPrpCode", template.Properties.U_PrpCode);
                                if (!string.IsNullOrEmpty(code))
                                {
                                    FormOpener.OpenMasterDataForm("DORBEFEN_49", code, ObjectTypes.TestProperty, false);
                                }
                            }
                            else if (itemEvent.ColUID == "prpRfCCol")
                            {
                                SetBubbleEvent(false);
                                // Reference codes are resolved against @DORBEFEN_OWRD by
                                // U_WordCode, and the result opens the word master data form.
                                var code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", template.Properties.U_RefCode);
                                if (!string.IsNullOrEmpty(code))
                                {
                                    FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.Word, false);
                                }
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
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// The user data source "Load" works as a countdown of matrix loads to skip. A value of "2"
        /// cancels this load and stores "1", the next load is cancelled and stores "0", and later
        /// loads run normally.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch (Exception ex) { 
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// Choosing a value in the expression combo of a properties row clears that row's upper
        /// range value, and FormTools then sets whether the value-to column is editable for that
        /// row.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "tptPrpMtx" && itemEvent.ColUID=="prpExpCol")
                {
                   Form form = itemEvent.CurrentForm;
                   try
                   {
                       // Freezing stops the form from redrawing between the template changes. The
                       // finally block always unfreezes it, even after an error.
                       form.Freeze(true);
                        ITestProtocolTemplate template = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                       (template as UIUDOBean).LoadFromForm(form);
                       template.Properties.SetCurrentLine(itemEvent.Row - 1);
                       template.Properties.U_RangeValueTo = 0;
                       // Unlike the template's line index, this call takes the 1-based matrix row
                       // from the event.
                       FormTools.Set_ValueTo_ColumnAsEditable(form, template,FormTools.QCMatrixKind.Properities, itemEvent.Row);
                       (template as UIUDOBean).LoadToForm(form);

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
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// Only changed items in validatingControls trigger the refresh. Every other validation
        /// just releases the form.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    ITestProtocolTemplate template = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                                try
                                {
                                    // Loading the form into the template and straight back makes
                                    // the template's derived display values show on the form after
                                    // a key field changes.
                                    form.Freeze(true);
                                    (template as UIUDOBean).LoadFromForm(form);
                                    (template as UIUDOBean).LoadToForm(form);
                                }
                                catch (Exception ex)
                                {
                                    // Errors are shown on the status bar and also logged, so the
                                    // user sees that the refresh failed.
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
            catch (Exception ex) {throw;}
        }

        /// <summary>
        /// Copies the rows picked in one of the three choose-from-list dialogs into the template
        /// and writes them back to the form. Any other list UID, or a selection with no rows,
        /// changes nothing.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                ChooseFromListEvent choose = itemEvent.CFL_Event;
                DataTable dataTable = choose.SelectedObjects;
                try
                {
                    if (dataTable != null)
                    {
                        DataRows rows = dataTable.Rows;
                        try
                        {
                            if (rows.Count > 0)
                            {
                                // The group code and name come from the first selected row only,
                                // even if more were picked.
                                if (choose.ChooseFromListUID == "CFL_GroupCode")
                                {
                                    ITestProtocolTemplate template = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                                    (template as UIUDOBean).LoadFromForm(form);
                                    template.U_GrpCode = dataTable.GetValue("U_GrpCode", 0);
                                    template.DS_TestProtocolGroupName = dataTable.GetValue("U_GrpName", 0);

                                    (template as UIUDOBean).LoadToForm(form);
                                    // Edits move a form that is in OK mode into update mode so
                                    // they can be saved. Add mode is kept because the record is
                                    // still new.
                                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                else if (choose.ChooseFromListUID == "CFL_PropertyCode")
                                {                            
                                    // Each selected property gets its own load-edit-write pass, so
                                    // every pass reloads the lines written by the passes before
                                    // it.
                                    DataRows propertyRows = dataTable.Rows;
                                    for (int i = 0; i < propertyRows.Count; i++)
                                    {
                                        ITestProtocolTemplate template = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                                        (template as UIUDOBean).LoadFromForm(form);
                                        template.Properties.SetCurrentLine(itemEvent.Row - 1);
                                        // The first selection fills the clicked row, and later
                                        // selections fill the collection's last line after
                                        // reloading. Picking three properties on row 2 writes the
                                        // first to index 1 and the next two to index Count - 1 on
                                        // their passes.
                                        if (i > 0)
                                        {
                                            template.Properties.SetCurrentLine(template.Properties.Count - 1);
                                        }
                                        else
                                        {
                                            template.Properties.SetCurrentLine(itemEvent.Row - 1);
                                        }

                                        template.Properties.U_PrpCode = dataTable.GetValue("U_TestPrpCode", i);
                                        template.Properties.DS_PropertyTableCode = dataTable.GetValue("Code", i);
                                        template.Properties.DS_PropertyName = dataTable.GetValue("U_TestPrpName", i);
                                        DateTime date = dataTable.GetValue("CreateDate", i);
                                        // A minimum date or 1899-12-30 is treated as no date and
                                        // shown as empty. Any other date is formatted as
                                        // yyyy-MM-dd.
                                        if (date == DateTime.MinValue || date.ToString("yyyy-MM-dd") == "1899-12-30")
                                        {
                                            template.Properties.DS_CreateDate = "";
                                        }
                                        else
                                            template.Properties.DS_CreateDate = date.ToString("yyyy-MM-dd");

                                        // UpdateDate can come back null, so it is checked before
                                        // the cast to DateTime.
                                        object date2 = dataTable.GetValue("UpdateDate",i);
                                        if(date2 == null)
                                            template.Properties.DS_UpdateDate = "";
                                        else 
                                        {
                                            DateTime date3 = (DateTime)date2;
                                            if (date3 == DateTime.MinValue || date3.ToString("yyyy-MM-dd") == "1899-12-30")
                                                template.Properties.DS_UpdateDate = "";
                                            else
                                                template.Properties.DS_UpdateDate = date3.ToString("yyyy-MM-dd");
                                        }

                                        (template as UIUDOBean).LoadToForm(form);
                                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                    // These rows are fetched separately from the outer rows and
                                    // released here. The outer rows are released in the finally
                                    // block below.
                                    Memory.ReleaseComObject(propertyRows);
                                }
                                else if (choose.ChooseFromListUID == "CFL_ReferenceCode")
                                {
                                    ITestProtocolTemplate template = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                                    (template as UIUDOBean).LoadFromForm(form);
                                    // Only the clicked row receives the reference code, table code
                                    // and name, taken from the first selected row.
                                    template.Properties.SetCurrentLine(itemEvent.Row - 1);
                                    template.Properties.U_RefCode = dataTable.GetValue("U_WordCode", 0);
                                    template.Properties.DS_ReferenceTableCode = dataTable.GetValue("Code", 0);
                                    template.Properties.DS_ReferenceName = dataTable.GetValue("U_WordName", 0);

                                    (template as UIUDOBean).LoadToForm(form);

                                    // The font color is set after LoadToForm, so it applies to the
                                    // row as it was written back.
                                    FormTools.SetFontColorInMatrix(form, template, FormTools.QCMatrixKind.Properities, itemEvent.Row);

                                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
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
                    // The data table, the event and the form are released here on every path,
                    // including when there was no selection.
                    Memory.ReleaseComObject(dataTable);
                    Memory.ReleaseComObject(choose);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// When the restore-adjust helper disables post-resize handling, the event is ignored
        /// completely.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (formRestoreAdjHelper.DisableEventAfterResize)
                {
                    return;
                }

                Form form = itemEvent.CurrentForm;
                // The helper processes the resize event first, and items are repositioned only
                // while the form is visible.
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }
            }
            catch (Exception ex) { throw; }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Activation is passed to the business partner relations form, which handles this
                // form as its parent.
                BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
            }
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// Returns true only for events whose extended form type is DORBEFEN_TestTempl, matching
        /// the EnableEvent attribute above.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "DORBEFEN_TestTempl";
            }
            catch (Exception ex) { throw; }
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout is read from the form definition XML at a path relative to the
                // process's current directory at construction, so the result depends on that
                // directory.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI/Forms/Custom/QualityControl/TestProtocolTemplate/DORBEFEN_TestProtocolTemplateForm.xml");
            }
            catch (Exception ex) { throw; }
        }
    }
}
