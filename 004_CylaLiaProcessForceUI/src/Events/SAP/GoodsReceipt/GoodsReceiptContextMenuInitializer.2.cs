/*
 * Builds the goods receipt context menu each time the user right-clicks. The constructor registers
 * two dynamic quality control entries with the context menu manager. The open-existing entry is
 * gated by HasQCTData, and the create entry is gated by HasData, which always returns true. Before
 * the menu opens, the manager is prepared for the form and the shared matrix menu collection is
 * built if it is not built yet. Matrix entries are then added through the manager's
 * CreationManager, and the menu is finalized. After the right-click, the form is handed back to
 * the manager through AfterRightClickEx.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using System;
using PLO = CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    [EnableEvent("721")]
    internal partial class GoodsReceiptContextMenuInitializer : ApplicationRightClickEvent
    {
        public GoodsReceiptContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager();
            // Both entries are registered once, at construction. Their visibility and UIDs come
            // from the delegates passed here, which run on each right-click.
            _contextMenuManager.Add(new ContextMenuItem(string.Empty,
                CreateQualityControlTestMenuUID,
                ContextMenuType.String,
                ContextMenuItemType.Dynamic,
                HasData,
                GetMatrixMenuCreateRowUid), 0);
            _contextMenuManager.Add(new ContextMenuItem(string.Empty,
                OpenExsitingQualityControlTestMenuUID,
                ContextMenuType.String,
                ContextMenuItemType.Dynamic,
                HasQCTData,
                GetMatrixMenuOpenRowUid), 0);
        }

        /// <summary>
        /// The UID joins the menu constant, the form UID and the clicked row with pipes. For
        /// example, row 3 on form F1 gives the constant followed by "|F1|3", so the UID is unique
        /// to each row.
        /// </summary>
        private string GetMatrixMenuOpenRowUid(Form form, PContextMenuInfo eventInfo)
        {
            return String.Format("{0}|{1}|{2}", OpenExsitingQualityControlTestMenuUID,
                eventInfo.FormUID,
                eventInfo.Row);
        }

        private string GetMatrixMenuCreateRowUid(Form form, PContextMenuInfo eventInfo)
        {
            return String.Format("{0}|{1}|{2}", CreateQualityControlTestMenuUID,
                eventInfo.FormUID,
                eventInfo.Row);
        }

        private bool HasQCTData(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            try
            {
                var adapter = form;
                var dataSource = (adapter.DataSources.DBDataSources.Item("IGN1"));
                // Matrix rows start at 1 and data source offsets start at 0, so row 1 reads offset
                // 0. Row 0, or a row at or past Size, gives false without any lookup.
                if (eventInfo.Row - 1 < dataSource.Size && eventInfo.Row > 0)
                {
                    var ItemCode = dataSource.GetValue("ItemCode", eventInfo.Row - 1);
                    // int.Parse throws on an empty or non-numeric DocEntry. The catch below turns
                    // that into false.
                    var docEntry = int.Parse(dataSource.GetValue("DocEntry", eventInfo.Row - 1));
                    var formUid = adapter.UniqueID;
                    // Uses the same "GR" transaction type as the click handler, so the entry is
                    // offered only where that handler can find a test.
                    if (QualityControlTestTools.QCTestExistsForTransactionType(ItemCode, docEntry, "GR"))
                    {
                        return true;
                    }

                    return false;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Any failure in the lookup makes the entry report no data, and the right-click
                // goes on.
                return false;
            }
        }

        private bool HasData(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return true;
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Exceptions are discarded here, so a failed menu build never leaves this event.
            try
            {
                // Only form type 721 is handled, even if this handler is called for other forms.
                if (formTypeEx == "721")
                {
                    var form = eventInfo.CurrentForm;

                    _contextMenuManager.BeforeRightClickEx(form, eventInfo);
                    // The matrix collection is static shared state. It is built on the first
                    // right-click and reused for every right-click after that.
                    if (!Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        Helpers.MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    // Matrix entries are added between BeforeRightClickEx and FinalInitializeMenu,
                    // so they go through the same manager before the menu is finalized.
                    Helpers.MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                    _contextMenuManager.FinalInitializeMenu(form);
                }
            }
            catch (Exception ex)
            {
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "721")
                {
                    var form = eventInfo.CurrentForm;

                    // The after-click step needs only the form, not the event info.
                    _contextMenuManager.AfterRightClickEx(form);
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
