/*
 * Handles context-menu clicks for the quality control test document type. Before a click, only the
 * "RecMultiTR" entry is acted on: it opens the multiple test results manager and then removes that
 * entry again. After a click, a series of independent checks on the menu UID routes to one of
 * several actions. These include cloning, adding or deleting matrix rows, activities, the activity
 * and material reports, opening and closing remarks, business partner relations for two matrices,
 * and complaints. Most actions create an empty quality control test bean, load it from the current
 * form, and copy values into static properties of the target form before dispatching and loading
 * that form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Forms.Custom.ActivityReport;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.Tools.MultipleTestResults;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.API.Documents.QualityControl.Complaint;
using CylaLia.ProcessForce.UI.Forms.Custom.OpeningAndClosingRemarks;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    /// <summary>
    /// The attribute receives the same constant that CreateActivity and OpenActivityReport pass as
    /// the document type.
    /// </summary>
    [EnableEvent(DocumentTypeName)]
    class QualityControlTestContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public const string DocumentTypeName = "DORBEFEN_QCTest";

        /// <summary>
        /// Only the "RecMultiTR" menu UID is handled here; every other UID falls through with no
        /// effect.
        /// </summary>
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "RecMultiTR")
            {
                Form parentForm = menuEvent.CurrentForm;
                try
                {
                    // The manager is given the parent form's UniqueID, not the form object.
                    MultipleTestResultsManager manager = new MultipleTestResultsManager();

                    manager.Display(parentForm.UniqueID);
                }
                catch (Exception ex)
                {
                    // A display failure is reported as a short warning on the status bar and is
                    // not rethrown, so the finally block still runs.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                }
                finally
                {
                    // After each click, whether display succeeded or failed, the "RecMultiTR"
                    // entry is removed from the submenus of menu "1280". Any error there is
                    // swallowed so that parentForm is still released.
                    try
                    {
                        var item = ConnectionHolder.Application.Menus.Item("1280");
                        var menuItems = item.SubMenus;
                        try
                        {
                            // The Exists check keeps RemoveEx from being called for an entry that
                            // is already gone.
                            if (menuItems.Exists("RecMultiTR"))
                            {
                                menuItems.RemoveEx("RecMultiTR");
                            }
                        }
                        finally
                        {
                            // The submenu collection and menu item COM references are released
                            // even when the removal throws.
                            Memory.ReleaseComObject(menuItems);
                            Memory.ReleaseComObject(item);
                        }
                    }
                    catch (Exception)
                    {
                    }

                    Memory.ReleaseComObject(parentForm);
                }

            }
        }

        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {

            // parentForm is used only by the business partner relations branch; the other branches
            // read menuEvent.CurrentForm directly.
            Form parentForm = menuEvent.CurrentForm;

            // These checks are separate if statements, not an else chain, so every one is
            // evaluated on each click.
            if (menuEvent.MenuUID == "DORBEFEN_CQTCloneMenu")
            {
                 QualityControlTest2.DuplicateDocument(menuEvent.CurrentForm);
            }

            // The event type is computed again for the Delete case. Each branch passes a freshly
            // created, unloaded quality control test bean and then disposes the context menu.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.New)
            {
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest) as IQualityControlTest2);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest) as IQualityControlTest2);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }

            if (menuEvent.MenuUID.Equals("DORBEFEN_MORAddActVty"))
            {
                this.CreateActivity(menuEvent.CurrentForm);
            }
            if (menuEvent.MenuUID.Equals("DORBEFEN_MORActRpt"))
            {
                this.OpenActivityReport(menuEvent.CurrentForm);
            }
            if (menuEvent.MenuUID.Equals("DORBEFEN_CQTMtRpt"))
            {
                this.OpenMaterialReport(menuEvent.CurrentForm);
            }
            if (menuEvent.MenuUID.Equals("DORBEFEN_OpClRemarks"))
            {
                this.OpeningAndClosingRemarks(menuEvent.CurrentForm);
            }
            // Only UIDs that mention the test result matrix or the item property matrix and also
            // start with the business partner relations prefix open the relations model.
            if (menuEvent.MenuUID.Contains("QctTsRMtx") || menuEvent.MenuUID.Contains("QctIPrMtx"))
            {
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_BusinessPartnerRel"))
                {
                    IQualityControlTest2 doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest) as IQualityControlTest2;
                    (doc as UIUDOBean).LoadFromForm(parentForm);
                    var selectedRow = BusinessPartnerRelationsForm.GetRowNumberMenuEvent(menuEvent);
                    if (selectedRow == 0) { return; }
                    BusinessPartnerRelationsThirdLevelModel<IQualityControlTest2, IBusinessPartnerRelationsThridLevel> businessPartnerRelations = null;
                    if (menuEvent.MenuUID.Contains("QctTsRMtx"))
                    {
                        // The current line must be set before U_LineNum is read, because the model
                        // is keyed to that line's number.
                        doc.TestResults.SetCurrentLine(selectedRow - 1);
                        businessPartnerRelations = new BusinessPartnerRelationsThirdLevelModel<IQualityControlTest2, IBusinessPartnerRelationsThridLevel>(
                        menuEvent.CurrentForm, ObjectTypes.QualityControlTest, doc.TestResultBusinessPartnerRelations, doc.TestResults.U_LineNum);
                        // Test results initialize the model with "DORBEFEN_QCT11"; item properties
                        // use "DORBEFEN_QCT10".
                        businessPartnerRelations.Initialize(new List<string> { "DORBEFEN_QCT11" }, null);
                    }
                    else
                    {
                        doc.ItemProperties.SetCurrentLine(selectedRow - 1);
                        businessPartnerRelations = new BusinessPartnerRelationsThirdLevelModel<IQualityControlTest2, IBusinessPartnerRelationsThridLevel>(
                        menuEvent.CurrentForm, ObjectTypes.QualityControlTest, doc.ItemPropertyBusinessPartnerRelations, doc.ItemProperties.U_LineNum);
                        businessPartnerRelations.Initialize(new List<string> { "DORBEFEN_QCT10" }, null);
                    }
                    // The model is stored in FormDataHolder under the form's UniqueID and the key
                    // "manager", overwriting any earlier model for that form.
                    FormDataHolder.SetResource(menuEvent.CurrentForm.UniqueID, "manager", businessPartnerRelations);

                }
            }

            if (menuEvent.MenuUID.Equals("DORBEFEN_QC_CreateComplaint"))
            {
                CreateComplaint(menuEvent);
            }

            if(menuEvent.MenuUID.Equals("DORBEFEN_QC_OpenComplaint"))
            {
                OpenExistingComplaint(menuEvent);
            }
        }
        /// <summary>
        /// Passes the document's DocNum and DocEntry as strings, plus item and business partner
        /// codes, to the activity assigner under DocumentTypeName.
        /// </summary>
        private void CreateActivity(Form form)
        {
            IQualityControlTest2 testQualityControlTest = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
            (testQualityControlTest as UIUDOBean).LoadFromForm(form);
            CylaLia.ProcessForce.UI.Events.SAP.Activity.AcctivityAssigner.AssignActivity(DocumentTypeName,
                testQualityControlTest.DocNum.ToString()
                , testQualityControlTest.DocEntry.ToString()
                , testQualityControlTest.U_ItemCode, testQualityControlTest.U_BpCode);
        }
        private void OpenActivityReport(Form form)
        {
            // The static DocType and DocEntry are assigned before LoadForm, so they hold this
            // document's values when the report form is loaded.
            ActivityReportForm.DocType = DocumentTypeName;
            IQualityControlTest2 testQualityControlTest = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
            (testQualityControlTest as UIUDOBean).LoadFromForm(form);
            ActivityReportForm.DocEntry = testQualityControlTest.DocEntry.ToString();
            CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(
                ActivityReportForm.FormName)
                .LoadForm();
        }
        private void OpenMaterialReport(Form form)
        {
            IQualityControlTest2 testQualityControlTest = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
            (testQualityControlTest as UIUDOBean).LoadFromForm(form);
            // Unlike the activity report, the material report receives DocEntry as a number rather
            // than a string.
            CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.MaterialReport.MaterialReportForm.DocEntry
                = testQualityControlTest.DocEntry;
            CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(
                CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.MaterialReport.MaterialReportForm.FormName)
                .LoadForm();
        }

        /// <summary>
        /// Hands the header, footer and parent UID to the remarks form. It then records the opened
        /// child's UniqueID in the parent's "ChildUID" user data source.
        /// </summary>
        private void OpeningAndClosingRemarks(Form form)
        {
            IQualityControlTest2 testQualityControlTest = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
            (testQualityControlTest as UIUDOBean).LoadFromForm(form);
           
            OpeningAndClosingRemarksForm.ParentFormUID = form.UniqueID;
            OpeningAndClosingRemarksForm.Header = testQualityControlTest.U_Header;
            OpeningAndClosingRemarksForm.Footer = testQualityControlTest.U_Footer;
            var child = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch(OpeningAndClosingRemarksForm.FormName).LoadForm();

            try
            {
                // If adding the data source throws, for example because an earlier call already
                // created it, the error is ignored and the Item lookup below writes to the
                // existing one.
                form.DataSources.UserDataSources.Add("ChildUID", BoDataType.dt_SHORT_TEXT, 120);
            }
            catch (Exception) { }
            form.DataSources.UserDataSources.Item("ChildUID").Value = child.UniqueID;

        }
        /// <summary>
        /// Opens a new complaint form prefilled from this test. It runs only when the test form is
        /// in OK mode; any other mode returns without doing anything.
        /// </summary>
        private void CreateComplaint(PMenuEvent menuEvent)
        {
            var form = menuEvent.CurrentForm;
            if (form.Mode != BoFormMode.fm_OK_MODE) return;
            try
            {
                Form newForm = null;
                try
                {
                    // The complaint form is loaded and frozen first, so the bean can be loaded
                    // from it and filled before anything is redrawn.
                    newForm = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_CPL").LoadForm();
                    newForm.Freeze(true);
                    var currentBean = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlComplaint) as IComplaint;
                    var sourceBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest) as IQualityControlTest2;
                    (currentBean as UIUDOBean).LoadFromForm(newForm);
                    (sourceBean as UIUDOBean).LoadFromForm(form);
                    currentBean.U_ItemCode = sourceBean.U_ItemCode;
                    currentBean.DS_ItemName = sourceBean.U_ItemName;
                    currentBean.U_RevCode = sourceBean.U_RevCode;
                    currentBean.U_WhsCode = sourceBean.U_WhsCode;
                    currentBean.U_PrjCode = sourceBean.U_PrjCode;
                    // The creation date comes from ConnectionHolder.GetCompanyDate; status "CR"
                    // and type "C" are fixed for every complaint made here.
                    currentBean.U_Created = ConnectionHolder.GetCompanyDate("");
                    currentBean.U_Status = "CR";
                    currentBean.U_ComplaintType = "C";
                    currentBean.U_BpCode = sourceBean.U_BpCode;
                    // Transaction type "MN" is mapped to "MO"; any other value, such as "PO", is
                    // copied as is.
                    currentBean.U_TransType = sourceBean.U_TransType == "MN" ? "MO" : sourceBean.U_TransType;
                    currentBean.U_DocNo = sourceBean.U_MnfOrder.ToString();
                    // U_QualityTest "Y" and U_QcTest holding this test's DocEntry are the two
                    // fields OpenExistingComplaint filters on.
                    currentBean.U_QualityTest = "Y";
                    currentBean.U_QcTest = sourceBean.DocEntry.ToString();
                    // Only non-blank batch values are copied. Each value is set on the complaint's
                    // current batch line and then Add is called, so three test lines with one
                    // blank batch produce two complaint lines.
                    for (int i = 0; i < sourceBean.Batches.Count; i++)
                    {
                        sourceBean.Batches.SetCurrentLine(i);
                        if (!string.IsNullOrWhiteSpace(sourceBean.Batches.U_Batch))
                        {
                            currentBean.Batches.U_Batch = sourceBean.Batches.U_Batch;
                            currentBean.Batches.Add();
                        }
                    }
                    for (int i = 0; i < sourceBean.SerialNumbers.Count; i++)
                    {
                        sourceBean.SerialNumbers.SetCurrentLine(i);
                        // Serial number lines with U_SysNumber 0 are skipped, in the same way as
                        // blank batches.
                        if (sourceBean.SerialNumbers.U_SysNumber!=0)
                        {
                            currentBean.SerialNumbers.U_SysNumber = sourceBean.SerialNumbers.U_SysNumber;
                            currentBean.SerialNumbers.Add();
                        }
                    }

                    // The default series is set after all fields, then the bean is pushed into the
                    // new form.
                    currentBean.SetDefaultSeries();
                    (currentBean as UIUDOBean).LoadToFormAfterLoad(newForm);
                }
                finally
                {
                    // newForm stays null when dispatch or LoadForm throws; otherwise it is
                    // unfrozen even when filling fails.
                    if (newForm != null)
                        newForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one while unfreezing, is registered and displayed instead
                // of being propagated to the menu event.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Lists the complaints linked to this test in a data selector form. It works only in OK
        /// mode and needs a non-empty item code and an integer DocEntry.
        /// </summary>
        private void OpenExistingComplaint(PMenuEvent menuEvent)
        {
            var form = menuEvent.CurrentForm;
            try
            {
                // The mode check sits inside the try, so a failure while reading the form is also
                // reported through the exception handler.
                if (form.Mode != BoFormMode.fm_OK_MODE) return;

                var ds = form.DataSources;
                var dbds = ds.DBDataSources;
                var dbd = dbds.Item("@DORBEFEN_OQCT");
                try
                {
                    // Values are read from row 0 of the header data source "@DORBEFEN_OQCT" and
                    // trimmed.
                    string itemCode = dbd.GetValue("U_ItemCode", 0).Trim();
                    string docEntry = dbd.GetValue("DocEntry", 0).Trim();
                    // These early returns still run the finally block, so the data source
                    // references are released on every path.
                    if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(docEntry)) { return; }
                    int docEntryNumber;
                    if (!int.TryParse(docEntry, out docEntryNumber)) { return; }
                    string parentFormId = form.UniqueID;
                    DataSelectorForm.FormUid = parentFormId;
                    // Single quotes in the item code are doubled, so "A'B" becomes "A''B".
                    // DocEntry is inserted as the parsed integer, never as raw text.
                    DataSelectorForm.DataTable = string.Format("Select \"DocEntry\", \"DocNum\", \"Series\", \"U_ComplaintNo\", \"U_ComplaintType\", \"U_BpCode\", \"U_Status\", \"U_ItemCode\", \"U_RevCode\" from \"@DORBEFEN_OCPL\" where \"U_QualityTest\"='Y' and \"U_ItemCode\"=N'{0}' and \"U_QcTest\"={1}", itemCode.Replace("'", "''"), docEntryNumber);
                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_QCTest_ComplaintsDataSelector_Title");
                    // Nine visibility flags and nine captions line up one-to-one with the nine
                    // selected columns.
                    DataSelectorForm.GridVisibles = new bool[] { true, true, true, true, true, true, true, true, true };
                    DataSelectorForm.GridCaptions = new string[] { 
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
                    DataSelectorForm.AutoCallWhenOneResult = false;
                    // The selector is opened for the parent form's UID and type with the
                    // identifier "DORBEFEN_OpenComplaint".
                    DataSelectorForm.OpenForm(parentFormId, menuEvent.CurrentForm.TypeEx, "DORBEFEN_OpenComplaint");
                }
                finally
                {
                    // References are released in the reverse order of acquisition: the data
                    // source, then its collection, then the form's data sources.
                    Memory.ReleaseComObject(dbd);
                    Memory.ReleaseComObject(dbds);
                    Memory.ReleaseComObject(ds);
                }

            }
            catch (Exception ex)
            {
                // Errors are registered and displayed rather than rethrown, matching
                // CreateComplaint.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

    }
}
