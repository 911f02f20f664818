/*
 * Handles context-menu clicks on the quality control test form. Before a click, the
 * multiple-test-results entry opens its manager and then removes itself from menu 1280. After a
 * click, the menu ID picks the action. Most actions create an empty test document through
 * UdoFactoryClass, fill it with LoadFromForm and read header or line fields from it, so they see
 * the form's current values rather than the stored ones. Row add and delete recolour the matrix,
 * business partner relation entries store a relations manager on the form, complaint entries
 * create or list complaints tied to the test's DocEntry, and menu 1282 presets series, number and
 * combo boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations;
using CylaLia.ProcessForce.API.Documents.QualityControl.Complaint;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Tools.MultipleTestResults;
using CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.SAP.Activity;
using CylaLia.ProcessForce.UI.Forms.Custom.ActivityReport;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.OpeningAndClosingRemarks;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.MaterialReport;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;

    using CylaLia.Core.UI.Attributes;
    using FormTools = CylaLia.ProcessForce.API.UI.Tools.FormTools;

    /// <summary>
    /// The menu ID checks in OnMenuClickAfter are independent ifs, so one click runs every branch
    /// whose test matches, not only the first.
    /// </summary>
    [EnableEvent("DORBEFEN_QCTest")]
    class QualityControlTestContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// The number of the line at the position; a line not numbered yet (on a test not yet added) takes
        /// the next one of its table now, as the add would give it, so its partners are kept under it.
        /// </summary>
        private static int LineNumber(IUDOChildBean lines, int pos)
        {
            // Reads U_LineNum of the line a bean currently points at; a blank or non-numeric value
            // counts as 0, which marks a line that has no number yet.
            Func<object, int> number = l => int.TryParse(Convert.ToString(((ChildBeans)l).FieldDictionary["U_LineNum"].Value), out int n) ? n : 0;
            // Takes the highest number over all lines, plus one; for lines numbered 1, 3 and an
            // unnumbered one, the maximum is 3 and next is 4. The table must hold at least one
            // line, because Max over an empty sequence throws.
            int next = ((IEnumerable<object>)lines).Max(number) + 1;
            lines.SetCurrentLine(pos);
            // Only an unnumbered line gets next, so in the example the third line becomes 4, while
            // a line already numbered 3 keeps 3 and next goes unused.
            if (number(lines) == 0)
                lines.U_LineNum = next;
            return lines.U_LineNum;
        }

        /// <summary>
        /// Only the multiple-test-results entry is handled here; every other menu ID passes through
        /// untouched.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "RecMultiTR")
            {
                SAPbouiCOM.Form form = menuEvent.CurrentForm;
                try
                {
                    MultipleTestResultsManager results = new MultipleTestResultsManager();
                    // The manager gets the form's unique ID rather than the COM form object, which
                    // is released in the finally block below.
                    results.Display(form.UniqueID);
                }
                catch (Exception e)
                {
                    // A failure is shown as a short status-bar warning instead of propagating, so
                    // the cleanup in finally still runs.
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                }
                finally
                {
                    // The menu entry is removed after every use, whether Display succeeded or not,
                    // so it does not stay on menu 1280.
                    try
                    {
                        MenuItem menuItem = ConnectionHolder.Application.Menus.Item("1280");
                        Menus subMenus = menuItem.SubMenus;
                        try
                        {
                            if (subMenus.Exists("RecMultiTR")) subMenus.RemoveEx("RecMultiTR");
                        }
                        finally
                        {
                            // The inner finally releases both menu COM objects even when Exists or
                            // RemoveEx throws.
                            Memory.ReleaseComObject(subMenus);
                            Memory.ReleaseComObject(menuItem);
                        }
                    }
                    catch { }
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                SAPbouiCOM.Form form = menuEvent.CurrentForm;
                if (menuEvent.MenuUID == "DORBEFEN_CQTCloneMenu")
                    QualityControlTest2.DuplicateDocument(menuEvent.CurrentForm);

                // A fresh empty test document is handed to the matrix manager for the row change.
                // A second document is then loaded from the form afterwards, so the font colouring
                // is computed from the matrix as it stands after the row was added or removed.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddNew)
                {
                    MatrixContextMenuManager.AddRow(menuEvent, (IQualityControlTest2)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_QCT));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    var document = (IQualityControlTest2)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_QCT);
                    document.LoadFromForm(form);
                    // GetMatrixKind picks whether test-result or item-property colouring rules
                    // apply; the colouring starts at row 0.
                    FormTools.SetFontColorInMatrix(form, document, GetMatrixKind(menuEvent), 0);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, (IQualityControlTest2)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_QCT));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    var document = (IQualityControlTest2)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_QCT);
                    document.LoadFromForm(form);
                    FormTools.SetFontColorInMatrix(form, document, GetMatrixKind(menuEvent), 0);
                }
                if (menuEvent.MenuUID.Equals("DORBEFEN_MORAddActVty"))
                {
                    CreateActivity(menuEvent.CurrentForm);
                }
                if (menuEvent.MenuUID.Equals("DORBEFEN_MORActRpt"))
                {
                    OpenActivityReport(menuEvent.CurrentForm);
                }
                if (menuEvent.MenuUID.Equals("DORBEFEN_CQTMtRpt"))
                {
                    OpenMaterialReport(menuEvent.CurrentForm);
                }
                // Because this is if/else-if, a business partner relation entry is only examined
                // when the remarks entry was not clicked.
                if (menuEvent.MenuUID.Equals("DORBEFEN_OpClRemarks"))
                {
                    OpeningAndClosingRemarks(menuEvent.CurrentForm);
                }
                else if (menuEvent.MenuUID.Contains("QctTsRMtx") || menuEvent.MenuUID.Contains("QctIPrMtx"))
                {
                    // Relation entries carry the matrix UID inside their menu ID, which the
                    // Contains checks above use to choose the matrix.
                    if (menuEvent.MenuUID.StartsWith("DORBEFEN_BusinessPartnerRel"))
                    {
                        var document = (IQualityControlTest2)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_QCT);
                        document.LoadFromForm(menuEvent.CurrentForm);
                        var line = BusinessPartnerRelationsForm.GetRowNumberMenuEvent(menuEvent);
                        // A row number of 0 means no matrix row is tied to the click, so nothing
                        // is opened. Otherwise the number is 1-based, hence line - 1 below.
                        if (line == 0)
                            return;

                        BusinessPartnerRelationsThirdLevelModel<IQualityControlTest2, IBusinessPartnerRelationsThridLevel> manager = null;
                        if (menuEvent.MenuUID.Contains("QctTsRMtx"))
                        {
                            document.TestResults.SetCurrentLine(line - 1);
                            // The relations manager is keyed by the line's U_LineNum from
                            // LineNumber, not by its position, so partners added on a
                            // still-unnumbered line end up under the number it will get.
                            manager = new BusinessPartnerRelationsThirdLevelModel<IQualityControlTest2, IBusinessPartnerRelationsThridLevel>(menuEvent.CurrentForm, ObjectTypes.DORBEFEN_QCT, document.TestResultBusinessPartnerRelations, LineNumber(document.TestResults, line - 1));
                            // Test-result relations use table DORBEFEN_QCT11 and item-property
                            // relations DORBEFEN_QCT10; the table must match the matrix chosen
                            // above.
                            manager.Initialize(new List<string> { "DORBEFEN_QCT11" });
                        }
                        else
                        {
                            document.ItemProperties.SetCurrentLine(line - 1);
                            manager = new BusinessPartnerRelationsThirdLevelModel<IQualityControlTest2, IBusinessPartnerRelationsThridLevel>(menuEvent.CurrentForm, ObjectTypes.DORBEFEN_QCT, document.ItemPropertyBusinessPartnerRelations, LineNumber(document.ItemProperties, line - 1));
                            manager.Initialize(new List<string> { "DORBEFEN_QCT10" });
                        }

                        // The manager is stored on the form under the key "manager", so that later
                        // events for the same form can fetch it by the form's unique ID.
                        FormDataHolder.SetResource(menuEvent.CurrentForm.UniqueID, "manager", manager);
                    }
                }
                if (menuEvent.MenuUID.Equals("DORBEFEN_QC_CreateComplaint"))
                {
                    CreateComplaint(menuEvent);
                }
                if (menuEvent.MenuUID.Equals("DORBEFEN_QC_OpenComplaint"))
                {
                    OpenExistingComplaint(menuEvent);
                }

                if (menuEvent.MenuUID == "1282")
                {
                    // The form stays frozen while several fields change and is unfrozen in
                    // finally, even when a step throws.
                    form.Freeze(true);
                    var dataSources = form.DataSources;
                    var dataSource = dataSources.DBDataSources;
                    var activeDbDataSource = dataSource.Item("@DORBEFEN_OQCT");
                    var items = form.Items;
                    var seriesCmbItem = items.Item("SeriesCmb");
                    var seriesCmb = seriesCmbItem.Specific;
                    var trsCmbItem = items.Item("TrsTypCmb");
                    var trsCmb = trsCmbItem.Specific;
                    var ncmrNoComboboxItem = items.Item("NcmrNoCmb");
                    var ncmrNoBox = ncmrNoComboboxItem.Specific;

                    try
                    {

                        // Series are loaded in add mode here, while the NCMR combo below loads its
                        // series in view mode.
                        seriesCmb.ValidValues.LoadSeries("DORBEFEN_QCTest", BoSeriesMode.sf_Add);
                        int docNumber = 0;
                        // GetDefaultSeriesForDocument returns the default series and fills
                        // docNumber through ref; both are written to row 0 of the header data
                        // source.
                        var defaultSeriesForDocument = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_QCTest", ref docNumber);
                        activeDbDataSource.SetValue("Series", 0, defaultSeriesForDocument.ToString());
                        activeDbDataSource.SetValue("DocNum", 0, docNumber.ToString());
                        // Selects the first transaction type by index, then runs the test
                        // handler's after-selection logic with true, so fields that depend on the
                        // transaction type are prepared for the new document.
                        trsCmb.Select(0, BoSearchKey.psk_Index);

                        QualityControlTestEventHandler.TransactionTypeComboBoxSelectedAfter(form, true);

                        ncmrNoBox.ValidValues.LoadSeries("DORBEFEN_NcmrTrans", BoSeriesMode.sf_View);
                        // The NCMR number combo is reset to its first entry by index.
                        ncmrNoBox.Select(0, BoSearchKey.psk_Index);
                    }
                    finally
                    {
                        // Releases all the COM objects taken above in a single call; the form
                        // itself stays in use by the caller.
                        Memory.ReleaseComObject(activeDbDataSource, dataSource, dataSources, ncmrNoBox, ncmrNoComboboxItem, trsCmb, trsCmbItem, seriesCmb, seriesCmbItem, items);
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private static FormTools.QCMatrixKind GetMatrixKind(PMenuEvent menuEvent)
        {
            // Any matrix other than QctTsRMtx is treated as the item-property matrix.
            return MatrixContextMenuManager.GetMatrixUid(menuEvent) == "QctTsRMtx" ? FormTools.QCMatrixKind.TestResult : FormTools.QCMatrixKind.ItemProperty;
        }

        private void CreateActivity(SAPbouiCOM.Form form)
        {
            var document = (IQualityControlTest2)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_QCT);
            document.LoadFromForm(form);
            // The activity is linked to the test by document type, DocNum and DocEntry, and
            // carries the test's item and business partner codes.
            AcctivityAssigner.AssignActivity("DORBEFEN_QCTest", document.DocNum.ToString(), document.DocEntry.ToString(), document.U_ItemCode, document.U_BpCode);
        }

        private void OpenActivityReport(SAPbouiCOM.Form form)
        {
            // The report's static document type and entry are assigned before the form is
            // dispatched and loaded.
            ActivityReportForm.DocType = "DORBEFEN_QCTest";
            var document = (IQualityControlTest2)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_QCT);
            document.LoadFromForm(form);
            ActivityReportForm.DocEntry = document.DocEntry.ToString();
            FormDispatcher.Dispatch("DORBEFEN_ActivRpt").LoadForm();
        }
        
        private void OpenMaterialReport(SAPbouiCOM.Form form)
        {
            var document = (IQualityControlTest2)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_QCT);
            document.LoadFromForm(form);
            // Unlike the activity report, DocEntry is passed as it is, not as a string.
            MaterialReportForm.DocEntry = document.DocEntry;
            FormDispatcher.Dispatch("DORBEFEN_QCCMRpt").LoadForm();
        }

        private void OpeningAndClosingRemarks(SAPbouiCOM.Form form)
        {
            var document = (IQualityControlTest2)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_QCT);
            document.LoadFromForm(form);
            // The parent form ID, header and footer are set on static members before the remarks
            // form is loaded.
            OpeningAndClosingRemarksForm.ParentFormUID = form.UniqueID;
            OpeningAndClosingRemarksForm.Header = document.U_Header;
            OpeningAndClosingRemarksForm.Footer = document.U_Footer;
            var childForm = FormDispatcher.Dispatch("DORBEFEN_OpnAndClsRemarks").LoadForm();
            try
            {
                // Adding fails once the data source exists from an earlier opening on this form.
                // That error is ignored, and the Item lookup below then reuses the existing
                // source.
                form.DataSources.UserDataSources.Add("ChildUID", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 120);
            }
            catch (Exception) { }
            // The child form's unique ID is kept on the parent form, so the remarks form can later
            // be found from it.
            form.DataSources.UserDataSources.Item("ChildUID").Value = childForm.UniqueID;
        }

        private void CreateComplaint(PMenuEvent menuEvent)
        {
            var form = menuEvent.CurrentForm;
            // Complaints are created only in OK mode, that is, from a test shown as saved with no
            // pending changes, so that DocEntry refers to a stored test.
            if (form.Mode != BoFormMode.fm_OK_MODE)
                return;
            try
            {
                SAPbouiCOM.Form newComplaint = null;
                try
                {
                    newComplaint = FormDispatcher.Dispatch("DORBEFEN_CPL").LoadForm();
                    newComplaint.Freeze(true);
                    var complaint = (UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_CPL) as IComplaint);
                    // The complaint document is first loaded from the newly opened complaint form,
                    // so any values that form already has are kept under the copied fields.
                    complaint.LoadFromForm(newComplaint);

                    var qct = (IQualityControlTest2)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_QCT);
                    qct.LoadFromForm(form);

                    complaint.U_ItemCode = qct.U_ItemCode;
                    complaint.DS_ItemName = qct.U_ItemName;
                    complaint.U_RevCode = qct.U_RevCode;
                    complaint.U_WhsCode = qct.U_WhsCode;
                    complaint.U_PrjCode = qct.U_PrjCode;
                    complaint.U_Created = ConnectionHolder.GetCompanyDate(string.Empty);
                    complaint.U_Status = "CR";
                    complaint.U_ComplaintType = "C";

                    complaint.U_BpCode = qct.U_BpCode;
                    // Transaction type MN becomes MO on the complaint; every other type is copied
                    // unchanged.
                    complaint.U_TransType = qct.U_TransType == "MN" ? "MO" : qct.U_TransType;
                    complaint.U_DocNo = qct.U_MnfOrder.ToString();
                    complaint.U_QualityTest = "Y";
                    // U_QualityTest "Y" together with the test's DocEntry is what
                    // OpenExistingComplaint filters on to find this complaint again.
                    complaint.U_QcTest = qct.DocEntry.ToString();


                    var batchesCount = qct.Batches.Count;
                    for (int i = 0; i < batchesCount; i++)
                    {
                        qct.Batches.SetCurrentLine(i);
                        // Only batch lines with a non-blank batch are copied. Each one is written
                        // to the complaint's current batch line before Add is called.
                        if (!String.IsNullOrWhiteSpace(qct.Batches.U_Batch))
                        {
                            complaint.Batches.U_Batch = qct.Batches.U_Batch;

                            complaint.Batches.Add();
                        }
                    }

                    var serialCount = qct.SerialNumbers.Count;
                    for (int i = 0; i < serialCount; i++)
                    {
                        qct.SerialNumbers.SetCurrentLine(i);
                        // Serial lines whose system number is 0 are skipped, matching the
                        // blank-batch rule above.
                        if (qct.SerialNumbers.U_SysNumber != 0)
                        {
                            complaint.SerialNumbers.U_SysNumber = qct.SerialNumbers.U_SysNumber;
                            complaint.SerialNumbers.Add();
                        }
                    }
                    complaint.SetDefaultSeries();
                    // The filled document is written back into the complaint form while it is
                    // still frozen; the finally block then unfreezes it.
                    complaint.LoadToFormAfterLoad(newComplaint);
                }
                finally
                {
                    // newComplaint is null if LoadForm itself failed, so there is nothing to
                    // unfreeze.
                    if (newComplaint != null)
                        newComplaint.Freeze(false);
                }
            }
            catch (Exception e)
            {
                // Any failure is registered and shown to the user instead of being passed on to
                // the menu event.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }
        
        private void OpenExistingComplaint(PMenuEvent menuEvent)
        {
            var form = menuEvent.CurrentForm;
            try
            {
                // As with creation, listing works only on a test in OK mode.
                if (form.Mode != BoFormMode.fm_OK_MODE)
                    return;


                var dataSources = form.DataSources;
                var dataSource = dataSources.DBDataSources;
                var activeDbDataSource = dataSource.Item("@DORBEFEN_OQCT");
                try
                {
                    // Item code and DocEntry come from row 0 of the header data source; either one
                    // missing, or a DocEntry that is not an integer, ends the call silently.
                    var itemCode = activeDbDataSource.GetValue("U_ItemCode", 0).Trim();
                    var docEntry = activeDbDataSource.GetValue("DocEntry", 0).Trim();


                    if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(docEntry))
                        return;

                    int docEntryNumber;
                    if (!int.TryParse(docEntry, out docEntryNumber))
                        return;

                    var uid = form.UniqueID;
                    DataSelectorForm.FormUid = uid;
                    // Single quotes in the item code are doubled so the value stays one literal.
                    // DocEntry is put in as the parsed integer, so only digits reach the query.
                    DataSelectorForm.DataTable = string.Format(
                        "Select \"DocEntry\", \"DocNum\", \"Series\", \"U_ComplaintNo\", \"U_ComplaintType\", \"U_BpCode\", \"U_Status\", \"U_ItemCode\", \"U_RevCode\" "
                        + @"from ""@DORBEFEN_OCPL"" where ""U_QualityTest""='Y' and ""U_ItemCode""=N'{0}' and ""U_QcTest""={1}", itemCode.Replace("'", "''"), docEntryNumber);
                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_QCTest_ComplaintsDataSelector_Title");
                    // The nine visibility flags and nine captions follow the nine selected columns
                    // in order; changing one list means changing all three.
                    DataSelectorForm.GridVisibles = new[] { true, true, true, true, true, true, true, true, true };
                    DataSelectorForm.GridCaptions = new[]
                                                        {
                                                            Translation.GetTranslatedMessage("DORBEFEN_QCTest_ComplaintsDocEntry"),
                                                            Translation.GetTranslatedMessage("DORBEFEN_QCTest_ComplaintsDocNum"), 
                                                            Translation.GetTranslatedMessage("DORBEFEN_QCTest_ComplaintsSeries"),
                                                            Translation.GetTranslatedMessage("DORBEFEN_QCTest_ComplaintsComplaintNo"), 
                                                            Translation.GetTranslatedMessage("DORBEFEN_QCTest_ComplaintsComplaintType"),
                                                            Translation.GetTranslatedMessage("DORBEFEN_QCTest_ComplaintsBpCode"), 
                                                            Translation.GetTranslatedMessage("DORBEFEN_QCTest_ComplaintsStatus"),
                                                            Translation.GetTranslatedMessage("DORBEFEN_QCTest_ComplaintsItemCode"), 
                                                            Translation.GetTranslatedMessage("DORBEFEN_QCTest_ComplaintsRevisionCode")
                                                        };
                    // Even a single matching complaint is shown in the selector rather than opened
                    // directly.
                    DataSelectorForm.AutoCallWhenOneResult = false;
                    // The selector is opened for this form's unique ID and type, with
                    // DORBEFEN_OpenComplaint as the identifier it is given.
                    DataSelectorForm.OpenForm(uid, menuEvent.CurrentForm.TypeEx, "DORBEFEN_OpenComplaint");


                }
                finally
                {
                    // The data source objects are released in the reverse of the order they were
                    // taken, including when the method returns early from inside the try block.
                    Memory.ReleaseComObject(activeDbDataSource);
                    Memory.ReleaseComObject(dataSource);
                    Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }
    }
}
