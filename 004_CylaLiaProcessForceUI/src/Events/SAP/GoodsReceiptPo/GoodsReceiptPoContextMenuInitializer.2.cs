/*
 * Builds the Goods Receipt PO form's right-click menu. It registers two dynamic QC menu items
 * whose UIDs encode the form UID and clicked row, plus a static vehicle inspection item. Each item
 * is shown only when its guard accepts the click. On each right click it runs the context menu
 * manager's before-step, initializes the matrix menu collection once, adds the matrix entries, and
 * then finalizes the menu. The UIDs built here end in "|row", which
 * GoodsReceiptPoContextMenuEventHandler parses to find the clicked line.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Packages.Production.Orders;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.API.Queries.QualityControl;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceiptPo
{
    [EnableEvent("143")]
    internal partial class GoodsReceiptPoContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// The dynamic items get their UIDs from the callbacks below when the menu is built, while
        /// the static vehicle inspection item uses its fixed UID for both arguments.
        /// </summary>
        public GoodsReceiptPoContextMenuInitializer()
        {
            _contextMenuManager =
                new ContextMenuManager(false);
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, CreateQualityControlTestMenuUID, ContextMenuType.String, ContextMenuItemType.Dynamic, HasData, GetMatrixMenuCreateRowUid));
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, OpenExsitingQualityControlTestMenuUID, ContextMenuType.String, ContextMenuItemType.Dynamic, HasQCTData, GetMatrixMenuOpenRowUid));
            // DORBEFEN_GoodsReceiptPo_CreateVehicleInspectionMenu
            _contextMenuManager.Add(new ContextMenuItem(CreateVehicleInspectionMenuUID, CreateVehicleInspectionMenuUID, ContextMenuType.String, ContextMenuItemType.Static, VehicalInspectionGuard));
        }

        private string GetMatrixMenuOpenRowUid(Form form, Core.UI.Events.PContextMenuInfo eventInfo)
        {
            // Produces "<base>|<formUID>|<row>", so the click handler can read the row after the
            // last '|'.
            return $"{OpenExsitingQualityControlTestMenuUID}{"|"}{eventInfo.FormUID}{"|"}{eventInfo.Row}";
        }

        private string GetMatrixMenuCreateRowUid(Form form, Core.UI.Events.PContextMenuInfo eventInfo)
        {
            return $"{CreateQualityControlTestMenuUID}{"|"}{eventInfo.FormUID}{"|"}{eventInfo.Row}";
        }

        private bool HasData(Form form, ref API.Core.IUDOBean udo, Core.UI.Events.PContextMenuInfo eventInfo)
        {
            // Offers the create-test item whenever the click is on item "38", without checking the
            // row.
            return eventInfo.ItemUID == "38";
        }
        /// <summary>
        /// Offers the open-test item only when the click on item "38" hits an existing line and a
        /// QC test exists for that line's item and receipt.
        /// </summary>
        private bool HasQCTData(Form form, ref API.Core.IUDOBean udo, Core.UI.Events.PContextMenuInfo eventInfo)
        {
            var source = form.DataSources.DBDataSources.Item("PDN1");

            // Row is one-based, so with 5 PDN1 records rows 1 to 5 pass, while row 0 and row 6 are
            // rejected before GetValue is called.
            if (eventInfo.ItemUID == "38" && eventInfo.Row - 1 < source.Size && eventInfo.Row > 0)
            {
                string itemCode = source.GetValue("ItemCode", eventInfo.Row - 1).ToString();
                int docEntry = -1;
                int.TryParse(source.GetValue("DocEntry", eventInfo.Row - 1).ToString(), out docEntry);
                // A DocEntry that is missing or not numeric leaves docEntry at or below 0, and the
                // query is then skipped.
                if (docEntry <= 0 || string.IsNullOrEmpty(itemCode))
                {
                    return false;
                }
                return QCTExists(itemCode, docEntry);
            }
            return false;
        }

        private bool VehicalInspectionGuard(Form form, ref API.Core.IUDOBean udo, Core.UI.Events.PContextMenuInfo eventInfo)
        {
            // The vehicle inspection item is offered only when the click is not on item "38".
            return (eventInfo.ItemUID != "38" && eventInfo.ItemUID != "38");
        }

        /// <summary>
        /// The menu steps run in the order shown: the manager's before-step, one-time matrix
        /// collection setup, matrix menu entries, then final initialization, after which menu
        /// "5896" is disabled.
        /// </summary>
        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "143")
            {
                Form form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo);

                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    MatrixContextMenuManager.InitializeMatrixCollection();
                }

                MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);

                _contextMenuManager.FinalInitializeMenu(form);
                ConnectionHolder.Application.Menus.Item("5896").Enabled = false;
            }
        }

        /// <summary>
        /// Lets the context menu manager run its after-click step for this form type.
        /// </summary>
        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "143")
            {
                Form form = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(form);
            }
        }

        private bool QCTExists(string itemCode, int docEntry)
        {
            using (var qcRecordSet = new QualityControlBaseQueries().QCTExistsGoodReceiptPO(string.Empty, itemCode, docEntry))
            {
                if (qcRecordSet.RecordCount > 0)
                    return true;
                return false;
            }
        }
    }
}
