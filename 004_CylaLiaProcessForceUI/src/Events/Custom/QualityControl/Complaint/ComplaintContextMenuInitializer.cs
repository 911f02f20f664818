/*
 * Builds the right-click menu of the DORBEFEN_Complaint form. The constructor registers the menu
 * items once, each with a predicate that decides from the form mode or the complaint header values
 * whether it applies. OnRightClickBefore asks the ContextMenuManager to evaluate those items, adds
 * the matrix entries and the batch traceability entries, and then finalizes the menu.
 * OnRightClickAfter passes the follow-up to the same manager.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.UI.Events.Custom.Production.Operation.BatchTraceability;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Complaint
{
    [EnableEvent("DORBEFEN_Complaint")]
    partial class ComplaintContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Built once in the constructor and reused by both event handlers for every right-click on
        /// the form.
        /// </summary>
        private ContextMenuManager _contextMenuManager;
        /// <summary>
        /// Static, so it is shared by all instances. It stays -1 until a right-click lands on a
        /// non-zero row of cplBnMtx outside find mode, and then holds that row number until the
        /// next such click.
        /// </summary>
        internal static int Row = -1;
        public ComplaintContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);

            // The second argument of each Add call is a number. The top-level entries use 1, 2 and
            // 3, while the two quality control items use 21 and 22 and pass QCSubMenu as their
            // last argument, which places them under that submenu.
            _contextMenuManager.Add(new ContextMenuItem(AddActivity,
                                                     "DORBEFEN_NewActivity",
                                                     ContextMenuType.String,
                                                     ContextMenuItemType.Static,
                                                     CanAddActivity), 1);

            _contextMenuManager.Add(new ContextMenuItem(ActivityReport,
                                                     "DORBEFEN_RelatedActivities",
                                                     ContextMenuType.String,
                                                     ContextMenuItemType.Static,
                                                     IsActivityReportEnabled), 2);


            // The submenu uses AlwaysTrue, so it passes its check in every form mode. Its two
            // children have their own predicates, and both of those require OK mode.
            _contextMenuManager.Add(new ContextMenuItem(QCSubMenu,
                                                     QCSubMenu,
                                                     ContextMenuType.SubMenu,
                                                     ContextMenuItemType.Static, AlwaysTrue), 2);

            _contextMenuManager.Add(new ContextMenuItem(CreateQualityControlTest,
                                                     "DORBEFEN_CreateQualityControlTest",
                                                     ContextMenuType.String,
                                                     ContextMenuItemType.Static,
                                                     CanCreateQualityControlTest,
                                                     QCSubMenu), 21);
            _contextMenuManager.Add(new ContextMenuItem(OpenQualityControlTest,
                                                     "DORBEFEN_OpenQualityControlTest",
                                                     ContextMenuType.String,
                                                     ContextMenuItemType.Static,
                                                     CanOpenQualityControlTest,
                                                     QCSubMenu), 22);
            // The separator uses the same predicate as the remarks entry after it, so the two pass
            // or fail together.
            _contextMenuManager.Add(new ContextMenuItem("", "", ContextMenuType.Separator, ContextMenuItemType.Static, CanShowOpeningAndClosingRemarks), 3);
            _contextMenuManager.Add(new ContextMenuItem(OpeningAndClosingRemarks,
                                                    "DORBEFEN_OpnAndClsRemarks",
                                                    ContextMenuType.String,
                                                    ContextMenuItemType.Static,
                                                    CanShowOpeningAndClosingRemarks), 3);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Right-clicks on any other form type are ignored entirely.
                if (formTypeEx == "DORBEFEN_Complaint")
                {
                    SAPbouiCOM.Form form = eventInfo.CurrentForm;
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                    // Right-clicks on any of the four complaint matrices also get the shared
                    // matrix entries. The matrix collection is built the first time it is needed,
                    // guarded by the static flag. Its entries go through the same CreationManager
                    // as the rest.
                    if (eventInfo.ItemUID == "cplRsnMtx" || eventInfo.ItemUID == "cplBnMtx" || eventInfo.ItemUID == "cplSnMtx" || eventInfo.ItemUID == "cplAttMtx")
                    {
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.InitializeContextMenuEx(
                            form.TypeEx, eventInfo, _contextMenuManager.CreationManager
                            );
                    }
                    // Show Batch Traceabilty
                    try
                    {

                        // Batch traceability entries are added only outside find mode, only on a
                        // row other than 0, and only for cplBnMtx. For example, a click on row 3
                        // of cplBnMtx in OK mode stores 3 in Row.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                        {
                            if (eventInfo.Row != 0)
                            {
                                if (eventInfo.ItemUID == "cplBnMtx")
                                {
                                    Row = eventInfo.Row;
                                    //The context menus are disabled in browser. Avoid adding old event menus.
                                    if (ConnectionHolder.Application.ClientType != SAPbouiCOM.BoClientType.ct_Browser)
                                    {
                                        _contextMenuManager.CreationManager.AddNewMenu("Cmpl_BtTr", "DORBEFEN_Complaint_BatchTraceability");
                                        // The 360 variant is added only when
                                        // AppEngineManagerUI.IsAEEnabled returns true. The plain
                                        // batch traceability entry does not depend on it.
                                        if (AppEngineManagerUI.IsAEEnabled())
                                            _contextMenuManager.CreationManager.AddNewMenu("Cmpl_BtTr360", "DORBEFEN_Complaint_BatchTraceability360");
                                    }
                                }


                            }
                        }
                    }
                    catch(Exception)
                    {

                    }
                    // This line is reached even if adding the batch traceability entries threw,
                    // because that block catches every exception. Exceptions from other steps are
                    // rethrown by the outer catch.
                    _contextMenuManager.FinalInitializeMenu(eventInfo.CurrentForm);
                }
            }
            catch(Exception)
            {
                throw;
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {

                if (formTypeEx == "DORBEFEN_Complaint")
                {
                    SAPbouiCOM.Form form = eventInfo.CurrentForm;
                    _contextMenuManager.AfterRightClickEx(eventInfo.CurrentForm);
                }
            }
          catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only in OK, update or view mode, so add and find mode give false.
        /// CanAddActivity and CanShowOpeningAndClosingRemarks apply the identical test.
        /// </summary>
        private bool IsActivityReportEnabled(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE || form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE || form.Mode == SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                return true;
            return false;
        }

        /// <summary>
        /// Uses the same mode test as IsActivityReportEnabled, so adding an activity and listing
        /// related activities pass or fail together.
        /// </summary>
        private bool CanAddActivity(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE || form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE || form.Mode == SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                return true;
            return false;
        }

        private bool CanShowOpeningAndClosingRemarks(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE || form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE || form.Mode == SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                return true;
            return false;
        }


        private bool AlwaysTrue(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return true;
        }

        private bool CanCreateQualityControlTest(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode != SAPbouiCOM.BoFormMode.fm_OK_MODE)
                return false;
            var ds = form.DataSources;
            var dbds = ds.DBDataSources;

            var ocplDBDS = dbds.Item("@DORBEFEN_OCPL");
            try
            {
                var status = ocplDBDS.GetValue("U_Status", 0).Trim();
                if (!(status == "ST" || status == "FI" || status == "CL" || status == "RL" || status == "SC"))
                    return false;
                if (String.IsNullOrEmpty(ocplDBDS.GetValue("U_ItemCode", 0).Trim()))
                    return false;
                if (String.IsNullOrEmpty(ocplDBDS.GetValue("U_RevCode", 0).Trim()))
                    return false;

                return true;
            }
            finally
            {
                // Runs on every return path, including the early returns, and releases the three
                // COM objects in reverse order of acquisition.
                Memory.ReleaseComObject(ocplDBDS);
                Memory.ReleaseComObject(dbds);
                Memory.ReleaseComObject(ds);
            }
        }

        /// <summary>
        /// Uses the same OK-mode and status check as CanCreateQualityControlTest, but without SC
        /// and without the item and revision checks. So status SC allows creating a test but not
        /// opening one, while status RL with no item code allows opening but not creating.
        /// </summary>
        private bool CanOpenQualityControlTest(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode != SAPbouiCOM.BoFormMode.fm_OK_MODE)
                return false;
            var ds = form.DataSources;
            var dbds = ds.DBDataSources;

            var ocplDBDS = dbds.Item("@DORBEFEN_OCPL");
            try
            {
                var status = ocplDBDS.GetValue("U_Status", 0).Trim();
                if (!(status == "ST" || status == "FI" || status == "CL" || status == "RL"))
                    return false;
                return true;
            }
            finally
            {
                Memory.ReleaseComObject(ocplDBDS);
                Memory.ReleaseComObject(dbds);
                Memory.ReleaseComObject(ds);
            }
        }
    }
}
