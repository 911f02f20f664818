/*
 * Handles SAP Business One UI item events for the test protocol template form, and HandleEvent
 * accepts only events whose FormTypeEx is "DORBEFEN_TestTempl". Most handlers follow one path: get
 * the event's current form, create a fresh template object from UdoFactoryClass, copy the form
 * into it with LoadFromForm, change fields, write them back with LoadToForm, and release the COM
 * form in a finally block. Link handlers look up a master-data Code from a business code, cancel
 * default link handling and open that record's form. The constructor fills the validating-control
 * list and the resize helpers used later by the validate and resize handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events.UIEventArgs;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    [EnableEvent("DORBEFEN_TestTempl")]
    [Log]
    internal class TestProtocolTemplateEventHandler : ApplicationItemEvent
    {
        public TestProtocolTemplateEventHandler()
            : base()
        {
            // Item UIDs whose changes make OnValidateAfter refresh the form through the template
            // object; the list grows past its initial capacity of 1 as the four IDs are added.
            validatingControls = new List<string>(1);
            validatingControls.Add("codTbx");
            validatingControls.Add("tmpCodTbx");
            validatingControls.Add("tptGrCTbx");
            validatingControls.Add("tptPrpMtx");
            // Loads the layout that OnFormResizeAfter applies, and creates the helper that can
            // suppress resize handling.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the group-code link item is handled; the template is loaded from the form
                // so U_GrpCode holds the value currently shown.
                if (itemEvent.ItemUID == "tptGrCLnk")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        ITestProtocolTemplate udoBase = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestTempl);
                        ((UIUDOBean)udoBase).LoadFromForm(form);
                        // Default link handling is cancelled before the lookup, so when no Code is
                        // found or the lookup fails, no form opens at all.
                        SetBubbleEvent(false);
                        // Going by the arguments, this reads Code from @DORBEFEN_OTCG for the row
                        // whose U_GrpCode matches the form's group code; an empty result opens
                        // nothing.
                        string code = QueryManager.ExecuteSimpleQuery<string>("","@DORBEFEN_OTCG", "Code", "U_GrpCode", udoBase.U_GrpCode);
                        if (String.IsNullOrEmpty(code) == false)
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_52", code, ObjectTypes.DORBEFEN_TEMPLTPGRP);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are registered instead of rethrown, so the event handler returns
                        // normally.
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        // Releases the COM form reference obtained from the event, on success or
                        // failure.
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch { throw; }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only links inside the property matrix are handled; columns other than the two
                // below keep their default link behaviour because the bubble flag is left
                // unchanged.
                if (itemEvent.ItemUID == "tptPrpMtx")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        ITestProtocolTemplate udoBase = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestTempl);
                        ((UIUDOBean)udoBase).LoadFromForm(form);
                        ((IUDOChildBean)udoBase.Properties).SetCurrentLine(itemEvent.Row - 1);
                        // The property-code column resolves through @DORBEFEN_OTPR by
                        // U_TestPrpCode and opens DORBEFEN_49 for that Code.
                        if (itemEvent.ColUID == "prpCodCol")
                        {
                            SetBubbleEvent(false);
                            var code = QueryManager.ExecuteSimpleQuery<string>("","@DORBEFEN_OTPR", "Code", "U_TestPrpCode", udoBase.Properties.U_PrpCode);
                            if (String.IsNullOrEmpty(code) == false)
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_49", code, ObjectTypes.DORBEFEN_TEMPLTPPRP);
                            }
                        }
                        else if (itemEvent.ColUID == "prpRfCCol")
                        {
                            // The reference-code column resolves through @DORBEFEN_OWRD by
                            // U_WordCode and opens DORBEFEN_34 for that Code.
                            SetBubbleEvent(false);
                            var code = QueryManager.ExecuteSimpleQuery<string>("","@DORBEFEN_OWRD","Code","U_WordCode" ,udoBase.Properties.U_RefCode);
                            if (String.IsNullOrEmpty(code) == false)
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.DORBEFEN_TESTPROCWRDS);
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
            catch { throw; }
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // The "Load" user data source works as a countdown: while it is above zero,
                    // each matrix load is cancelled and the count drops by one, so a value of 2
                    // suppresses the next two loads and the third proceeds.
                    int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch (Exception) {; }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch { throw; }
        }
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the combo in column prpExpCol of the property matrix triggers this refresh.
                if (itemEvent.ItemUID == "tptPrpMtx" && itemEvent.ColUID == "prpExpCol")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops repainting while the row is rebuilt; the finally block
                        // unfreezes even after an error.
                        form.Freeze(true);
                        ITestProtocolTemplate udoBase = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestTempl);
                        ((UIUDOBean)udoBase).LoadFromForm(form);
                        ((IUDOChildBean)udoBase.Properties).SetCurrentLine(itemEvent.Row - 1);
                        // The row's upper range value is reset to 0, the value-to column's
                        // editability is adjusted for this row, and LoadToForm then writes the
                        // reset value back to the form.
                        udoBase.Properties.U_RangeValueTo = 0;
                        FormTools.Set_ValueTo_ColumnAsEditable(form, udoBase, FormTools.QCMatrixKind.TestPropTemplate, itemEvent.Row);
                        ((UIUDOBean)udoBase).LoadToForm(form);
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
            catch { throw; }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                // Refreshes only when the item's value changed and its UID is in
                // validatingControls; other validate events just release the form.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    ITestProtocolTemplate udoBase = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestTempl);
                    try
                    {
                        // The LoadFromForm and LoadToForm round trip re-renders the form from the
                        // template object's state.
                        form.Freeze(true);
                        ((UIUDOBean)udoBase).LoadFromForm(form);
                        ((UIUDOBean)udoBase).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // The user sees a status-bar message in addition to the registered error.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[] { ex.Message });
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
            catch { throw; }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The form, the CFL event and the selected-objects table are all released in the
                // outer finally block.
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                ChooseFromListEvent choose = itemEvent.CFL_Event;
                DataTable dt = choose.SelectedObjects;
                try
                {
                    // A null table or zero selected rows leaves the form untouched.
                    if (dt != null)
                    {
                        var rows = dt.Rows;
                        try
                        {
                            if (rows.Count > 0)
                            {
                                // For the group code, only the first selected row is used, and it
                                // supplies both the code and the displayed group name.
                                if (choose.ChooseFromListUID == "CFL_GroupCode")
                                {
                                    ITestProtocolTemplate udoBase = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestTempl);
                                    ((UIUDOBean)udoBase).LoadFromForm(form);
                                    udoBase.U_GrpCode = dt.GetValue("U_GrpCode", 0);
                                    udoBase.DS_TestProtocolGroupName = dt.GetValue("U_GrpName", 0);
                                    ((UIUDOBean)udoBase).LoadToForm(form);
                                    // Any change on a form not in add mode switches it to update
                                    // mode so the edit is saved; add mode is left as is.
                                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                else if (choose.ChooseFromListUID == "CFL_PropertyCode")
                                {
                                    // Taking the rows collection a second time gives another
                                    // reference, which is released after the loop.
                                    var xrows = dt.Rows;
                                    // Each selected row is written in its own pass, and the
                                    // template is reloaded from the form each time so it reflects
                                    // what the previous pass wrote back.
                                    for (int i = 0; i < dt.Rows.Count; i++)
                                    {
                                        ITestProtocolTemplate udoBase = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestTempl);
                                        ((UIUDOBean)udoBase).LoadFromForm(form);
                                        ((IUDOChildBean)udoBase.Properties).SetCurrentLine(itemEvent.Row - 1);
                                        if (i > 0)
                                        {
                                            //this is to avoid issue, when happened when you want to add multiple rows at the end of the matrix
                                            //e.g. you selected in the form 10 rows, and clicked 'ok' in the CFL form..
                                            ((IUDOChildBean)udoBase.Properties).SetCurrentLine(((IUDOChildBean)udoBase.Properties).Count - 1);
                                        }
                                        else
                                        {
                                            ((IUDOChildBean)udoBase.Properties).SetCurrentLine(itemEvent.Row - 1);
                                        }
                                        udoBase.Properties.U_PrpCode = dt.GetValue("U_TestPrpCode", i);
                                        udoBase.Properties.DS_PropertyTableCode = dt.GetValue("Code", i);
                                        udoBase.Properties.DS_PropertyName = dt.GetValue("U_TestPrpName", i);
                                        // The minimum DateTime and the 1899-12-30 date are both
                                        // shown as an empty cell; any other date is formatted as
                                        // yyyy-MM-dd.
                                        DateTime createDate = dt.GetValue("CreateDate", i);
                                        if (createDate == DateTime.MinValue || (createDate.ToString("yyyy-MM-dd") == "1899-12-30"))
                                        {
                                            udoBase.Properties.DS_CreateDate = "";
                                        }
                                        else
                                        {
                                            udoBase.Properties.DS_CreateDate = createDate.ToString("yyyy-MM-dd");
                                        }
                                        // UpdateDate is read as object so that a null value can be
                                        // shown as an empty cell before the cast to DateTime.
                                        object UpdateDate = dt.GetValue("UpdateDate", i);
                                        if (UpdateDate == null)
                                        {
                                            udoBase.Properties.DS_UpdateDate = "";
                                        }
                                        else
                                        {
                                            DateTime UpdateDate2 = (DateTime)UpdateDate;
                                            if (UpdateDate2 == DateTime.MinValue || (UpdateDate2.ToString("yyyy-MM-dd") == "1899-12-30"))
                                            {
                                                udoBase.Properties.DS_UpdateDate = "";
                                            }
                                            else
                                            {
                                                udoBase.Properties.DS_UpdateDate = UpdateDate2.ToString("yyyy-MM-dd");
                                            }
                                        }
                                        ((UIUDOBean)udoBase).LoadToForm(form);
                                        // The mode switch runs inside the loop, once per selected
                                        // row.
                                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                    Memory.ReleaseComObject(xrows);
                                }
                                else if (choose.ChooseFromListUID == "CFL_ReferenceCode")
                                {
                                    ITestProtocolTemplate udoBase = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestTempl);
                                    ((UIUDOBean)udoBase).LoadFromForm(form);
                                    ((IUDOChildBean)udoBase.Properties).SetCurrentLine(itemEvent.Row - 1);
                                    // For the reference code, only the first selected row is used,
                                    // and it fills the clicked matrix line.
                                    udoBase.Properties.U_RefCode = dt.GetValue("U_WordCode", 0);
                                    udoBase.Properties.DS_ReferenceTableCode = dt.GetValue("Code", 0);
                                    udoBase.Properties.DS_ReferenceName = dt.GetValue("U_WordName", 0);
                                    ((UIUDOBean)udoBase).LoadToForm(form);
                                    // Font colour is applied to the row after LoadToForm has
                                    // written the new reference values.
                                    FormTools.SetFontColorInMatrix(form, udoBase, FormTools.QCMatrixKind.TestPropTemplate, itemEvent.Row);
                                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        finally
                        {
                            // The rows reference is released whether or not the branches above
                            // threw.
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
                    Memory.ReleaseComObject(dt);
                    Memory.ReleaseComObject(choose);
                    Memory.ReleaseComObject(form);
                }
            }
            catch { throw; }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the helper has DisableEventAfterResize set, the resize is ignored entirely
                // and the form is not even fetched.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                // The restore helper sees every handled resize, but the saved layout is only
                // applied while the form is visible.
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }
                Memory.ReleaseComObject(form);
            }
            catch { throw; }
        }
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Activation is passed on to the business partner relations form logic with the
                // full event.
                BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
            }
            catch { throw; }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The result is true only for events from forms of type "DORBEFEN_TestTempl",
                // which limits every other handler in this class to that form.
                bool bubbleEvent = itemEvent.FormTypeEx == "DORBEFEN_TestTempl";
                return bubbleEvent;
            }
            catch { throw; }
        }
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The XML path is built from Environment.CurrentDirectory, so the file that is
                // read depends on the process's working directory.
                formresizer = new FormResizeInfo(
                System.Environment.CurrentDirectory + @"\UI/Forms/Custom/QualityControl/TestProtocolTemplate/DORBEFEN_TestProtocolTemplateForm.xml");
            }
            catch { throw; }
        }
    }
}
