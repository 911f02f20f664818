/*
 * Handles UI events for the test protocol template form. Most handlers follow the same steps: read
 * the form into a new template document with LoadFromForm, change header or property-line fields,
 * then write the result back with LoadToForm so the form shows the change. Link presses look up a
 * table Code for the linked value and open the related master data form in place of the default
 * link action. Choose-from-list results fill group, property or reference fields and put a form
 * that is not in add mode into update mode. Resizing relies on formresizer and
 * formRestoreAdjHelper, which the constructor sets up.
 */
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityReference;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.BusinessLogic;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.SBOForms.Framework;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using static CylaLia.ProcessForce.API.UI.Tools.FormTools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Core;
using CylaLia.Core.UI.Attributes;

using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools;
 

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate

{
    /// <summary>
    /// HandleEvent below filters on this same form type string.
    /// </summary>
    [EnableEvent("DORBEFEN_TestTempl")]

    class TestProtocolTemplateEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets up the controls that trigger a refresh in OnValidateAfter, the resize layout read
        /// from the form XML, and the helper checked on every resize.
        /// </summary>
        public TestProtocolTemplateEventHandler()
        {
            validatingControls = new List<string>(1);
            // A changed value in any of these items, including the property matrix, makes
            // OnValidateAfter read the template from the form and write it back.
            validatingControls.Add("codTbx");
            validatingControls.Add("tmpCodTbx");
            validatingControls.Add("tptGrCTbx");
            validatingControls.Add("tptPrpMtx");
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

       
        /// <summary>
        /// Handles only the group link button. The handler reads the template from the form to get
        /// its group code and cancels the default link. It then opens the group master data form
        /// for the matching table row.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tptGrCLnk")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    ITestProtocolTemplate template = UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProtocolTemplate);
                    (template as UIUDOBean).LoadFromForm(form);
                    // Bubbling is cancelled before the lookup, so the default link action stays
                    // suppressed even when no group row matches.
                    SetBubbleEvent(false);

                    // Reads the Code column of the group table where U_GrpCode equals the
                    // template's group code. A null or empty result opens no form.
                    string groupCode = QueryManager.ExecuteSimpleQuery<string>(SBO_Connection, "@DORBEFEN_OTCG", "Code", "U_GrpCode", template.U_GrpCode);

                    if (!string.IsNullOrEmpty(groupCode))
                    {
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm(
                            "DORBEFEN_52", groupCode, ObjectTypes.otTestProtocolGroup, false);
                    }
                }

                catch (Exception ex)
                {
                    // The error is registered and not rethrown; the finally block still releases
                    // the form.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    return;
                }

                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
        }


        /// <summary>
        /// Opens master data for the clicked matrix link. The property code column maps to the
        /// property table and the reference code column maps to the reference table. Links in other
        /// columns keep their default behaviour because bubbling is not cancelled.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tptPrpMtx")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    ITestProtocolTemplate template = UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProtocolTemplate);
                    (template as UIUDOBean).LoadFromForm(form);

                    // itemEvent.Row is 1-based while the line collection is 0-based, so clicking
                    // row 3 selects line index 2.
                    template.Properties.SetCurrentLine(itemEvent.Row - 1);

                    if (itemEvent.ColUID == "prpCodCol")
                    {
                        SetBubbleEvent(false);
                        // Maps the row's property code to the table's Code. Only a non-empty
                        // result opens the test property form.
                        string code = QueryManager.ExecuteSimpleQuery<string>(SBO_Connection, "@DORBEFEN_OTPR", "Code", "U_TestPrpCode", template.Properties.U_PrpCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm(
                                "DORBEFEN_49", code, ObjectTypes.otTestProperty, false);
                        }
                    }
                    else if (itemEvent.ColUID == "prpRfCCol")
                    {
                        SetBubbleEvent(false);
                        // Maps the row's reference code through U_WordCode to the reference
                        // table's Code before opening it.
                        string referenceCode = QueryManager.ExecuteSimpleQuery<string>(SBO_Connection, "@DORBEFEN_OWRD", "Code", "U_WordCode", template.Properties.U_RefCode);
                        if (!string.IsNullOrEmpty(referenceCode))
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm(
                                "DORBEFEN_34", referenceCode, ObjectTypes.otQualityReference, false);

                        }
                    }

                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    return;
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Uses the form's "Load" user data source as a countdown. While the value is above zero,
        /// each matrix load event is cancelled and the value goes down by one. For example, a value
        /// of 2 suppresses the next two loads and lets the third proceed.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // A value that cannot be converted throws into the empty catch, so bubbling is not
                // cancelled and the load goes ahead.
                int currentPosition = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                if (currentPosition > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (currentPosition - 1).ToString();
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
        /// Reacts only to a combo change in the prpExpCol column of the property matrix. It resets
        /// that row's range upper value and adjusts the value-to column for the row.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tptPrpMtx" && itemEvent.ColUID == "prpExpCol")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing keeps the form from redrawing during the reload. The finally block
                    // unfreezes it on both success and error.
                    form.Freeze(true);

                    ITestProtocolTemplate template = UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProtocolTemplate);

                    (template as UIUDOBean).LoadFromForm(form);
                    template.Properties.SetCurrentLine(itemEvent.Row - 1);
                    // The upper range value is cleared to 0 before the editability helper runs and
                    // before the template is written back to the form.
                    template.Properties.U_RangeValueTo = (double)0;
                    // This helper takes the 1-based event row, while SetCurrentLine above took Row
                    // - 1.
                    CylaLia.ProcessForce.API.UI.Tools.FormTools.Set_ValueTo_ColumnAsEditable(form, template, QCMatrixKind.TestPropertyProtocolMatrix, itemEvent.Row);
                    (template as UIUDOBean).LoadToForm(form);

                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    return;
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
            Form form = itemEvent.CurrentForm;
            // Only changed values in the controls listed in the constructor trigger the round
            // trip. Any other validate event is ignored.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                ITestProtocolTemplate template = UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProtocolTemplate);

                try
                {
                    form.Freeze(true);
                    (template as UIUDOBean).LoadFromForm(form);
                    (template as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // Shows a status bar error and also registers the exception, then returns
                    // without rethrowing.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    return;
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
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cfl = itemEvent.CFL_Event;
            DataTable table = cfl.SelectedObjects;

            try
            {
                // A null selection table or zero rows leaves the form unchanged.
                if (table != null)
                {
                    DataRows rows = table.Rows;

                    try
                    {
                        if (rows.Count > 0)
                        {

                            // The group selection uses only the first chosen row, copying both the
                            // group code and its display name into the header.
                            if (cfl.ChooseFromListUID == "CFL_GroupCode")
                            {
                                ITestProtocolTemplate template = UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProtocolTemplate);
                                (template as UIUDOBean).LoadFromForm(form);
                                template.U_GrpCode = table.GetValue("U_GrpCode", 0);
                                template.DS_TestProtocolGroupName = table.GetValue("U_GrpName", 0);

                                (template as UIUDOBean).LoadToForm(form);
                                // A form that is not in add mode is moved to update mode so the
                                // edit can be saved.
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            else if (cfl.ChooseFromListUID == "CFL_PropertyCode")
                            {
                                DataRows dtrows = table.Rows;
                                // Each selected property row is written in its own pass, with the
                                // template read again from the form each time. The first selection
                                // fills the clicked row.
                                for (int index = 0; index < table.Rows.Count; index++)
                                {
                                    ITestProtocolTemplate template = UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProtocolTemplate);

                                    (template as UIUDOBean).LoadFromForm(form);

                                    template.Properties.SetCurrentLine(itemEvent.Row - 1);
                                    if (index > 0)
                                    {
                                        // Each later selection goes into whichever line is last
                                        // after the previous pass's LoadToForm.
                                        template.Properties.SetCurrentLine(template.Properties.Count - 1);
                                    }
                                    else
                                    {
                                        template.Properties.SetCurrentLine(itemEvent.Row - 1);
                                    }


                                    template.Properties.U_PrpCode = table.GetValue("U_TestPrpCode", index);
                                    template.Properties.DS_PropertyTableCode = table.GetValue("Code", index);
                                    template.Properties.DS_PropertyName = table.GetValue("U_TestPrpName", index);

                                    DateTime createDate = table.GetValue("CreateDate", index);

                                    // A create date equal to DateTime.MinValue or to the literal
                                    // sentinel string is shown as empty. Any other date is
                                    // formatted as yyyy-MM-dd.
                                    if (createDate == DateTime.MinValue || createDate.ToString("yyyy-MM-dd") == "1899-12-30")
                                    {
                                        template.Properties.DS_CreateDate = string.Empty;
                                    }
                                    else
                                    {
                                        template.Properties.DS_CreateDate = createDate.ToString("yyyy-MM-dd");
                                    }

                                    // UpdateDate is read as an object so a null value can be shown
                                    // as an empty string before the cast to DateTime.
                                    object rd = table.GetValue("UpdateDate", index);

                                    if (rd == null)
                                    {
                                        template.Properties.DS_UpdateDate = string.Empty;
                                    }
                                    else
                                    {
                                        DateTime updateDate = (DateTime)rd;

                                        if (updateDate == DateTime.MinValue || updateDate.ToString("yyyy-MM-dd") == "1899-12-30")
                                        {
                                            template.Properties.DS_UpdateDate = string.Empty;
                                        }
                                        else
                                        {
                                            template.Properties.DS_UpdateDate = updateDate.ToString("yyyy-MM-dd");
                                        }
                                    }

                                    (template as UIUDOBean).LoadToForm(form);
                                    // The mode switch runs on every pass, so the form ends in
                                    // update mode unless it was in add mode.
                                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    {
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                Memory.ReleaseComObject(dtrows);
                            }
                            else if (cfl.ChooseFromListUID == "CFL_ReferenceCode")
                            {
                                // The reference selection uses only the first chosen row and
                                // writes it to the clicked matrix line.
                                ITestProtocolTemplate template = UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProtocolTemplate);
                                (template as UIUDOBean).LoadFromForm(form);

                                template.Properties.SetCurrentLine(itemEvent.Row - 1);
                                template.Properties.U_RefCode = table.GetValue("U_WordCode", 0);
                                template.Properties.DS_ReferenceTableCode = table.GetValue("Code", 0);
                                template.Properties.DS_ReferenceName = table.GetValue("U_WordName", 0);

                                (template as UIUDOBean).LoadToForm(form);
                                // Row font colour is applied after LoadToForm, so it works on the
                                // values already written to the matrix.
                                CylaLia.ProcessForce.API.UI.Tools.FormTools.SetFontColorInMatrix(form, template, CylaLia.ProcessForce.API.UI.Tools.FormTools.QCMatrixKind.TestPropertyProtocolMatrix, itemEvent.Row);

                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }

                            }
                        }
                    }
                    finally
                    {
                        // The rows object is released whether or not a branch matched or threw.
                        Memory.ReleaseComObject(rows);
                    }
                }


            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return;
            }
            finally
            {
                // The selection table, the choose-from-list event and the form are released even
                // when a handler threw.
                Memory.ReleaseComObject(table);
                Memory.ReleaseComObject(cfl);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Does nothing while the restore helper reports that post-resize handling is disabled.
        /// Otherwise the helper sees the event first, and the saved layout is applied only to a
        /// visible form.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (formRestoreAdjHelper.DisableEventAfterResize)
            {
                return;
            }
            Form form = itemEvent.CurrentForm;

            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Passes the activation to the business partner relations form logic with the full
            // event.
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events are handled only for the "DORBEFEN_TestTempl" form type.
            if (itemEvent.FormTypeEx == "DORBEFEN_TestTempl")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void InitializeFormResizeInfo()
        {
            // The layout XML path is built from the process's current directory rather than the
            // assembly location, so the file must exist under that directory.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI/Forms/Custom/QualityControl/TestProtocolTemplate/DORBEFEN_TestProtocolTemplateForm.xml");
        }
    }
}
