/*
 * Handles item events for forms whose FormTypeEx is "DORBEFEN_TestTempl". Most handlers share one
 * pattern: they create a fresh template document with UdoFactoryClass.CreateDocument, fill it from
 * the form with LoadFromForm, change or read fields, and write it back with LoadToForm. The
 * handler keeps no document between events, so the form's data sources are the state that carries
 * over from one event to the next. Link presses look up a Code and open a master data form. Resize
 * handling uses the formresizer and formRestoreAdjHelper set up in the constructor, and COM
 * objects taken from events are released in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Bean;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    /// <summary>
    /// Registers the handler for the "DORBEFEN_TestTempl" form type, which HandleEvent checks again
    /// per event.
    /// </summary>
    [EnableEvent("DORBEFEN_TestTempl")]
    internal class TestProtocolTemplateEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Must run before any event arrives, because OnValidateAfter reads validatingControls and
        /// OnFormResizeAfter uses formresizer and formRestoreAdjHelper, all assigned here.
        /// </summary>
        public TestProtocolTemplateEventHandler()
        {
            // The four item UIDs added below are the only items whose changed values make
            // OnValidateAfter refresh the form from the document.
            validatingControls = new List<string>(1);
            validatingControls.Add("codTbx");
            validatingControls.Add("tmpCodTbx");
            validatingControls.Add("tptGrCTbx");
            validatingControls.Add("tptPrpMtx");
            
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
        }
        [DiagnosticsExtreeme]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the group code link button is handled; any other pressed item falls through
            // with no action taken.
            if (itemEvent.ItemUID == "tptGrCLnk")
            {
                Form f = itemEvent.CurrentForm;
                try
                {
                    // The document is loaded from the form so that t.U_GrpCode is the group code
                    // currently shown, which is the value used in the lookup below.
                    CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate t = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OTPT);
                    (t as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(f);
                    // Bubbling is cancelled before the query runs, so the default link action is
                    // suppressed even when the lookup throws or finds nothing.
                    SetBubbleEvent(false);
                    // Passes the table "@DORBEFEN_OTCG", the result column "Code" and the filter
                    // column "U_GrpCode" with the form's group code, and takes the resulting
                    // string.
                    string Code = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCG", "Code", "U_GrpCode", t.U_GrpCode);
                    // When no Code comes back, no form opens and the press has no visible effect,
                    // because the default action was already cancelled.
                    if (!string.IsNullOrEmpty(Code))
                    {
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_52", Code, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OTCG);
                    }
                }
                catch (Exception err)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(err.Message, true, err);

                }
                finally
                {
                    // Released on every path, including after an error, because f is a COM object
                    // taken from the event.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(f);
                }
            }
        }
        [DiagnosticsExtreeme]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Link arrows in any other matrix are left to the default behaviour.
            if (itemEvent.ItemUID == "tptPrpMtx")
            {
                Form f = itemEvent.CurrentForm;
                try
                {
                    CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate t = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OTPT);
                    (t as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(f);
                    t.Properties.SetCurrentLine(itemEvent.Row - 1);
                    // Only the property code and reference code columns are handled; a link in any
                    // other column keeps bubbling and runs its default action.
                    if (itemEvent.ColUID == "prpCodCol")
                    {
                        SetBubbleEvent(false);
                        // Looks up the Code in "@DORBEFEN_OTPR" by U_TestPrpCode, using the line's
                        // U_PrpCode.
                        string Code = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTPR", "Code", "U_TestPrpCode", t.Properties.U_PrpCode);
                        if (!string.IsNullOrEmpty(Code))
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_49", Code, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OTPR);
                        }
                    }
                    else if (itemEvent.ColUID == "prpRfCCol")
                    {
                        SetBubbleEvent(false);
                        // Same lookup pattern against "@DORBEFEN_OWRD", matched on U_WordCode with
                        // the line's U_RefCode.
                        string Code = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", t.Properties.U_RefCode);
                        if (!string.IsNullOrEmpty(Code))
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", Code, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OWRD);
                        }
                    }
                }
                catch (Exception err)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(err.Message, true, err);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(f);
                }
            }
        }
        [DiagnosticsExtreeme]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Acts as a counter of matrix loads to skip, held in the form's "Load" user data
            // source.
            Form f = itemEvent.CurrentForm;
            try
            {
                // A value of "2" cancels the next two loads, leaving "1" and then "0", and the
                // third load proceeds. A missing or non-numeric value throws, the exception is
                // swallowed, and the load proceeds.
                int load = Convert.ToInt32(f.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    f.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(f);
            }
        }
        [DiagnosticsExtreeme]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Reacts only to a combo selection in the expression column of the properties matrix.
            if (itemEvent.ItemUID == "tptPrpMtx")
            {
                if (itemEvent.ColUID == "prpExpCol")
                {
                    Form f = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing defers repainting until LoadToForm has written the document
                        // back, and the finally block unfreezes even after an error.
                        f.Freeze(true);
                        CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate t = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OTPT);
                        (t as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(f);
                        t.Properties.SetCurrentLine(itemEvent.Row - 1);
                        // Choosing an expression resets the line's U_RangeValueTo to 0, and the
                        // LoadToForm call below shows that reset on the form.
                        t.Properties.U_RangeValueTo = 0;
                        // Receives the matrix UID, the newly selected expression, the number 8 and
                        // the 1-based row, while the document line itself uses the 0-based index.
                        CylaLia.ProcessForce.UI.Events.Helpers.QualityControlTools.SetExpressionEditableState(f, "tptPrpMtx", t.Properties.U_Expression, 8, itemEvent.Row);
                        (t as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(f);
                    }
                    catch (Exception err)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(err.Message, true, err);
                    }
                    finally
                    {
                        f.Freeze(false);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(f);
                    }
                }
            }
        }
        [DiagnosticsExtreeme]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form f = itemEvent.CurrentForm;
            // Only a changed value in one of the items listed in the constructor triggers the
            // read-and-write-back round trip; every other validate just releases the form.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                // Reading the form into the document and writing it straight back lets the
                // document rewrite the form from the values just entered.
                CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate t = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OTPT);
                try
                {
                    f.Freeze(true);
                    (t as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(f);
                    (t as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(f);
                }
                catch (Exception err)
                {
                    // Failures here are shown on the status bar as well as registered, unlike the
                    // other handlers, which only register them.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", err.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(err.Message, true, err);
                }
                finally
                {
                    f.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(f);
                }
            }
            else
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(f);
        }
        [DiagnosticsExtreeme]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form f = itemEvent.CurrentForm;
            IChooseFromListEvent cfl = itemEvent.CFL_Event;
            DataTable dt = cfl.SelectedObjects;
            try
            {
                // A null dt means there is no selection, and only the COM releases in the outer
                // finally run.
                if (dt != null)
                {
                    DataRows rows = dt.Rows;
                    try
                    {
                        if (rows.Count > 0)
                        {
                            // For the group code list, only the first selected row (index 0) is
                            // used.
                            if (cfl.ChooseFromListUID == "CFL_GroupCode")
                            {
                                CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate t = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OTPT);
                                (t as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(f);
                                t.U_GrpCode = dt.GetValue("U_GrpCode", 0);
                                t.DS_TestProtocolGroupName = dt.GetValue("U_GrpName", 0);
                                (t as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(f);
                                // Leaves add mode untouched. In any other mode, switching to
                                // update mode marks the form as changed.
                                if (f.Mode != BoFormMode.fm_ADD_MODE)
                                    f.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            else if (cfl.ChooseFromListUID == "CFL_PropertyCode")
                            {
                                DataRows drs = dt.Rows;
                                // Supports multi-select. Row 0 of the selection fills the clicked
                                // matrix line, and each later row is written to the last line of
                                // Properties. A new document is loaded from the form on every
                                // pass, so it sees the lines written by the previous pass's
                                // LoadToForm.
                                for (int i = 0; i < drs.Count; i++)
                                {
                                    CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate t = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OTPT);
                                    (t as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(f);
                                    t.Properties.SetCurrentLine(itemEvent.Row - 1);
                                    if (i > 0)
                                        t.Properties.SetCurrentLine(t.Properties.Count - 1);
                                    else
                                        t.Properties.SetCurrentLine(itemEvent.Row - 1);
                                    t.Properties.U_PrpCode = dt.GetValue("U_TestPrpCode", i);
                                    t.Properties.DS_PropertyTableCode = dt.GetValue("Code", i);
                                    t.Properties.DS_PropertyName = dt.GetValue("U_TestPrpName", i);

                                    // Both DateTime.MinValue and the fixed date string compared
                                    // below are shown as an empty string instead of a date.
                                    DateTime createDateTime = dt.GetValue("CreateDate", i);
                                    if (createDateTime == DateTime.MinValue || createDateTime.ToString("yyyy-MM-dd") == "1899-12-30")
                                    {
                                        t.Properties.DS_CreateDate = "";
                                    }
                                    else
                                    {
                                        t.Properties.DS_CreateDate = createDateTime.ToString("yyyy-MM-dd");
                                    }
                                    // UpdateDate is read as an object because it can be null,
                                    // which maps to an empty string. Any other value is cast to
                                    // DateTime and tested the same way as CreateDate.
                                    object updateDateTime = dt.GetValue("UpdateDate", i);
                                    if (updateDateTime == null)
                                    {
                                        t.Properties.DS_UpdateDate = "";
                                    }
                                    else
                                    {
                                        var upDateTime = (DateTime)updateDateTime;
                                        if (upDateTime == DateTime.MinValue || upDateTime.ToString("yyyy-MM-dd") == "1899-12-30")
                                        {
                                            t.Properties.DS_UpdateDate = "";
                                        }
                                        else
                                        {
                                            t.Properties.DS_UpdateDate = upDateTime.ToString("yyyy-MM-dd");
                                        }
                                    }
                                    (t as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(f);
                                    if (f.Mode != BoFormMode.fm_ADD_MODE)
                                        f.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                // drs is a separate COM reference to the same Rows collection, so
                                // it is released here in addition to rows in the inner finally.
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(drs);
                            }
                            else if (cfl.ChooseFromListUID == "CFL_ReferenceCode")
                            {
                                CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate t = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OTPT);
                                (t as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(f);
                                // Writes only the first selected reference word into the clicked
                                // line, again converting the 1-based row to a 0-based index.
                                t.Properties.SetCurrentLine(itemEvent.Row - 1);
                                t.Properties.U_RefCode = dt.GetValue("U_WordCode", 0);
                                t.Properties.DS_ReferenceTableCode = dt.GetValue("Code", 0);
                                t.Properties.DS_ReferenceName = dt.GetValue("U_WordName", 0);
                                (t as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(f);
                                if (f.Mode != BoFormMode.fm_ADD_MODE)
                                    f.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                    finally
                    {
                        // The inner finally releases rows even when a branch throws; the outer
                        // finally then releases dt, cfl and f.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                    }
                }
            }
            catch (Exception err)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(err.Message, true, err);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dt);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cfl);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(f);
            }
        }
        [DiagnosticsExtreeme]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the helper reports that events after a resize are disabled, the handler
            // neither adjusts nor releases anything.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            Form f = itemEvent.CurrentForm;
            // The restore and adjust helper runs first, and the layout from formresizer is applied
            // only when the form is visible. f is released in both cases.
            formRestoreAdjHelper.OnFormResize(f, ref itemEvent);
            if (f.Visible)
                formresizer.Resize(ref f);
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(f);
        }
        [DiagnosticsExtreeme]
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Activation is passed on to the business partner relations form, which receives the
            // whole event.
            CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }
        [DiagnosticsExtreeme]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Any other form type is rejected, so the handlers above only ever see the test
            // protocol template form.
            return itemEvent.FormTypeEx == "DORBEFEN_TestTempl";
        }
        public void InitializeFormResizeInfo()
        {
            // The layout XML path is the process's current directory joined with a relative path
            // by a backslash, so the resize info depends on the working directory at construction
            // time.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + string.Format("\\{0}", "UI/Forms/Custom/QualityControl/TestProtocolTemplate/DORBEFEN_TestProtocolTemplateForm.xml"));
        }
    }
}
