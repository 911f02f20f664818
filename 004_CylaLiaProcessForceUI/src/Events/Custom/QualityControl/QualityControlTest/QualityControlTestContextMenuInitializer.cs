/*
 * Builds the right-click menu for the quality control test form. The constructor registers a fixed
 * set of items in a ContextMenuManager, each with a predicate that is evaluated against the
 * current form. On each right-click the before-handler runs in a set order: it lets the manager
 * prepare, adds menus for specific matrices, and optionally adds a "record multiple test results"
 * entry. That entry also stores a QualityControlTestData snapshot in FormDataHolder under the
 * form's unique id and "RecMultiTR". The manager then finalizes the menu, and the after-handler
 * hands the form back to the same manager.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using System;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_QCTest")]
    partial class QualityControlTestContextMenuInitializer : CylaLia.Core.UI.Events.ApplicationRightClickEvent
    {
        /// <summary>
        /// Created once per instance in the constructor and reused on every right-click, so the
        /// static item list is not rebuilt per click; its CreationManager is also where dynamic
        /// matrix menus get added.
        /// </summary>
        private ContextMenuManager _contextMenuManager;
        public QualityControlTestContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
            // Each item passes a predicate with the signature (form, ref udo, eventInfo), which
            // the manager consults per right-click; sortOrder fixes the position among the static
            // items.
            _contextMenuManager.Add(new ContextMenuItem(AddActivity, "DORBEFEN_NewActivity", ContextMenuType.String, ContextMenuItemType.Static, CanAddActivity), sortOrder: 1);
            _contextMenuManager.Add(new ContextMenuItem(ActivityReport, "DORBEFEN_RelatedActivities", ContextMenuType.String, ContextMenuItemType.Static, IsActivityReportEnabled), sortOrder: 2);
            // Shares the related-activities predicate, so both reports follow the same form modes.
            _contextMenuManager.Add(new ContextMenuItem(TransactionReport, TransactionReport, ContextMenuType.String, ContextMenuItemType.Static, IsActivityReportEnabled), sortOrder: 3);
            // The duplicate entry uses a library-built predicate that holds only in OK mode, so it
            // is offered only when a record is displayed with no pending edits.
            _contextMenuManager.Add(new ContextMenuItem(CloneMenu, "DORBEFEN_Duplicate", ContextMenuType.String, ContextMenuItemType.Static, ContextMenuItem.GetDelegateIsFormMode(SAPbouiCOM.BoFormMode.fm_OK_MODE)), sortOrder: 4);
            // The complaints submenu always applies; the two items that follow pass
            // ComplaintsSubMenu as their parent, which nests them under it.
            _contextMenuManager.Add(new ContextMenuItem(ComplaintsSubMenu, ComplaintsSubMenu, ContextMenuType.SubMenu, ContextMenuItemType.Static, AlwaysTrue), sortOrder: 5);
            _contextMenuManager.Add(new ContextMenuItem(CreateComplaint, "DORBEFEN_CreateComplaint", ContextMenuType.String, ContextMenuItemType.Static, CanCreateComplaint, ComplaintsSubMenu), sortOrder: 51);
            _contextMenuManager.Add(new ContextMenuItem(OpenComplaint, "DORBEFEN_OpenExistingComplaint", ContextMenuType.String, ContextMenuItemType.Static, CanOpenComplaint, ComplaintsSubMenu), sortOrder: 52);
            // The separator uses empty ids and the same predicate as the remarks item, so it
            // appears exactly when that item does.
            _contextMenuManager.Add(new ContextMenuItem("", "", ContextMenuType.Separator, ContextMenuItemType.Static, CanShowOpeningAndClosingRemarks), sortOrder: 6);
            _contextMenuManager.Add(new ContextMenuItem(OpeningAndClosingRemarks, "DORBEFEN_OpnAndClsRemarks", ContextMenuType.String, ContextMenuItemType.Static, CanShowOpeningAndClosingRemarks), sortOrder: 7);
        }

        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Right-clicks on any other form type are ignored entirely, including
            // FinalInitializeMenu.
            if (formTypeEx == "DORBEFEN_QCTest")
            {
                // The static items are prepared first; every dynamic addition below must happen
                // before FinalInitializeMenu, which closes the sequence.
                _contextMenuManager.BeforeRightClickEx(eventInfo.CurrentForm, eventInfo);

                #region Matrix context manu

                // Failures while building the generic matrix menus are swallowed, so the relation,
                // multiple-results and final steps still run.
                try
                {
                    if (eventInfo.ItemUID == "QctTsRMtx" || eventInfo.ItemUID == "QctDefMtx" ||
                        eventInfo.ItemUID == "QctBnMtx" || eventInfo.ItemUID == "QctSnMtx" ||
                        eventInfo.ItemUID == "QctRscMtx" || eventInfo.ItemUID == "QctItmMtx" ||
                        eventInfo.ItemUID == "QctAttMtx" || eventInfo.ItemUID == "QctIPrMtx")
                    {
                        // The collection flag is static on MatrixContextMenuManager, so
                        // initialization runs once, on the first right-click on any listed matrix.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }

                        MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                    }
                }
                catch
                {
                }

                // Business partner relation entries apply only to the test results and item
                // properties matrices, and only while the form is editable (neither view nor find
                // mode).
                if (eventInfo.ItemUID == "QctTsRMtx" || eventInfo.ItemUID == "QctIPrMtx")
                {
                    if (eventInfo.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE && eventInfo.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                    {
                        Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.InitContextMenu("DORBEFEN_QCTest", eventInfo.ItemUID, _contextMenuManager.CreationManager, eventInfo.Row);
                    }
                }

                // Runs a configuration query on every right-click on this form, whatever item was
                // clicked; CreateMatrixContekstMenu filters by item and row itself.
                if (IsMultipleTestResultsEnabled())
                    CreateMatrixContekstMenu(ref eventInfo);
                #endregion Matrix context manu
                _contextMenuManager.FinalInitializeMenu(eventInfo.CurrentForm);
            }
        }

        /// <summary>
        /// Adds the "RecMultiTR" entry for a filled test-result or item-property line, and stores
        /// that line's values for later retrieval by form id and menu id. The data source
        /// references are taken before the try, so the finally releases all six on every path,
        /// including early returns.
        /// </summary>
        private void CreateMatrixContekstMenu(ref PContextMenuInfo eventInfo)
        {
            var form = eventInfo.CurrentForm;
            var dbds = form.DataSources;
            var dbdss = dbds.DBDataSources;
            var udo = dbdss.Item("@DORBEFEN_OQCT");
            var testResults = dbdss.Item("@DORBEFEN_QCT1");
            var properties = dbdss.Item("@DORBEFEN_QCT8");
            try
            {
                // Row -1 or 0 means the click did not land on a data row.
                if (eventInfo.Row == -1 || eventInfo.Row == 0)
                    return;

                var lineNo = eventInfo.Row - 1;

                // Rejects rows past the data source's line count, for example a trailing row with
                // no backing line.
                if ((eventInfo.ItemUID == "QctTsRMtx" && lineNo < testResults.Size) || (eventInfo.ItemUID == "QctIPrMtx" && lineNo < properties.Size))
                {
                    // Only for a saved record, either unchanged (OK) or being edited (update).
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE
                        || form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    {
                        try
                        {
                            // The document object is filled from the form, so the values captured
                            // below are the form's current values rather than a fresh database
                            // read.
                            var udoFromForm = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.tQualityControlTest2) as API.Documents.QualityControl.Test.QualityControlTest2.IQualityControlTest2;
                            udoFromForm.LoadFromForm(form);
                            var testLineNo = 0;
                            var testType = "";
                            var prpCode = "";
                            API.Enumerators.ConditionType expression = API.Enumerators.ConditionType.Equal;
                            var rangeFrom = 0.0;
                            var rangeTo = 0.0;
                            var refCode = "";
                            var inspectorCode = udoFromForm.U_InsCode;

                            string uom = "";
                            string name = "";

                            // Test result lines carry their own unit of measure and take their
                            // name from the test property table. Item property lines take both
                            // name and unit from the item property table by code.
                            if (eventInfo.ItemUID == "QctTsRMtx")
                            {
                                udoFromForm.TestResults.SetCurrentLine(lineNo);
                                // A line without a property code returns without adding the menu.
                                if (string.IsNullOrEmpty(udoFromForm.TestResults.U_PrpCode))
                                    return;
                                testLineNo = udoFromForm.TestResults.U_LineNum;
                                // "T" versus "I" records which matrix the line came from.
                                testType = "T";
                                prpCode = udoFromForm.TestResults.U_PrpCode;
                                expression = udoFromForm.TestResults.U_Expression;
                                rangeFrom = udoFromForm.TestResults.U_RangeValueFrom;
                                rangeTo = udoFromForm.TestResults.U_RangeValueTo;
                                refCode = udoFromForm.TestResults.U_RefCode;
                                uom = udoFromForm.TestResults.U_UnitOfMeasure;
                                name = GetTestPropertyName(prpCode);
                            }
                            else
                            {
                                udoFromForm.ItemProperties.SetCurrentLine(lineNo);
                                if (string.IsNullOrEmpty(udoFromForm.ItemProperties.U_PrpCode))
                                    return;
                                testLineNo = udoFromForm.ItemProperties.U_LineNum;
                                testType = "I";
                                prpCode = udoFromForm.ItemProperties.U_PrpCode;
                                expression = udoFromForm.ItemProperties.U_Expression;
                                rangeFrom = udoFromForm.ItemProperties.U_RangeValueFrom;
                                rangeTo = udoFromForm.ItemProperties.U_RangeValueTo;
                                refCode = udoFromForm.ItemProperties.U_RefCode;
                                uom = GetItemPropertyUoM(prpCode);
                                name = GetItemPropertyName(prpCode);
                            }
                            // The menu id "RecMultiTR" matches the FormDataHolder key below, which
                            // ties the entry to its data.
                            _contextMenuManager.CreationManager.AddNewMenu("RecMultiTR", "DORBEFEN_QualityControlTest_RecordMultipleTestResults");
                            var qctd = new ProcessForce.Tools.MultipleTestResults.QualityControlTestData();
                            qctd.EventRowNo = lineNo;
                            qctd.Udo = udoFromForm;
                            qctd.QualityControlTestFormId = form.UniqueID;
                            qctd.TestLineNo = testLineNo;
                            qctd.TestType = testType;
                            qctd.PropertyCode = prpCode;
                            qctd.Expression = expression;
                            qctd.RangeValueFrom = rangeFrom;
                            qctd.RangeValueTo = rangeTo;
                            qctd.ReferenceCode = refCode;
                            qctd.InspectorCode = inspectorCode;
                            qctd.UnitOfMeasure = uom;
                            qctd.PropertyName = name;
                            // Each qualifying right-click overwrites the previous snapshot for
                            // this form, so only the most recently clicked line is kept.
                            CylaLia.Core.UI.Tools.FormDataHolder.SetResource(form.UniqueID, "RecMultiTR", qctd);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            finally
            {
                // The releases run in reverse order of acquisition, the form last.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(properties);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(testResults);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(udo);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbdss);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbds);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Looks up a test property's name by code; it returns "" when no row matches, and uses the
        /// first row if several match.
        /// </summary>
        internal static string GetTestPropertyName(string prpCode)
        {
            var qm = new CylaLia.Core.DI.Database.QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OTPR";
            qm.SetSimpleResultFields("U_TestPrpName");
            qm.SetSimpleWhereFields("U_TestPrpCode");
            using (var rs = qm.ExecuteSimpleParameters("", prpCode))
            {
                return rs.RecordCount == 0 ? "" : rs.Fields.Item("U_TestPrpName").Value;
            }
        }

        /// <summary>
        /// Item property name by code from the same table as GetItemPropertyUoM; it returns "" when
        /// nothing matches.
        /// </summary>
        internal static string GetItemPropertyName(string prpCode)
        {
            var qm = new CylaLia.Core.DI.Database.QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OIPR";
            qm.SetSimpleResultFields("U_PrpName");
            qm.SetSimpleWhereFields("U_PrpCode");
            using (var rs = qm.ExecuteSimpleParameters("", prpCode))
            {
                return rs.RecordCount == 0 ? "" : rs.Fields.Item("U_PrpName").Value;
            }
        }

        /// <summary>
        /// Item property unit of measure by code; it returns "" when nothing matches.
        /// </summary>
        internal static string GetItemPropertyUoM(string prpCode)
        {
            var qm = new CylaLia.Core.DI.Database.QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OIPR";
            qm.SetSimpleResultFields("U_UoM");
            qm.SetSimpleWhereFields("U_PrpCode");
            using (var rs = qm.ExecuteSimpleParameters("", prpCode))
            {
                return rs.RecordCount == 0 ? "" : rs.Fields.Item("U_UoM").Value;
            }
        }

        /// <summary>
        /// Runs for every form type, with no check on the form type, unlike the before-handler.
        /// </summary>
        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            _contextMenuManager.AfterRightClickEx(eventInfo.CurrentForm);
        }

        /// <summary>
        /// True in OK, update and view modes; false in add and find modes, where no saved record is
        /// shown. CanAddActivity and CanShowOpeningAndClosingRemarks apply the same three-mode
        /// test.
        /// </summary>
        private bool IsActivityReportEnabled(SAPbouiCOM.Form form, ref CylaLia.ProcessForce.API.Core.IUDOBean udo, CylaLia.Core.UI.Events.PContextMenuInfo eventInfo)
        {
            if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE
                || form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE
                || form.Mode == SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
            {
                return true;
            }
            return false;
        }

        private bool CanAddActivity(SAPbouiCOM.Form form, ref CylaLia.ProcessForce.API.Core.IUDOBean udo, CylaLia.Core.UI.Events.PContextMenuInfo eventInfo)
        {
            if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE
                || form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE
                || form.Mode == SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
            {
                return true;
            }
            return false;
        }

        private bool CanShowOpeningAndClosingRemarks(SAPbouiCOM.Form form, ref CylaLia.ProcessForce.API.Core.IUDOBean udo, CylaLia.Core.UI.Events.PContextMenuInfo eventInfo)
        {
            if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE
                || form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE
                || form.Mode == SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the multiple-test-results switch from the configuration table, taking the first
        /// row.
        /// </summary>
        internal static bool IsMultipleTestResultsEnabled()
        {
            var qm = new CylaLia.Core.DI.Database.QueryManager();
            qm.SimpleTableName = "@DORBEFEN_CONFIG";
            qm.SetSimpleResultFields("U_EnableMultiTestRes");

            using (var rs = qm.ExecuteSimpleParameters(""))
            {
                // Only an exact "Y" yields true: no rows gives false, "" gives false, "N" gives
                // false, and a lowercase "y" also gives false.
                return (rs.RecordCount == 0 ? false : (rs.Fields.Item("U_EnableMultiTestRes").Value.ToString() == null || rs.Fields.Item("U_EnableMultiTestRes").Value.ToString()=="" ? false : (rs.Fields.Item("U_EnableMultiTestRes").Value.ToString() == "Y" ? true : false)));
            }
        }

        /// <summary>
        /// Predicate for items that should apply in every form state.
        /// </summary>
        private bool AlwaysTrue(SAPbouiCOM.Form form, ref CylaLia.ProcessForce.API.Core.IUDOBean udo, CylaLia.Core.UI.Events.PContextMenuInfo eventInfo)
        {
            return true;
        }

        private bool CanCreateComplaint(SAPbouiCOM.Form form, ref CylaLia.ProcessForce.API.Core.IUDOBean udo, CylaLia.Core.UI.Events.PContextMenuInfo eventInfo)
        {
            if (form.Mode != SAPbouiCOM.BoFormMode.fm_OK_MODE)
                return false;
            var dbds = form.DataSources;
            var dbdss = dbds.DBDataSources;
            var ds = dbdss.Item("@DORBEFEN_OQCT");
            try
            {
                var status = ds.GetValue("U_Status", 0).Trim();
                if (status != "ST" && status != "FI" && status != "CL" && status != "RL" && status != "SC")
                    return false;
                if (string.IsNullOrEmpty(ds.GetValue("U_ItemCode", 0).Trim()))
                    return false;
                if (string.IsNullOrEmpty(ds.GetValue("U_RevCode", 0).Trim()))
                    return false;
                return true;
            }
            finally
            {
                // The data source references are released whether the predicate returns early or
                // not.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbdss);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbds);
            }
        }

        /// <summary>
        /// Opening a complaint allows only ST, FI, CL and RL, so "SC" passes CanCreateComplaint but
        /// fails here. Item and revision codes are not checked.
        /// </summary>
        private bool CanOpenComplaint(SAPbouiCOM.Form form, ref CylaLia.ProcessForce.API.Core.IUDOBean udo, CylaLia.Core.UI.Events.PContextMenuInfo eventInfo)
        {
            if (form.Mode != SAPbouiCOM.BoFormMode.fm_OK_MODE)
                return false;
            var dbds = form.DataSources;
            var dbdss = dbds.DBDataSources;
            var ds = dbdss.Item("@DORBEFEN_OQCT");
            try
            {
                var status = ds.GetValue("U_Status", 0).Trim();
                if (status != "ST" && status != "FI" && status != "CL" && status != "RL")
                    return false;
                return true;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbdss);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbds);
            }
        }
    }
}
