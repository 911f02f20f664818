/*
 * Builds the right-click menu for form type "940" with two dynamic entries, one to create a
 * quality control test and one to open an existing one. The constructor registers both items once.
 * Each right-click first gives the event to the manager, then adds the matrix entries, then
 * finalizes the menu; the after-event hands the form back to the manager. The create entry is
 * always offered. The open entry appears only when HasQCTData finds a test for the clicked row.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.StockTransfer
{
    [EnableEvent("940")]
    class StockTransferContextMenuInitializer : ApplicationRightClickEvent
    {
        public StockTransferContextMenuInitializer()
            : base()
        {
            _contextMenuManager = new ContextMenuManager();
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, CreateQualityControlTestMenuUID, ContextMenuType.String, ContextMenuItemType.Dynamic, HasData, GetMatrixMenuCreateRowUid), 0);
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, OpenExsitingQualityControlTestMenuUID, ContextMenuType.String, ContextMenuItemType.Dynamic, HasQCTData, GetMatrixMenuOpenRowUid), 0);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "940")
            {
                var form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo);
                // The matrix collection is set up lazily, on the first right-click that needs it,
                // and is not rebuilt on later clicks.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    MatrixContextMenuManager.InitializeMatrixCollection();
                }
                MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "940")
            {
                var form = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(form);
            }
        }

        string GetMatrixMenuOpenRowUid(Form form, PContextMenuInfo eventInfo)
        {
            // For row 3 the UID is the open-menu UID, the form UID and 3, joined by pipes.
            return string.Format("{0}|{1}|{2}", OpenExsitingQualityControlTestMenuUID, eventInfo.FormUID, eventInfo.Row);
        }

        string GetMatrixMenuCreateRowUid(Form form, PContextMenuInfo eventInfo)
        {
            return string.Format("{0}|{1}|{2}", CreateQualityControlTestMenuUID, eventInfo.FormUID, eventInfo.Row);
        }

        bool HasData(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return true;
        }

        bool HasQCTData(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            DBDataSource MatrixDataSource = form.DataSources.DBDataSources.Item("WTR1");
            string MatrixItemUIDConst = "23";
            // The clicked row must be in item "23" and be 1-based, so it maps to data source index
            // Row - 1. For example, row 1 reads index 0, and any row above Size is rejected.
            if (eventInfo.ItemUID == MatrixItemUIDConst && eventInfo.Row - 1 < MatrixDataSource.Size && eventInfo.Row > 0)
            {
                string itemCode = MatrixDataSource.GetValue("ItemCode", eventInfo.Row - 1).ToString();
                int docEntry = -1;
                // If the value does not parse, TryParse leaves docEntry at 0. The docEntry > 0
                // check below then hides the entry.
                int.TryParse(MatrixDataSource.GetValue("DocEntry", eventInfo.Row - 1).ToString(), out docEntry);

                if (docEntry > 0 && !string.IsNullOrEmpty(itemCode))
                    return QualityControlTestTools.QCTestExistsForTransactionType(itemCode, docEntry, "IT", 0);
                else
                    return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The dictionary is static, so every handler instance and the menu event handler share it.
        /// </summary>
        public static Dictionary<string, QualityControlTestTools.QcData> QualityControlData = new Dictionary<string, QualityControlTestTools.QcData>();
    }
}
