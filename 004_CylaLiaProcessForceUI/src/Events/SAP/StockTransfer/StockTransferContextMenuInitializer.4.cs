/*
 * Adds two dynamic quality control entries to the right-click menu of form type "940". The create
 * entry is always shown. The open entry is shown only when a QC test of type "IT" exists for the
 * clicked row's item and document. Each entry's UID carries the base UID, the form UID and the
 * row, which the click handler reads by prefix. Before the menu opens, the manager evaluates the
 * entries, the shared matrix menus are added, and the menu is finalized; after the click,
 * AfterRightClickEx runs.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.CustomEvents;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.UI.Events.Custom;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.SAP.StockTransfer
{
    [EnableEvent("940")]
    class StockTransferContextMenuInitializer : ApplicationRightClickEvent
    {
        public StockTransferContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, CreateQualityControlTestMenuUID, ContextMenuType.String,
                    ContextMenuItemType.Dynamic, isVisibleDelegate: HasData,
                    getMenuItemUidDelegate: GetMatrixMenuCreateRowUid), 0);
            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, OpenExsitingQualityControlTestMenuUID, ContextMenuType.String,
                    ContextMenuItemType.Dynamic, isVisibleDelegate: HasQCTData,
                    getMenuItemUidDelegate: GetMatrixMenuOpenRowUid), 0);
        }

        /// <summary>
        /// Static so the click handler in StockTransferContextMenuEventHandler can pass the same
        /// dictionary by ref to OpenListOfTestProtocols.
        /// </summary>
        internal static Dictionary<string, CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools.QcData>
            QualityControlData = new
                Dictionary<string,
                    CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools.
                    QcData>();
        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent,
                                                string formTypeEx)
        {
            if (formTypeEx == "940")
            {
                SAPbouiCOM.Form form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                // The matrix collection is built only on the first right-click and reused
                // afterwards.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    MatrixContextMenuManager.InitializeMatrixCollection();
                }
                MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }
        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent,
                                               string formTypeEx)
        {
            if (formTypeEx == "940")
            {
                SAPbouiCOM.Form form = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
        /// <summary>
        /// For example, FormUID "F_5" and row 3 give OpenExsitingQualityControlTestMenuUID followed
        /// by "|F_5|3".
        /// </summary>
        private string GetMatrixMenuOpenRowUid(SAPbouiCOM.Form form, CylaLia.Core.UI.Events.PContextMenuInfo eventInfo)
        {
            return $"{OpenExsitingQualityControlTestMenuUID}|{eventInfo.FormUID}|{eventInfo.Row}";
        }
        private string GetMatrixMenuCreateRowUid(SAPbouiCOM.Form form, CylaLia.Core.UI.Events.PContextMenuInfo eventInfo)
        {
            return $"{CreateQualityControlTestMenuUID}|{eventInfo.FormUID}|{eventInfo.Row}";
        }

        /// <summary>
        /// Always true, so the create entry appears on every right-click on this form.
        /// </summary>
        private bool HasData(SAPbouiCOM.Form form, ref IUDOBean udo, CylaLia.Core.UI.Events.PContextMenuInfo eventInfo)
        {
            return true;
        }

        private bool HasQCTData(SAPbouiCOM.Form form, ref IUDOBean udo, CylaLia.Core.UI.Events.PContextMenuInfo eventInfo)
        {
            SAPbouiCOM.DBDataSource dBDataSource = form.DataSources.DBDataSources.Item("WTR1");
            string itemCodeItemId = "23";
            // Only clicks on item "23" count. The row is 1-based and the WTR1 data source is
            // 0-based: with Size 4, rows 1 to 4 pass and row 5 fails because 4 < 4 is false.
            if (eventInfo.ItemUID == itemCodeItemId && eventInfo.Row - 1 < dBDataSource.Size && eventInfo.Row > 0)
            {
                string itemCode = dBDataSource.GetValue("ItemCode", eventInfo.Row - 1).ToString();
                int entry = -1;
                // A value that does not parse leaves entry at 0, so the check below returns false.
                int.TryParse(dBDataSource.GetValue("DocEntry", eventInfo.Row - 1).ToString(), out entry);
                if (entry <= 0 || string.IsNullOrEmpty(itemCode))
                {
                    return false;
                }
                
                return QualityControlTestTools.QCTestExistsForTransactionType(itemCode, entry, "IT");
            }
            return false;
        }
    }
}
