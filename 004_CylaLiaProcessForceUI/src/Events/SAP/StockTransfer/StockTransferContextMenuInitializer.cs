/*
 * Adds two row-level quality control test entries to the right-click menu of form type 940. The
 * constructor registers both items once with a context menu manager. Each right-click then runs
 * the manager's before step, the shared matrix menu setup and the final build, and the after-click
 * event goes to the manager's after step. The create entry's condition always passes, while the
 * open entry shows only when the clicked row's item already has a test for this document.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Models;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.Database.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;

namespace CylaLia.ProcessForce.UI.Events.SAP.StockTransfer
{
    [EnableEvent("940")]
    partial class StockTransferContextMenuInitializer : ApplicationRightClickEvent
    {
        #region Cached data
        /// <summary>
        /// Static, so every instance of this handler shares one dictionary for the life of the
        /// process.
        /// </summary>
        public static Dictionary<string, QualityControlTestTools.QcData> QualityControlData = new Dictionary<string, QualityControlTestTools.QcData>();
        #endregion

        public StockTransferContextMenuInitializer()
            : base()
        {
            // Each item pairs a visibility condition with a function that gives the entry a
            // row-specific UID, so the same registration serves every row clicked.
            _contextMenuManager = new ContextMenuManager(false);

            this._contextMenuManager.Add(new CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuItem(string.Empty, CreateQualityControlTestMenuUID,
                CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuType.String,
                CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuItemType.Dynamic,
                this.HasData, this.GetMatrixMenuCreateRowUid), MenuImageIndex.Add);

            this._contextMenuManager.Add(new CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuItem(string.Empty, OpenExsitingQualityControlTestMenuUID,
                CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuType.String,
                CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuItemType.Dynamic,
                this.HasQCTData, this.GetMatrixMenuOpenRowUid), MenuImageIndex.Add);

        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Both the attribute and this check limit handling to form type 940.
            if (formTypeEx == "940")
            {
                var form = eventInfo.CurrentForm;
                this._contextMenuManager.BeforeRightClickEx(form, eventInfo);

                // The matrix collection is built on the first right-click and reused after that.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    MatrixContextMenuManager.InitializeMatrixCollection();
                }

                // Runs after the manager's before step and ahead of FinalInitializeMenu, so the
                // final build sees every item added through the creation manager.
                MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, this._contextMenuManager.CreationManager);
                this._contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "940")
            {
                var form = eventInfo.CurrentForm;
                this._contextMenuManager.AfterRightClickEx(form);
            }
        }

        #region ContextMenu Logic and Helpers

        private string GetMatrixMenuOpenRowUid(Form form, PContextMenuInfo eventInfo)
        {
            // Joins menu, form and row with pipes: form F1 and row 3 give "X|F1|3" for menu UID X,
            // so each row of each form gets its own entry.
            return string.Format("{0}|{1}|{2}", OpenExsitingQualityControlTestMenuUID, eventInfo.FormUID, eventInfo.Row);
        }

        private string GetMatrixMenuCreateRowUid(Form form, PContextMenuInfo eventInfo)
        {
            return string.Format("{0}|{1}|{2}", CreateQualityControlTestMenuUID, eventInfo.FormUID, eventInfo.Row);
        }

        #region Conditions

        bool HasData(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return true;
        }

        /// <summary>
        /// Event rows are 1-based and the data source is 0-based. Clicking row 3 of item 23 reads
        /// offset 2 and needs at least three loaded lines. Clicks on other items, on row 0 or past
        /// the end return false.
        /// </summary>
        bool HasQCTData(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            var firstDs = form.DataSources.DBDataSources.Item("WTR1");
            string rowNoFieldName = "23";
            if (eventInfo.ItemUID == rowNoFieldName 
                && eventInfo.Row - 1 < firstDs.Size && eventInfo.Row > 0)
            {
                
                var itemCode = firstDs.GetValue("ItemCode", eventInfo.Row - 1).ToString();
                int stDocEntry = -1;
                // If DocEntry does not parse, TryParse leaves 0, and the check below then returns
                // false.
                int.TryParse(firstDs.GetValue("DocEntry", eventInfo.Row - 1).ToString(), out stDocEntry);

                if (stDocEntry <= 0 || string.IsNullOrEmpty(itemCode))
                    return false;

                return QualityControlTestTools.QCTestExistsForTransactionType(itemCode, stDocEntry, "IT", 0);
            }
            return false;
        }
        #endregion

        #endregion
    }
}
