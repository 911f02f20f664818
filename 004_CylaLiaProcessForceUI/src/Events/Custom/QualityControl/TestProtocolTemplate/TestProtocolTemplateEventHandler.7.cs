/*
 * Handles SAP Business One UI item events for the test protocol template form identified by
 * FormTypeNumber. Most handlers follow one round trip: create a template document through the UDO
 * factory, copy the form's state into it with LoadFromForm, change fields, write it back with
 * LoadToForm, and release the Form COM object in a finally block. Link presses are cancelled and
 * replaced by opening a master data form found by a code lookup. Choose-from-list selections fill
 * group, property or reference fields and move the form into update mode. Resize events pass
 * through a restore helper and a resizer built from the form's XML layout.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    [EnableEvent(FormTypeNumber)]
    internal class TestProtocolTemplateEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Form type string used both by the EnableEvent attribute and by HandleEvent to match
        /// events to this handler.
        /// </summary>
        private const string FormTypeNumber = "DORBEFEN_TestTempl";
        /// <summary>
        /// Item UID of the group link button that OnItemPressedBefore intercepts.
        /// </summary>
        private const string GroupLinkID = "tptGrCLnk";
        /// <summary>
        /// Item UID of the properties matrix, checked by the link and combo handlers and also
        /// listed in validatingControls.
        /// </summary>
        private const string TestProtocolPropertyGridID = "tptPrpMtx";
        /// <summary>
        /// Choose-from-list UIDs compared against ChooseFromListUID in OnChooseFromListAfter to
        /// pick which fields the selection fills.
        /// </summary>
        private const string GroupCodeCFL = "CFL_GroupCode";
        private const string PropertyCodeCFL = "CFL_PropertyCode";
        private const string ReferenceCodeCFL = "CFL_ReferenceCode";

        public TestProtocolTemplateEventHandler() {
            // Item UIDs whose changed validation makes OnValidateAfter refresh the whole form; the
            // list grows past its initial capacity to hold all four entries.
            validatingControls = new List<string>(1);
            validatingControls.Add("codTbx");
            validatingControls.Add("tmpCodTbx");
            validatingControls.Add("tptGrCTbx");
            validatingControls.Add("tptPrpMtx");

            // Builds formresizer before any resize event can reach OnFormResizeAfter, which calls
            // it.
            InitializeFormResizeInfo();
            // Helper whose DisableEventAfterResize flag and OnFormResize method drive
            // OnFormResizeAfter.
            formRestoreAdjHelper = new ProcessForce.Tools.FormRestoreAdjustHelper();
        }
        #region Handlers

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ItemUID == GroupLinkID) {
                Form form = itemEvent.CurrentForm;
                try {
                    API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate testProtocolTemplate = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                    testProtocolTemplate.LoadFromForm(form);
                    // Cancelled before the lookup, so the default link action stays suppressed
                    // even when no row is found or the query throws.
                    SetBubbleEvent(false);
                    string name = QueryManager.ExecuteSimpleQuery<string>(
                        "",
                        "@DORBEFEN_OTCG",
                        "Code",
                        "U_GrpCode",
                        testProtocolTemplate.U_GrpCode);
                    if (!string.IsNullOrEmpty(name)) {
                        FormOpener.OpenMasterDataForm("DORBEFEN_52", name, ObjectTypes.TestProtocolTemplateGroup, false);
                    }
                }
                catch (Exception e) {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    return;
                }
                finally {
                    // Runs on every path, including the early return from the catch block.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Link arrows in the properties matrix open the master data record behind the clicked
        /// cell, chosen by column; links in any other column keep their default behaviour because
        /// the event is not cancelled.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ItemUID == TestProtocolPropertyGridID) {
                Form form = itemEvent.CurrentForm;
                try {
                    API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate testProtocolTemplate = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                    testProtocolTemplate.LoadFromForm(form);

                    testProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);
                    // Property code column: U_PrpCode of the selected line is looked up in
                    // @DORBEFEN_OTPR by U_TestPrpCode to find the Code to open.
                    if (itemEvent.ColUID == "prpCodCol") {
                        SetBubbleEvent(false);
                        string name = QueryManager.ExecuteSimpleQuery<string>(
                            "",
                            "@DORBEFEN_OTPR",
                            "Code",
                            "U_TestPrpCode",
                            testProtocolTemplate.Properties.U_PrpCode);
                        if (!string.IsNullOrEmpty(name)) {
                            FormOpener.OpenMasterDataForm("DORBEFEN_49", name, ObjectTypes.TestProtocolProperty, false);
                        }
                    }
                    else if (itemEvent.ColUID == "prpRfCCol") {
                        // Reference code column: U_RefCode is looked up in @DORBEFEN_OWRD by
                        // U_WordCode, and the words form opens for the returned Code.
                        SetBubbleEvent(false);
                        string name = QueryManager.ExecuteSimpleQuery<string>(
                            "",
                            "@DORBEFEN_OWRD",
                            "Code",
                            "U_WordCode",
                            testProtocolTemplate.Properties.U_RefCode);
                        if (!string.IsNullOrEmpty(name)) {
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", name, ObjectTypes.Words, false);
                        }
                    }
                }
                catch (Exception e) {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    return;
                }
                finally {
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// The "Load" user data source acts as a countdown: while it is positive, each matrix load
        /// event is cancelled and the counter drops by one, so a value of 2 cancels the next two
        /// loads and lets the third through.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent) {
            Form form = itemEvent.CurrentForm;
            try {
                int MatrLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (MatrLoad > 0) {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (MatrLoad - 1).ToString();
                }
            }
            catch (Exception) {
                // Any exception, such as a non-numeric "Load" value, is swallowed and the load
                // event proceeds without logging.
                return;
            }
            finally {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a value is chosen in the prpExpCol combo, that row's RangeValueTo is reset to 0
        /// and the row is handed to FormTools before the template is written back.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ItemUID == TestProtocolPropertyGridID && itemEvent.ColUID == "prpExpCol") {
                Form form = itemEvent.CurrentForm;
                try {
                    // Freezing stops the form redrawing between LoadFromForm, the helper call and
                    // LoadToForm.
                    form.Freeze(true);
                    API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate testProtocolTemplate = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                    testProtocolTemplate.LoadFromForm(form, true);

                    testProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);
                    testProtocolTemplate.Properties.U_RangeValueTo = 0;
                    // Called after RangeValueTo is cleared so the helper sees the reset value for
                    // this row; it receives the 1-based matrix row, not the line index.
                    API.UI.Tools.FormTools.Set_ValueTo_ColumnAsEditable(form, testProtocolTemplate, API.UI.Tools.FormTools.QCMatrixKind.Properties, itemEvent.Row);
                    testProtocolTemplate.LoadToForm(form);
                }
                catch (Exception e) {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    return;
                }
                finally {
                    // Unfrozen in finally so the form never stays frozen after an exception.
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// A changed value in any control listed in validatingControls triggers a reload of the
        /// template from the form and a write-back, refreshing dependent fields; other validations
        /// only release the form.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent) {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID)) {
                API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate testProtocolTemplate = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                try {
                    form.Freeze(true);
                    testProtocolTemplate.LoadFromForm(form, true);
                    testProtocolTemplate.LoadToForm(form);
                }
                catch (Exception e) {
                    // Shows a status bar message to the user in addition to registering the error.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[] { e.Message });
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    return;
                }
                finally {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                };
            }
            else {
                // The form is fetched before the condition, so it must be released on this branch
                // as well.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Applies the rows picked in a choose-from-list dialog; a null or empty selection changes
        /// nothing and only releases the COM objects.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent) {
            Form form = itemEvent.CurrentForm;
            var cflEvent = itemEvent.CFL_Event;
            DataTable dataTable = cflEvent.SelectedObjects;
            try {
                if (dataTable != null) {
                    DataRows dataRows = dataTable.Rows;
                    try {
                        if (dataRows.Count > 0) {
                            // Group selection uses only the first selected row, copying its code
                            // and name into the header fields.
                            if (cflEvent.ChooseFromListUID == GroupCodeCFL) {
                                CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate testProtocolTemplate = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                                testProtocolTemplate.LoadFromForm(form, true);
                                testProtocolTemplate.U_GrpCode = dataTable.GetValue("U_GrpCode", 0);
                                testProtocolTemplate.DS_TestProtocolGroupName = dataTable.GetValue("U_GrpName", 0);
                                testProtocolTemplate.LoadToForm(form);
                                // Editing an existing record switches it to update mode so the
                                // change can be saved; in add mode the form stays in add mode.
                                if (form.Mode != BoFormMode.fm_ADD_MODE) {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            else if (cflEvent.ChooseFromListUID == PropertyCodeCFL) {
                                // Property selection may hold several rows; each one is applied in
                                // its own round trip so the next LoadFromForm sees the lines
                                // written by the previous LoadToForm.
                                DataRows dsPrpItem = dataTable.Rows;
                                for (int prpItem = 0; prpItem < dsPrpItem.Count; prpItem++) {
                                    CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate testProtocolTemplate = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                                    testProtocolTemplate.LoadFromForm(form, true);
                                    testProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);
                                    if (prpItem > 0) {
                                        testProtocolTemplate.Properties.SetCurrentLine(testProtocolTemplate.Properties.Count - 1);
                                    }
                                    else {
                                        testProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);
                                    }
                                    testProtocolTemplate.Properties.U_PrpCode = dataTable.GetValue("U_TestPrpCode", prpItem);
                                    testProtocolTemplate.Properties.DS_PropertyTableCode = dataTable.GetValue("Code", prpItem);
                                    testProtocolTemplate.Properties.DS_PropertyName = dataTable.GetValue("U_TestPrpName", prpItem);
                                    // A minimum date or 1899-12-30 is treated as no date and shown
                                    // as an empty string; any other date is shown as yyyy-MM-dd.
                                    DateTime createDate = dataTable.GetValue("CreateDate", prpItem);
                                    if (createDate == DateTime.MinValue || 
                                        createDate.ToString("yyyy-MM-dd") == "1899-12-30")
                                    {
                                        testProtocolTemplate.Properties.DS_CreateDate = "";
                                    }
                                    else
                                    {
                                        testProtocolTemplate.Properties.DS_CreateDate = createDate.ToString("yyyy-MM-dd");
                                    }
                                    // UpdateDate is read as an object so a null value can be
                                    // mapped to default(DateTime), which equals DateTime.MinValue
                                    // and therefore takes the empty-string branch.
                                    object updateDate = dataTable.GetValue("UpdateDate", prpItem);
                                    DateTime date = updateDate == null ? new DateTime() : (DateTime)updateDate;
                                    if (date == DateTime.MinValue ||
                                        date.ToString("yyyy-MM-dd") == "1899-12-30")
                                    {
                                        testProtocolTemplate.Properties.DS_UpdateDate = "";
                                    }
                                    else
                                    {
                                        testProtocolTemplate.Properties.DS_UpdateDate = date.ToString("yyyy-MM-dd");
                                    }
                                    // Written back inside the loop so the next iteration's reload
                                    // includes this row.
                                    testProtocolTemplate.LoadToForm(form);
                                    if (form.Mode != BoFormMode.fm_ADD_MODE) {
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                Memory.ReleaseComObject(dsPrpItem);
                            }
                            else if (cflEvent.ChooseFromListUID == ReferenceCodeCFL) {
                                // Reference selection uses only the first selected row and writes
                                // the word code, table code and name into the clicked row.
                                CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate testProtocolTemplate = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                                testProtocolTemplate.LoadFromForm(form, true);
                                testProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);
                                testProtocolTemplate.Properties.U_RefCode = dataTable.GetValue("U_WordCode", 0);
                                testProtocolTemplate.Properties.DS_ReferenceTableCode = dataTable.GetValue("Code", 0);
                                testProtocolTemplate.Properties.DS_ReferenceName = dataTable.GetValue("U_WordName", 0);
                                testProtocolTemplate.LoadToForm(form);
                                // Runs after LoadToForm so the font colour is applied to the
                                // matrix as just written.
                                API.UI.Tools.FormTools.SetFontColorInMatrix(form, testProtocolTemplate, API.UI.Tools.FormTools.QCMatrixKind.Properties, itemEvent.Row);
                                if (form.Mode != BoFormMode.fm_ADD_MODE) {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                    }
                    finally {
                        // Releases the row collection before the outer finally releases the table,
                        // event and form.
                        Memory.ReleaseComObject(dataRows);
                    }
                }
            }
            catch (Exception e) {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                return;
            }
            finally {
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(form);
            };
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent) {

            // While the helper's flag is set, resize events are ignored without fetching the form.
            if (formRestoreAdjHelper.DisableEventAfterResize)
            {
                return;
            }

            var form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            // The layout is only recalculated while the form is visible.
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }
            Memory.ReleaseComObject(form);
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent) {
            // Passes the activation event on to BusinessPartnerRelationsForm.OnParentFormActivate.
            global::CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        /// <summary>
        /// Returns true only for events whose FormTypeEx equals FormTypeNumber.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) {
            return itemEvent.FormTypeEx == FormTypeNumber;
        }
        #endregion

        #region initialisations

        public void InitializeFormResizeInfo() {
            // The layout file path is built from the process's current directory, so it depends on
            // the working directory at start-up.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI/Forms/Custom/QualityControl/TestProtocolTemplate/DORBEFEN_TestProtocolTemplateForm.xml");
        }

        #endregion

        /// <summary>
        /// Created in the constructor and shared across resize events for this handler.
        /// </summary>
        private CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper formRestoreAdjHelper;
    }

}
