/*
 * Handles item events on the test protocol template form. Most handlers follow one pattern: create
 * a fresh template document through UdoFactoryClass, read the form into it with LoadFromForm,
 * change header or property-line fields, and write it back with LoadToForm. Link presses find a
 * master-data Code by the value shown on the form and open the related master-data form in place
 * of the default link action. Choose-from-list selections copy columns of the selection into the
 * header or property lines, and move a form that is not in add mode into update mode. A "Load"
 * user data source counts matrix load events still to be cancelled, and resizing goes through a
 * FormRestoreAdjustHelper and a FormResizeInfo built from the form's XML layout.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    using System;
    using System.Collections.Generic;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core.ErrorHandling;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Helpers;
    using CylaLia.ProcessForce.API.UI;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using SAPbouiCOM;
    using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
    using CylaLia.Core.DI.Tools;
    using CylaLia.ProcessForce.API.Helpers.Tables;
    using CylaLia.ProcessForce.Tools;

    /// <summary>
    /// Binds this handler to the form type registered as DORBEFEN_TestTempl; HandleEvent repeats the
    /// same check per event, so both strings must stay identical.
    /// </summary>
    [EnableEvent("DORBEFEN_TestTempl")]
    class TestProtocolTemplateEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Sets up the controls whose change triggers a refresh in OnValidateAfter, the
        /// layout-based resizer and the restore helper used by OnFormResizeAfter.
        /// </summary>
        public TestProtocolTemplateEventHandler()
        {
            // The list grows past its initial capacity as the four UIDs are added. Adding a UID
            // here is enough to make a change in that control refresh the form.
            this.validatingControls = new List<string>(1);
            validatingControls.Add("codTbx");
            validatingControls.Add("tmpCodTbx");
            validatingControls.Add("tptGrCTbx");
            validatingControls.Add("tptPrpMtx");
            // OnFormResizeAfter uses formresizer, so it has to be created here before any resize
            // event arrives.
            this.InitializeFormResizeInfo();
            this.formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the tptGrCLnk link is handled; every other pressed item keeps its default
            // behaviour.
            if (itemEvent.ItemUID == "tptGrCLnk")
            {
                Form frm = null;
                try
                {
                    frm = itemEvent.CurrentForm;
                    ITestProtocolTemplate doc = null;
                    // Reads the current form values into a new document, so U_GrpCode is the group
                    // code the user sees, including unsaved edits.
                    doc = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.tQC_TemplateProtocol);
                    ((UIUDOBean)doc).LoadFromForm(frm);
                    // The default link action is cancelled before the lookup, so it stays
                    // cancelled even when no matching Code is found and no form opens.
                    this.SetBubbleEvent(false);
                    // Looks up the Code in @DORBEFEN_OTCG whose U_GrpCode equals the header group
                    // code; a null or empty result opens nothing.
                    string cardCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCG", "Code", "U_GrpCode", (string)doc.U_GrpCode);
                    if (!string.IsNullOrEmpty(cardCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_52", cardCode, ObjectTypes.tQC_ControlGroup, false);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // The form reference is released on every path, including after an error has
                    // been registered.
                    Memory.ReleaseComObject(frm);
                }
            }
        }
        /// <summary>
        /// Handles link arrows in the property matrix for two columns; a link in any other column
        /// keeps its default action.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tptPrpMtx")
            {
                Form frm = null;
                try
                {
                    frm = itemEvent.CurrentForm;
                    ITestProtocolTemplate doc = null;
                    doc = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.tQC_TemplateProtocol);
                    ((UIUDOBean)doc).LoadFromForm(frm);
                    doc.Properties.SetCurrentLine(itemEvent.Row - 1);
                    if (itemEvent.ColUID == "prpCodCol")
                    {
                        this.SetBubbleEvent(false);
                        // Finds the Code in @DORBEFEN_OTPR whose U_TestPrpCode equals the line's
                        // property code, then opens that test property.
                        string cardCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTPR", "Code", "U_TestPrpCode", (string)doc.Properties.U_PrpCode);
                        if (!string.IsNullOrEmpty(cardCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_49", cardCode, ObjectTypes.tQC_TestProperties, false);
                        }
                    }
                    else if (itemEvent.ColUID == "prpRfCCol")
                    {
                        this.SetBubbleEvent(false);
                        // The reference column follows the same pattern, matching U_WordCode in
                        // @DORBEFEN_OWRD against the line's reference code.
                        string cardCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", (string)doc.Properties.U_RefCode);
                        if (!string.IsNullOrEmpty(cardCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", cardCode, ObjectTypes.tQC_Reference, false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(frm);
                }
            }
        }
        /// <summary>
        /// Treats the "Load" user data source as a countdown. Each matrix load event that arrives
        /// while it is positive is cancelled and lowers it by one, e.g. a value of 2 cancels the
        /// next two loads and later loads go through. Any exception, such as a missing data source
        /// or a non-numeric value, is swallowed and the event goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            try
            {
                int load = Convert.ToInt32(frm.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    this.SetBubbleEvent(false);
                    frm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }

            }
            catch (Exception)
            {
                
            }
            finally {
                Memory.ReleaseComObject(frm);
            }
        }
        /// <summary>
        /// Runs after the expression combo in a property line changes.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if ((itemEvent.ItemUID == "tptPrpMtx") && (itemEvent.ColUID == "prpExpCol"))
            {
                Form frm = itemEvent.CurrentForm;
                try
                {
                    // Freezing hides the redraws caused by the reload; the finally block unfreezes
                    // the form even when an error occurs.
                    frm.Freeze(true);
                    ITestProtocolTemplate doc = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.tQC_TemplateProtocol);
                    ((UIUDOBean)doc).LoadFromForm(frm);
                    doc.Properties.SetCurrentLine(itemEvent.Row - 1);
                    // Picking an expression resets the line's range-to value to 0, and the matrix
                    // cells are then set editable or not according to the new expression.
                    doc.Properties.U_RangeValueTo = 0;
                    // Receives the unshifted 1-based matrix row, while the document line above
                    // uses the 0-based index.
                    QualityControlTools.SetExpressionEditableState(frm, "tptPrpMtx", doc.Properties.U_Expression, 8, itemEvent.Row);
                    ((UIUDOBean)doc).LoadToForm(frm);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    frm.Freeze(false);
                    Memory.ReleaseComObject(frm);
                }
            }
        }
        /// <summary>
        /// Reads the form into a document and writes it straight back, so whatever the document
        /// applies during loading and writing reaches the form. Nothing is changed between the two
        /// calls, and only changed items in validatingControls trigger it.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {                   
                Form frm = itemEvent.CurrentForm;
                // The document is created outside the try block, so a failure here is not caught
                // by this handler.
                ITestProtocolTemplate doc = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.tQC_TemplateProtocol);
                try
                {
                    frm.Freeze(true);
                    ((UIUDOBean)doc).LoadFromForm(frm);                        
                    ((UIUDOBean)doc).LoadToForm(frm);
                   
                }
                catch (Exception ex)
                {
                    // Besides registering the error, shows the message text on the status bar
                    // under that message key.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[] { ex.Message });
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    frm.Freeze(false);
                    Memory.ReleaseComObject(frm);
                }
            }           
        }
        /// <summary>
        /// The CFL UID decides which fields are written. If nothing was selected, nothing is
        /// written, but the selection, the event and the form are still released.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            ChooseFromListEvent CFL_Event = itemEvent.CFL_Event;
            DataTable DT_Selected = CFL_Event.SelectedObjects;
            try
            {
                if (DT_Selected != null)
                {
                    DataRows rowCollection = DT_Selected.Rows;
                    try
                    {
                        if (rowCollection.Count > 0)
                        {
                            // For the group list, only the first selected row (index 0) is used.
                            if (CFL_Event.ChooseFromListUID == "CFL_GroupCode")
                            {
                                ITestProtocolTemplate doc = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.tQC_TemplateProtocol);
                                ((UIUDOBean)doc).LoadFromForm(frm);
                                doc.U_GrpCode = DT_Selected.GetValue("U_GrpCode", 0);
                                doc.DS_TestProtocolGroupName = DT_Selected.GetValue("U_GrpName", 0);
                                ((UIUDOBean)doc).LoadToForm(frm);
                                // Any mode other than add is switched to update, marking the
                                // loaded record as changed.
                                if (frm.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    frm.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            else if (CFL_Event.ChooseFromListUID == "CFL_PropertyCode")
                            {
                                // A second reference to the rows collection, released once the
                                // loop ends.
                                DataRows theRow = DT_Selected.Rows;
                                // Each selected property is written on its own pass, with a fresh
                                // document read from the form, so later passes see the lines that
                                // earlier passes wrote back.
                                for (int i = 0; i < DT_Selected.Rows.Count; i++)
                                {
                                    ITestProtocolTemplate doc = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.tQC_TemplateProtocol);
                                    ((UIUDOBean)doc).LoadFromForm(frm);
                                    doc.Properties.SetCurrentLine(itemEvent.Row - 1);
                                   
                                    // The first selection fills the clicked row. Each later one
                                    // goes to the last line of the collection as reloaded on that
                                    // pass, e.g. picking three properties on row 2 writes the
                                    // first to index 1 and the next two to index Count - 1.
                                    if (i > 0)
                                    {
                                        doc.Properties.SetCurrentLine(doc.Properties.Count - 1);
                                    }
                                    else {
                                        doc.Properties.SetCurrentLine(itemEvent.Row - 1);
                                    }
                                    doc.Properties.U_PrpCode = DT_Selected.GetValue("U_TestPrpCode", i);
                                    doc.Properties.DS_PropertyTableCode = DT_Selected.GetValue("Code", i);
                                    doc.Properties.DS_PropertyName = DT_Selected.GetValue("U_TestPrpName", i);
                                  
                                    DateTime date = DT_Selected.GetValue("CreateDate", i);
                                    // A creation date equal to DateTime.MinValue, or one that
                                    // formats as 1899-12-30, is stored as an empty string; any
                                    // other date is stored as yyyy-MM-dd text.
                                    if (date == DateTime.MinValue || date.ToString("yyyy-MM-dd") == "1899-12-30")
                                    {
                                        doc.Properties.DS_CreateDate = "";
                                    }
                                    else
                                    {
                                        doc.Properties.DS_CreateDate = date.ToString("yyyy-MM-dd");
                                    }

                                    // UpdateDate is read as an object and checked for null before
                                    // the cast; after that it follows the same empty-date rules as
                                    // CreateDate.
                                    object up_date = DT_Selected.GetValue("UpdateDate", i);
                                    if (up_date == null)
                                    {
                                        doc.Properties.DS_UpdateDate = "";
                                    }
                                    else {
                                        DateTime up_valid_date = (DateTime)up_date;
                                        if (up_valid_date == DateTime.MinValue || up_valid_date.ToString("yyyy-MM-dd") == "1899-12-30")
                                        {
                                            doc.Properties.DS_UpdateDate = "";
                                        }
                                        else {
                                            doc.Properties.DS_UpdateDate = up_valid_date.ToString("yyyy-MM-dd");
                                        }
                                    }

                                    ((UIUDOBean)doc).LoadToForm(frm);
                                    if (frm.Mode != BoFormMode.fm_ADD_MODE)
                                    {
                                        frm.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                Memory.ReleaseComObject(theRow);
                            }
                            else if (CFL_Event.ChooseFromListUID == "CFL_ReferenceCode")
                            {
                                // For the reference list, only the first selected row is used,
                                // written to the clicked matrix line.
                                ITestProtocolTemplate doc = (ITestProtocolTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.tQC_TemplateProtocol);
                                ((UIUDOBean)doc).LoadFromForm(frm);
                                doc.Properties.SetCurrentLine(itemEvent.Row - 1);
                                doc.Properties.U_RefCode = DT_Selected.GetValue("U_WordCode", 0);
                                doc.Properties.DS_ReferenceTableCode = DT_Selected.GetValue("Code", 0);
                                doc.Properties.DS_ReferenceName = DT_Selected.GetValue("U_WordName", 0);
                                ((UIUDOBean)doc).LoadToForm(frm);
                                if (frm.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    frm.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                    }
                    finally
                    {
                        // The rows collection is released by this inner finally; the selection,
                        // the event and the form are released by the outer one.
                        Memory.ReleaseComObject(rowCollection);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(DT_Selected);
                Memory.ReleaseComObject(CFL_Event);
                Memory.ReleaseComObject(frm);
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // When the helper asks for it, the event is skipped before the form is even read.
            if (this.formRestoreAdjHelper.DisableEventAfterResize) { return; }
            Form frm = itemEvent.CurrentForm;
            this.formRestoreAdjHelper.OnFormResize(frm, ref itemEvent);
            // Only a visible form is laid out again from the stored resize information.
            if (frm.Visible) { this.formresizer.Resize(ref frm); }
            Memory.ReleaseComObject(frm);
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Forwards activation of this form to BusinessPartnerRelationsForm as the parent-form
            // activation.
            CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Has to match the EnableEvent string on the class, or events bound by that attribute
            // are ignored here.
            return itemEvent.FormTypeEx == "DORBEFEN_TestTempl";
        }

        public void InitializeFormResizeInfo()
        {
            // The path is built from the process's current directory, so the layout XML is looked
            // up relative to the directory the process was started in.
            this.formresizer = new FormResizeInfo(string.Concat(Environment.CurrentDirectory, "\\UI/Forms/Custom/QualityControl/TestProtocolTemplate/DORBEFEN_TestProtocolTemplateForm.xml"));
        }
    }
}
