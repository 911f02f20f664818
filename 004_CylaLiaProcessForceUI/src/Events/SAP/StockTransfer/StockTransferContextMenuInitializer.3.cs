/*
 * Builds the quality-control entries of the stock transfer form's right-click menu. The
 * constructor registers two dynamic items, each with an enabled check and a function that builds a
 * per-row UID in the form "prefix|formUID|row", which the click handler matches by prefix.
 * OnRightClickBefore runs the manager's before step, the shared matrix menu setup and the final
 * step, and OnRightClickAfter runs the after step. The static QualityControlData dictionary is
 * shared state that the click handler passes by reference when a test is created.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using NLog;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.StockTransfer
{
    [EnableEvent(SAPFormUIDs.StockTransposition)]
    class StockTransferContextMenuInitializer : ApplicationRightClickEvent
    {
        public StockTransferContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager();
            // The create item uses HasData, so it is enabled on every right-click.
            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, CreateQualityControlTestMenuUID, ContextMenuType.String, ContextMenuItemType.Dynamic,
                    new ContextMenuItem.IsEnabledDelegate(HasData), GetMatrixMenuCreateRowUid));
            // The open item is enabled only when HasQCTData finds an existing test for the clicked
            // row.
            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, OpenExsitingQualityControlTestMenuUID, ContextMenuType.String, ContextMenuItemType.Dynamic,
                    new ContextMenuItem.IsEnabledDelegate(HasQCTData), GetMatrixMenuOpenRowUid));
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == SAPFormUIDs.StockTransposition)
                {
                    Form hForm = eventInfo.CurrentForm;
                    _contextMenuManager.BeforeRightClickEx(hForm, eventInfo);

                    // The matrix collection is built on the first right-click only and reused
                    // after that.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    MatrixContextMenuManager.InitializeContextMenuEx(hForm.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                    _contextMenuManager.FinalInitializeMenu(hForm);

                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == SAPFormUIDs.StockTransposition)
            {
                Form hForm = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(hForm);
            }
        }

        private string GetMatrixMenuOpenRowUid(Form form, PContextMenuInfo eventInfo)
        {
            // For example, row 3 on form "F1" gives "<open UID>|F1|3".
            return $"{OpenExsitingQualityControlTestMenuUID}|{eventInfo.FormUID}|{eventInfo.Row}";
        }

        private string GetMatrixMenuCreateRowUid(Form form, PContextMenuInfo eventInfo)
        {
            return $"{CreateQualityControlTestMenuUID}|{eventInfo.FormUID}|{eventInfo.Row}";
        }

        private bool HasData(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return true;
        }

        public static Dictionary<string, QualityControlTestTools.QcData> QualityControlData = new Dictionary<string, QualityControlTestTools.QcData>();

        private bool HasQCTData(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            DBDataSource documentLines = form.DataSources.DBDataSources.Item(SAPTables.InventoryTransferLine);
            string matrixUID = "23";


            // Matrix rows count from 1 and data source offsets from 0. With Size 5, rows 1 to 5
            // read offsets 0 to 4, and row 6 is rejected because offset 5 is not below 5.
            if (eventInfo.ItemUID == matrixUID && eventInfo.Row - 1 < documentLines.Size && eventInfo.Row > 0)
            {
                string itemCode = documentLines.GetValue(SAPFieldNames.InventoryTransferLine.ItemCode, eventInfo.Row - 1).ToString();
                int transactionEntry = -1;
                // If parsing fails, TryParse sets transactionEntry to 0, replacing the -1, so the
                // next check still rejects the row.
                int.TryParse(documentLines.GetValue(SAPFieldNames.InventoryTransferLine.TransationEntry, eventInfo.Row - 1).ToString(), out transactionEntry);

                if (transactionEntry <= 0 || string.IsNullOrEmpty(itemCode))
                {
                    return false;
                }
                // The existing-test lookup runs only for rows with an item code and a positive
                // transaction entry.
                return QualityControlTestTools.QCTestExistsForTransactionType(itemCode, transactionEntry, Constants.TransactionTypes.InventoryTransfer);
            }
            return false;
        }
    }
}
