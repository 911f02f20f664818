/*
 * Builds the right-click menu of the pick receipt form. The constructor registers menu entries,
 * each paired with a predicate that decides whether the entry appears for the clicked row; dynamic
 * entries also get a function that builds a per-row menu id. On each right click,
 * OnRightClickBefore passes the form to the context menu manager, adds matrix-specific entries for
 * the required-items matrix, then finalizes the menu, and OnRightClickAfter hands the form back to
 * the manager. Several predicates build a pick receipt document from the form's data to inspect
 * its lines, and they freeze the form while doing so. A static dictionary keyed by form unique ID
 * keeps the last row that passed the substitute-line check.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Events.Custom.CustomFunctionalities;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using ContextMenuItem = CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuItem;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    internal partial class PickReceiptContextMenuInitializer : ApplicationRightClickEvent
    {
        public PickReceiptContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
            // These two dynamic entries share one caption key and both use GetMenuUid.
            // SelectorEmpty needs a non-add mode with an empty AssgForm, while SelectorFull needs
            // add mode or a non-empty AssgForm, so at most one of them is true for a click.
            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, "DORBEFEN_PickReceipr_OpenAssigner", ContextMenuType.String,
                    ContextMenuItemType.Dynamic, SelectorEmpty, GetMenuUid));
            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, "DORBEFEN_PickReceipr_OpenAssigner", ContextMenuType.String,
                    ContextMenuItemType.Dynamic, SelectorFull, GetMenuUid));
            // Static entries pass a fixed id as the first argument. Dynamic entries pass
            // string.Empty and a function that builds the id from the clicked row.
            _contextMenuManager.Add(new ContextMenuItem(PickedItemsAddSubstituteID, "DORBEFEN_PickOrderAddSubstituteLine",
                ContextMenuType.String, ContextMenuItemType.Static, IsPickedItemsMenuItemEnable));
            _contextMenuManager.Add(new ContextMenuItem(Create_Production_Goods_Receipt_MenuUID, Create_Production_Goods_Receipt_MenuUID,
                ContextMenuType.String, ContextMenuItemType.Static, IsGoodsReceiptFromProduction));
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, CreateQualityControlTestMenuUID,
                ContextMenuType.String, ContextMenuItemType.Dynamic, HasDataRowsAndFormIsInOkMode,
                GetMatrixMenuCreateRowUid));
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, OpenExsitingQualityControlTestMenuUID,
                ContextMenuType.String, ContextMenuItemType.Dynamic, HasQCTData, GetMatrixMenuOpenRowUid));
            _contextMenuManager.Add(new ContextMenuItem(ReceiptShortageMenuUID, ReceiptShortageMenuUID,
                ContextMenuType.String, ContextMenuItemType.Static, HasData));
        }

        /// <summary>
        /// Joins the menu id, form UID and row with '|', so each row gets its own id. For example,
        /// form F1 and row 3 give "&lt;open id&gt;|F1|3".
        /// </summary>
        private string GetMatrixMenuOpenRowUid(Form form, PContextMenuInfo eventInfo)
        {
            return $"{OpenExsitingQualityControlTestMenuUID}|{eventInfo.FormUID}|{eventInfo.Row}";
        }

        private string GetMatrixMenuCreateRowUid(Form form, PContextMenuInfo eventInfo)
        {
            return $"{CreateQualityControlTestMenuUID}|{eventInfo.FormUID}|{eventInfo.Row}";
        }

        /// <summary>
        /// Rows are 1-based and the data source is 0-based, so row r reads index r-1. With Size 3,
        /// row 3 passes the bounds check and row 4 fails. A DocEntry that is empty, not numeric or
        /// 0 gives false. Otherwise the entry shows only when a QC test exists for the item and
        /// document under transaction type "PR".
        /// </summary>
        private bool HasQCTData(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            Form frm = form;
            DBDataSource ds = frm.DataSources.DBDataSources.Item("@DORBEFEN_PRE1");
            if (eventInfo.Row - 1 < ds.Size && eventInfo.Row > 0)
            {
                string itemCode = ds.GetValue("U_ItemCode", eventInfo.Row - 1);
                string rowDocE = ds.GetValue("DocEntry", eventInfo.Row - 1);

                int docEntry = 0;
                int.TryParse(rowDocE, out docEntry);

                if (docEntry != 0)
                {
                    if (QualityControlTestTools.QCTestExistsForTransactionType(itemCode, docEntry, "PR"))
                    {
                        return true;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Returns true unconditionally, so the receipt shortage entry is never filtered out by
        /// this predicate.
        /// </summary>
        private bool HasData(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return true;
        }

        /// <summary>
        /// The form must be in OK mode and the click must be on a data row (row above 0).
        /// </summary>
        private bool HasDataRowsAndFormIsInOkMode(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode != BoFormMode.fm_OK_MODE)
            {
                return false;
            }

            if (eventInfo.Row > 0)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// The entry shows only in OK mode, and only when the document loaded from the form lists
        /// the given code among its output document types.
        /// </summary>
        private bool IsGoodsReceiptFromProduction(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_OK_MODE)
            {
                try
                {
                    IPickReceipt pickReceipt =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otDocumentPickReceipt);

                    // Freeze sits inside the try, so the finally unfreezes the form on every path,
                    // including the returns inside the try.
                    form.Freeze(true);
                    (pickReceipt as IUIPickReceipt).LoadFromForm(form);

                    if ((pickReceipt as IUIPickReceipt).GetOutputDocumentTypes().Contains("11111112222"))
                    {
                        return true;
                    }

                    return false;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// This field is static, so the entries are shared by every instance and every open form
        /// and told apart by UniqueID. Entries are overwritten and never removed here.
        /// </summary>
        private static Dictionary<string, int>
            PickReceiptRowNumbers = new Dictionary<string, int>();

        /// <summary>
        /// Shows only on a data row, outside add mode, when no assigner form is recorded in
        /// AssgForm and at least one required item is batch- or serial-managed.
        /// </summary>
        private bool SelectorEmpty(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (eventInfo.Row <= 0)
                return false;
            if (form.Mode == BoFormMode.fm_ADD_MODE)
                return false;
            string AssignerForm = form.DataSources.UserDataSources.Item("AssgForm").Value.Trim();

            return string.IsNullOrEmpty(AssignerForm) && HasItemsManagedByBatchOrSerials(form);
        }

        /// <summary>
        /// In add mode the result depends only on batch or serial items. Otherwise, if AssgForm
        /// names a form, that form is brought to the front and the entry is hidden. If the lookup
        /// fails, the entry shows when batch or serial items exist. An empty AssgForm gives false.
        /// </summary>
        private bool SelectorFull(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (eventInfo.Row <= 0)
                return false;
            if (form.Mode == BoFormMode.fm_ADD_MODE)
            {
                return HasItemsManagedByBatchOrSerials(form);
            }

            string AssignerForm = form.DataSources.UserDataSources.Item("AssgForm").Value.Trim();
            if (!string.IsNullOrEmpty(AssignerForm))
            {
                try
                {
                    // When Item fails, this assignment never happens, so the catch still checks
                    // the original pick receipt form.
                    form = ConnectionHolder.Application.Forms.Item(AssignerForm);
                    form.Select();
                    return false;
                }
                catch
                {
                    return HasItemsManagedByBatchOrSerials(form);
                }
            }

            return false;
        }

        private string GetMenuUid(Form form, PContextMenuInfo eventInfo)
        {
            // The prefix is joined directly to the form UID with no separator, and only the row
            // follows a '|'.
            return $"{OpenPickReceiptSelector}{eventInfo.FormUID}|{eventInfo.Row}";
        }

        /// <summary>
        /// Applies only to the preRqIMtx matrix. When the row validates, the row number is stored
        /// under this form's UniqueID and replaces any earlier value.
        /// </summary>
        private bool IsPickedItemsMenuItemEnable(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (eventInfo.ItemUID == "preRqIMtx")
            {
                if (ValidateRequiredItem(eventInfo, ref udo))
                {
                    var uniqueID = form.UniqueID;

                    if (PickReceiptRowNumbers.ContainsKey(uniqueID))
                    {
                        PickReceiptRowNumbers[uniqueID] = eventInfo.Row;
                    }
                    else
                    {
                        PickReceiptRowNumbers.Add(uniqueID, eventInfo.Row);
                    }

                    return true;
                }

                return false;
            }

            return false;
        }


        /// <summary>
        /// Clicks from other form types are ignored. The manager first evaluates the registered
        /// entries. Matrix entries are added only for preRqIMtx when the form is not in view mode,
        /// and the shared matrix collection is initialized once, on first need. FinalInitializeMenu
        /// must run last.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx != "DORBEFEN_PickReceipt")
            {
                return;
            }

            var form = eventInfo.CurrentForm;
            _contextMenuManager.BeforeRightClickEx(form, eventInfo);
            if (eventInfo.ItemUID == "preRqIMtx" &&
                form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    MatrixContextMenuManager.InitializeMatrixCollection();
                }

                MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo,
                    _contextMenuManager.CreationManager);
            }

            _contextMenuManager.FinalInitializeMenu(form);
        }


        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx != "DORBEFEN_PickReceipt")
            {
                return;
            }

            var form = eventInfo.CurrentForm;
            _contextMenuManager.AfterRightClickEx(form);
        }

        /// <summary>
        /// The row must be at least 1 and the form must be a pick receipt. If the caller passes no
        /// document, one is loaded from the form and written back through ref. RequiredItems.Count
        /// must exceed row-1: with 2 lines, row 2 passes and row 3 is rejected. Each failure shows
        /// a translated error on the status bar.
        /// </summary>
        private bool ValidateRequiredItem(PContextMenuInfo eventInfo, ref IUDOBean udo)
        {
            if (eventInfo.Row <= 0)
                return false;

            var form = eventInfo.CurrentForm;
            if (form.TypeEx != "DORBEFEN_PickReceipt")
            {
                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_InvalidFormError"),
                    BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return false;
            }
            
            if (udo == null)
            {
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otDocumentPickReceipt) as IPickReceipt;
                (udo as UIUDOBean).LoadFromForm(form);
            }
            if (udo == null)
            {
                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_InvalidUdoDataError"),
                    BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return false;
            }

            if ((udo as IPickReceipt).RequiredItems.Count <= eventInfo.Row - 1)
            {
                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_InvalidRowNoError"),
                    BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return false;
            }

            (udo as IPickReceipt).RequiredItems.SetCurrentLine(eventInfo.Row - 1);
            
            if (string.IsNullOrEmpty((udo as IPickReceipt).RequiredItems.U_ItemCode))
            {
                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_IncorrectRequiredItemDataError"),
                    BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true at the first required line whose item's manage type is "B" or "S". Lines
        /// without an item code are skipped, and an empty list gives false.
        /// </summary>
        private bool HasItemsManagedByBatchOrSerials(Form form)
        {
            bool v = false;

            try
            {
                IPickReceipt udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otDocumentPickReceipt);
                form.Freeze(true);
                (udo as IUIPickReceipt).LoadFromForm(form);
                foreach (IPickReceiptRequiredItems requiredItem in udo.RequiredItems)
                {
                    if (!string.IsNullOrEmpty(requiredItem.U_ItemCode))
                    {
                        string type = ItemUtils.GetItemManageType(string.Empty, requiredItem.U_ItemCode);
                        if (type == "B" || type == "S")
                        {
                            v = true;
                            break;
                        }
                    }
                }

                return v;
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
