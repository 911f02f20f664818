/*
 * Builds the right-click menu of the quality control test form and decides which entries it shows.
 * The constructor registers the fixed entries, each with a predicate on the form's state.
 * OnRightClickBefore then lets the manager prepare, adds matrix-specific entries, and closes with
 * FinalInitializeMenu. When the configuration enables it, CreateMatrixContekstMenu reads the
 * clicked test or item property line from a UDO loaded from the form. It then adds the multiple
 * test results entry and stores the line's data under the form's unique ID. Static helpers run
 * one-field queries against the property master tables and the configuration table.
 */
using System;

using CylaLia.Core.UI.Events.Helpers;
using CylaLia.Core.UI.Events.ContextMenu;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.Tools.MultipleTestResults;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    /// <summary>
    /// The attribute carries the same form type string that OnRightClickBefore compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_QCTest")]
    class QualityControlTestContextMenuInitializer : ApplicationRightClickEvent
    {
        public QualityControlTestContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
            // Each entry pairs a menu ID with a text key, a predicate called with the form, and a
            // number passed as the last Add argument that sets its position. The complaint entries
            // use 51 and 52 and name ComplaintsSubMenu as their parent.
            _contextMenuManager.Add(new ContextMenuItem(AddActivity, "DORBEFEN_NewActivity", ContextMenuType.String,
                ContextMenuItemType.Static, CanAddActivity), 1);
            _contextMenuManager.Add(new ContextMenuItem(ActivityReport, "DORBEFEN_RelatedActivities", ContextMenuType.String,
                ContextMenuItemType.Static, IsActivityReportEnabled), 2);
            // TransactionReport serves as both ID and text and shares the activity report
            // predicate, so both report entries appear together.
            _contextMenuManager.Add(new ContextMenuItem(TransactionReport, TransactionReport, ContextMenuType.String,
                ContextMenuItemType.Static, IsActivityReportEnabled), 3);
            // The predicate built by GetDelegateIsFormMode admits only OK mode, so a test can be
            // duplicated only when it is saved and unchanged.
            _contextMenuManager.Add(new ContextMenuItem(CloneMenu, "DORBEFEN_Duplicate", ContextMenuType.String,
                ContextMenuItemType.Static, ContextMenuItem.GetDelegateIsFormMode(new BoFormMode[] { BoFormMode.fm_OK_MODE})), 4);
            _contextMenuManager.Add(new ContextMenuItem(ComplaintsSubMenu, ComplaintsSubMenu, ContextMenuType.SubMenu,
                ContextMenuItemType.Static, AlwaysTrue), 5);
            _contextMenuManager.Add(new ContextMenuItem(CreateComplaint, "DORBEFEN_CreateComplaint", ContextMenuType.String,
                ContextMenuItemType.Static, CanCreateComplaint, parentMenuId: ComplaintsSubMenu), 51);
            _contextMenuManager.Add(new ContextMenuItem(OpenComplaint, "DORBEFEN_OpenExistingComplaint", ContextMenuType.String,
                ContextMenuItemType.Static, CanOpenComplaint, parentMenuId: ComplaintsSubMenu), 52);
            // The separator uses the same predicate as the remarks entry below it, so it shows and
            // hides with that entry.
            _contextMenuManager.Add(new ContextMenuItem("", "", ContextMenuType.Separator,
                ContextMenuItemType.Static, CanShowOpeningAndClosingRemarks), 6);
            _contextMenuManager.Add(new ContextMenuItem(OpeningAndClosingRemarks, "DORBEFEN_OpnAndClsRemarks", ContextMenuType.String,
                ContextMenuItemType.Static, CanShowOpeningAndClosingRemarks), 7);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Right clicks on other form types pass through untouched.
            if (formTypeEx == "DORBEFEN_QCTest")
            {
                // This must run before any matrix or dynamic entries are added, and
                // FinalInitializeMenu must run last, after all of them.
                _contextMenuManager.BeforeRightClickEx(eventInfo.CurrentForm, eventInfo);
                // A failure while building matrix menus is swallowed so the partner relations,
                // multiple results and final steps still run.
                try
                {
                    if (eventInfo.ItemUID == "QctTsRMtx" || eventInfo.ItemUID == "QctDefMtx" ||
                        eventInfo.ItemUID == "QctBnMtx" || eventInfo.ItemUID == "QctSnMtx" ||
                        eventInfo.ItemUID == "QctRscMtx" || eventInfo.ItemUID == "QctItmMtx" ||
                        eventInfo.ItemUID == "QctAttMtx" || eventInfo.ItemUID == "QctIPrMtx")
                    {
                        // The shared matrix collection is built lazily on the first right click on
                        // one of these matrices and reused afterwards.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }
                        MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                    }
                }
                catch (Exception) { }
                // Partner relations entries are offered only on the test results and item
                // properties matrices, and never in view or find mode.
                if(eventInfo.ItemUID == "QctTsRMtx" || eventInfo.ItemUID == "QctIPrMtx")
                {
                    if (eventInfo.CurrentForm.Mode != BoFormMode.fm_VIEW_MODE &&
                       eventInfo.CurrentForm.Mode != BoFormMode.fm_FIND_MODE)

                        BusinessPartnerRelationsForm.InitContextMenu("DORBEFEN_QCTest", eventInfo.ItemUID, _contextMenuManager.CreationManager,
                            eventInfo.Row);
                }
                // The configuration table is queried on every right click, so a change to the
                // setting takes effect without reopening the form.
                if (IsMultipleTestResultsEnabled())
                {
                    CreateMatrixContekstMenu(ref eventInfo);
                }

                _contextMenuManager.FinalInitializeMenu(eventInfo.CurrentForm);
            }
        }
        private void CreateMatrixContekstMenu(ref PContextMenuInfo eventInfo)
        {
            var form = eventInfo.CurrentForm;
            var dataSources = form.DataSources;
            var DBDSources = dataSources.DBDataSources;
            var oACT = DBDSources.Item("@DORBEFEN_OQCT");
            var QCT1 = DBDSources.Item("@DORBEFEN_QCT1");
            var QCT8 = DBDSources.Item("@DORBEFEN_QCT8");

            try
            {
                // Row -1 or 0 is not a data line, so no entry is added. The finally block still
                // releases the COM objects.
                if (eventInfo.Row == -1 || eventInfo.Row == 0)
                {
                    return;
                }
                int rowNo = eventInfo.Row - 1;
                // The line index must be inside the data source bound to the clicked matrix: QCT1
                // for test results, QCT8 for item properties.
                if ((eventInfo.ItemUID == "QctTsRMtx" && rowNo < QCT1.Size) || (eventInfo.ItemUID == "QctIPrMtx" && rowNo < QCT8.Size))
                {
                    // The entry is offered only for a saved document, in OK or update mode.
                    if ((form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE))
                    {
                        try
                        {
                            // The UDO is filled from the form, so the values read below are the
                            // ones currently on screen, including unsaved edits in update mode.
                            var udoObject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest_Test2);
                            var udo = udoObject as IQualityControlTest2;
                            (udo as UIUDOBean).LoadFromForm(form);
                            int testLineNo = 0;
                            string testType = "";
                            string propertyCode = "";
                            ConditionType expression = ConditionType.Equal;
                            double rangeValueFrom = 0;
                            double rangeValueTo = 0;
                            string referenceCode = "";
                            // The inspector comes from the document header and applies to either
                            // matrix.
                            string inspectorCode = udo.U_InsCode;
                            string unitOfMeasure = "";
                            string propertyName = "";
                            // Test result lines are tagged "T" and take their unit of measure from
                            // the line itself. Item property lines are tagged "I" and take it from
                            // the property master.
                            if (eventInfo.ItemUID == "QctTsRMtx")
                            {
                                udo.TestResults.SetCurrentLine(rowNo);
                                // A line without a property code gets no entry; the return still
                                // passes through the finally block.
                                if (string.IsNullOrEmpty(udo.TestResults.U_PrpCode))
                                {
                                    return;
                                }
                                testLineNo = udo.TestResults.U_LineNum;
                                testType = "T";
                                propertyCode = udo.TestResults.U_PrpCode;
                                expression = udo.TestResults.U_Expression;
                                rangeValueFrom = udo.TestResults.U_RangeValueFrom;
                                rangeValueTo = udo.TestResults.U_RangeValueTo;
                                referenceCode = udo.TestResults.U_RefCode;
                                unitOfMeasure = udo.TestResults.U_UnitOfMeasure;
                                propertyName = GetTestPropertyName(propertyCode);
                            }
                            else
                            {
                                udo.ItemProperties.SetCurrentLine(rowNo);
                                if (string.IsNullOrEmpty(udo.ItemProperties.U_PrpCode))
                                {
                                    return;
                                }
                                testLineNo = udo.ItemProperties.U_LineNum;
                                testType = "I";
                                propertyCode = udo.ItemProperties.U_PrpCode;
                                expression = udo.ItemProperties.U_Expression;
                                rangeValueFrom = udo.ItemProperties.U_RangeValueFrom;
                                rangeValueTo = udo.ItemProperties.U_RangeValueTo;
                                referenceCode = udo.ItemProperties.U_RefCode;
                                unitOfMeasure = GetItemPropertyUoM(propertyCode);
                                propertyName = GetItemPropertyName(propertyCode);
                            }

                            // The menu is added only after the line has passed every check above,
                            // so it never appears for an empty or out-of-range line.
                            _contextMenuManager.CreationManager.AddNewMenu("RecMultiTR", "DORBEFEN_QualityControlTest_RecordMultipleTestResults", CylaLia.Core.UI.Menu.ContextMenuManagerCreation.MenuType.SAPmenu);

                            // Everything the multiple results entry needs is gathered here,
                            // including the loaded UDO and the form's unique ID. It is stored
                            // under that form ID and "RecMultiTR", the same ID the menu was added
                            // with.
                            var qualityControlTestData = new QualityControlTestData();
                            qualityControlTestData.EventRowNo = rowNo;
                            qualityControlTestData.Udo = (IQualityControlTest2)udo;
                            qualityControlTestData.QualityControlTestFormId = form.UniqueID;
                            qualityControlTestData.TestLineNo = testLineNo;
                            qualityControlTestData.TestType = testType;
                            qualityControlTestData.PropertyCode = propertyCode;
                            qualityControlTestData.Expression = expression;
                            qualityControlTestData.RangeValueFrom = rangeValueFrom;
                            qualityControlTestData.RangeValueTo = rangeValueTo;
                            qualityControlTestData.ReferenceCode = referenceCode;
                            qualityControlTestData.InspectorCode = inspectorCode;
                            qualityControlTestData.UnitOfMeasure = unitOfMeasure;
                            qualityControlTestData.PropertyName = propertyName;
                            FormDataHolder.SetResource(form.UniqueID, "RecMultiTR", qualityControlTestData);
                        }
                        catch (Exception) { return; }
                    }
                }
            }
            finally
            {
                // Releases the COM wrappers in reverse order of acquisition, down to the form
                // obtained from eventInfo.
                Memory.ReleaseComObject(QCT8);
                Memory.ReleaseComObject(QCT1);
                Memory.ReleaseComObject(oACT);
                Memory.ReleaseComObject(DBDSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(form);

            }
        }

        internal static string GetTestPropertyName(string prpCode)
        {
            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OTPR";
            queryManager.SetSimpleResultFields("U_TestPrpName");
            queryManager.SetSimpleWhereFields("U_TestPrpCode");
            using (var recResult = queryManager.ExecuteSimpleParameters(string.Empty ,prpCode))
            {
                if (recResult.RecordCount == 0)
                {
                    return "";
                }
                return recResult.Fields.Item("U_TestPrpName").Value;
            }
        }
        internal static string GetItemPropertyName(string prpCode)
        {
            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OIPR";
            queryManager.SetSimpleResultFields("U_PrpName");
            queryManager.SetSimpleWhereFields("U_PrpCode");
            using (var recResult = queryManager.ExecuteSimpleParameters(string.Empty, prpCode))
            {
                if (recResult.RecordCount == 0)
                {
                    return "";
                }
                return recResult.Fields.Item("U_PrpName").Value;
            }
        }
        /// <summary>
        /// Returns the unit of measure stored for an item property, or an empty string for an
        /// unknown code.
        /// </summary>
        internal static string GetItemPropertyUoM(string prpCode)
        {
            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OIPR";
            queryManager.SetSimpleResultFields("U_UoM");
            queryManager.SetSimpleWhereFields("U_PrpCode");
            using (var recResult = queryManager.ExecuteSimpleParameters(string.Empty, prpCode))
            {
                if (recResult.RecordCount == 0)
                {
                    return "";
                }
                return recResult.Fields.Item("U_UoM").Value;
            }
        }

        /// <summary>
        /// Completes the pair started in OnRightClickBefore by handing the form back to the manager
        /// once the menu has been shown.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            _contextMenuManager.AfterRightClickEx(eventInfo.CurrentForm);
        }

        /// <summary>
        /// Like the two predicates below it, this returns true in OK, update and view mode and
        /// false in any other mode, such as add or find.
        /// </summary>
        private bool IsActivityReportEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE ||
                form.Mode == BoFormMode.fm_VIEW_MODE)
            {
                return true;
            }
            return false;
        }
        private bool CanAddActivity(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE ||
                form.Mode == BoFormMode.fm_VIEW_MODE)
            {
                return true;
            }
            return false;
        }
        private bool CanShowOpeningAndClosingRemarks(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE ||
                form.Mode == BoFormMode.fm_VIEW_MODE)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns true only when the configuration field holds exactly "Y". No configuration row,
        /// an empty value, or any other text such as "y" or "N" gives false.
        /// </summary>
        internal static bool IsMultipleTestResultsEnabled()
        {
            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_CONFIG";
            queryManager.SetSimpleResultFields("U_EnableMultiTestRes");
            using (var recResult = queryManager.ExecuteSimpleParameters(string.Empty))
            {
                if (recResult.RecordCount == 0)
                {
                    return false;
                }
                string field = recResult.Fields.Item("U_EnableMultiTestRes").Value.ToString();
                if(string.IsNullOrEmpty(field)) { return false; }
                return field == "Y";
            }
        }
        /// <summary>
        /// Keeps the complaints submenu always present; its two children decide on their own
        /// whether they show.
        /// </summary>
        private bool AlwaysTrue(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return true;
        }

        private bool CanCreateComplaint(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode != BoFormMode.fm_OK_MODE)
            {
                return false;
            }
            var dataSources = form.DataSources;
            var DBDSources = dataSources.DBDataSources;
            var oACT = DBDSources.Item("@DORBEFEN_OQCT");
            try
            {
                var status = oACT.GetValue("U_Status", 0).Trim();
                if (status != "ST" &&
                    status != "FI" &&
                    status != "CL" &&
                    status != "RL" &&
                    status != "SC")
                {
                    return false;
                }
                if (string.IsNullOrEmpty(oACT.GetValue("U_ItemCode", 0).Trim()))
                {
                    return false;
                }
                if (string.IsNullOrEmpty(oACT.GetValue("U_RevCode", 0).Trim()))
                {
                    return false;
                }
                return true;
            }
            finally
            {
                Memory.ReleaseComObject(oACT);
                Memory.ReleaseComObject(DBDSources);
                Memory.ReleaseComObject(dataSources);
            }
        }
        /// <summary>
        /// Opening a complaint needs OK mode and one of four status codes, excluding "SC" which
        /// creation accepts; the item and revision codes are not checked.
        /// </summary>
        private bool CanOpenComplaint(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode != BoFormMode.fm_OK_MODE)
            {
                return false;
            }
            var dataSources = form.DataSources;
            var DBDSources = dataSources.DBDataSources;
            var oACT = DBDSources.Item("@DORBEFEN_OQCT");
            try
            {
                var status = oACT.GetValue("U_Status", 0).Trim();
                if (status != "ST" &&
                    status != "FI" &&
                    status != "CL" &&
                    status != "RL")
                {
                    return false;
                }
            }
            finally
            {
                Memory.ReleaseComObject(oACT);
                Memory.ReleaseComObject(DBDSources);
                Memory.ReleaseComObject(dataSources);
            }
            // Reached only when the status check passes, after the COM objects have been released
            // in the finally block.
            return true;
        }
    }
}
