/*
 * Builds and drives the right-click menu of the pick receipt form. The constructor registers each
 * menu entry with a ContextMenuManager, paired with a predicate that decides whether it shows for
 * the clicked form and row. Dynamic entries also get a callback that builds a per-row menu ID. On
 * the before-event the manager evaluates the predicates, matrix entries are added for the
 * required-items matrix outside view mode, and the menu is finalized. Several predicates load a
 * pick receipt document from the form, freezing the form while they read it, and the chosen
 * required-items row is kept per form in a shared static dictionary.
 */
using System.Collections.Generic;
using Autofac;
using CylaLia.Core;
using CylaLia.Core.ActionManagement;
using CylaLia.Core.Attributes;
using CylaLia.Core.Authorization;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Tables;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.Context;
using CylaLia.ProcessForce.Production.Operations;
using CylaLia.ProcessForce.QPP.Documents;
using CylaLia.ProcessForce.QPP.Documents.Operations;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    partial class PickReceiptContextMenuInitializer : ApplicationRightClickEvent

    {
        /// <summary>
        /// Maps a form's UniqueID to the 1-based required-items row recorded when the
        /// substitute-line entry was enabled. Each such click overwrites the earlier value. The
        /// dictionary is static, so all instances share it, and this class never removes entries.
        /// </summary>
        internal static Dictionary<string, int> PickReceiptRowNumbers = new Dictionary<string, int>();

        public PickReceiptContextMenuInitializer()
        {
            // Both assigner entries pass the same second argument but different predicates.
            // SelectorEmpty covers the case where no assigner form is recorded and SelectorFull
            // the case where one is, so at most one of them normally shows.
            _contextMenuManager = new ContextMenuManager(false);
            //empty selector
            //empty item selector
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_PickReceipr_OpenAssigner", ContextMenuType.String, ContextMenuItemType.Dynamic, SelectorEmpty, GetMenuUid).Initialize());
            //full selector
            //full itemselector
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_PickReceipr_OpenAssigner", ContextMenuType.String, ContextMenuItemType.Dynamic, SelectorFull, GetMenuUid).Initialize());

            // Entries with a fixed first argument are static. The dynamic ones pass string.Empty
            // and get their ID from the callback at click time.
            _contextMenuManager.Add(new ContextMenuItem(PickedItemsAddSubstituteID, "DORBEFEN_PickOrderAddSubstituteLine", ContextMenuType.String, ContextMenuItemType.Static, IsPickedItemsMenuItemEnable).Initialize());
            _contextMenuManager.Add(new ContextMenuItem(Create_Production_Goods_Receipt_MenuUID, Create_Production_Goods_Receipt_MenuUID, ContextMenuType.String, ContextMenuItemType.Static, IsGoodsReceiptFromProduction).Initialize());
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, CreateQualityControlTestMenuUID, ContextMenuType.String, ContextMenuItemType.Dynamic, HasDataRowsAndFormIsInOkMode, GetMatrixMenuCreateRowUid).Initialize());
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, OpenExsitingQualityControlTestMenuUID, ContextMenuType.String, ContextMenuItemType.Dynamic, HasQCTData, GetMatrixMenuOpenRowUid).Initialize());
            _contextMenuManager.Add(new ContextMenuItem(ReceiptShortageMenuUID, ReceiptShortageMenuUID, ContextMenuType.String, ContextMenuItemType.Static, HasData).Initialize());
        }

        private string GetMatrixMenuOpenRowUid(Form form, PContextMenuInfo eventInfo)
        {
            // The ID carries the form and row, e.g. form "F_12", row 3 gives
            // OpenExsitingQualityControlTestMenuUID followed by "|F_12|3".
            return $"{OpenExsitingQualityControlTestMenuUID}|{eventInfo.FormUID}|{eventInfo.Row}";
        }

        private string GetMatrixMenuCreateRowUid(Form form, PContextMenuInfo eventInfo)
        {
            return $"{CreateQualityControlTestMenuUID}|{eventInfo.FormUID}|{eventInfo.Row}";
        }

        /// <summary>
        /// Matrix rows are 1-based while the DB data source is 0-based, so row N reads index N-1.
        /// Example: with a data source size of 2, row 2 reads index 1 and is valid, but row 3 gives
        /// 2 &lt; 2 and returns false. Row 0 also returns false.
        /// </summary>
        private bool HasQCTData(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            var visualForm = form;
            var ds = visualForm.DataSources.DBDataSources.Item("@DORBEFEN_PRE1");

            var isValidRow = (eventInfo.Row - 1) < ds.Size && eventInfo.Row > 0;

            if (isValidRow)
            {
                var itemCode = ds.GetValue("U_ItemCode", eventInfo.Row - 1);
                var docEntry = ds.GetValue("DocEntry", eventInfo.Row - 1);
                int docEntryAsInt = 0;

                // An empty or non-numeric DocEntry parses to 0. That is treated as an unsaved
                // document, so no test lookup is made.
                int.TryParse(docEntry, out docEntryAsInt);
                if (docEntryAsInt != 0)
                {
                    var formUid = visualForm.UniqueID;
                    var hasQct = QualityControlTestTools.QCTestExistsForTransactionType(itemCode, docEntryAsInt, "PR", 0);
                    if (hasQct)
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }

            return false;
        }

        private bool HasData(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            // Always returns true, so the shortage entry is offered on every right-click this
            // handler processes.
            return true;
        }

        /// <summary>
        /// Unlike HasQCTData, this does not check the row against the data source size. Any
        /// positive row in OK mode qualifies.
        /// </summary>
        private bool HasDataRowsAndFormIsInOkMode(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode != BoFormMode.fm_OK_MODE)
            {
                return false;
            }

            if (eventInfo.Row <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The entry shows only in OK mode and only when the document loaded from the form lists
        /// the given code among its output document types.
        /// </summary>
        private bool IsGoodsReceiptFromProduction(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode != BoFormMode.fm_OK_MODE)
                return false;

            try
            {
                IPickReceipt document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt);
                // The form is frozen while it is read into the document. The finally block
                // unfreezes it even if loading throws.
                form.Freeze(true);
                ((UIUDOBean)(document as IUIPickReceipt)).LoadFromForm(form);

                var outDocumentTypes = (document as IUIPickReceipt).GetOutputDocumentTypes();

                if (outDocumentTypes.Contains("11111112222"))
                    return true;

                return false;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Shows only for a data row, outside add mode, when the "AssgForm" user data source is
        /// blank. It also needs at least one required item that is batch or serial managed.
        /// </summary>
        private bool SelectorEmpty(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            var MBSRow = eventInfo.Row > 0;

            if (!MBSRow)
                return false;

            if (form.Mode == BoFormMode.fm_ADD_MODE)
                return false;

            var assgFormId = form.DataSources.UserDataSources.Item("AssgForm").Value.Trim();

            if (string.IsNullOrEmpty(assgFormId))
                return HasItemsManagedByBatchOrSerials(form);
            else
                return false;
        }

        /// <summary>
        /// In add mode the result depends only on the batch/serial check. Otherwise, if an assigner
        /// form ID is recorded, that form is brought to the front and this entry is hidden. If
        /// looking the form up throws, `form` was not reassigned, so the batch/serial check runs on
        /// the pick receipt form. With no recorded ID it returns false.
        /// </summary>
        private bool SelectorFull(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            var MBSRow = eventInfo.Row > 0;

            if (!MBSRow)
                return false;

            if (form.Mode == BoFormMode.fm_ADD_MODE)
                return HasItemsManagedByBatchOrSerials(form);

            var assgFormId = form.DataSources.UserDataSources.Item("AssgForm").Value.Trim();

            if (!string.IsNullOrEmpty(assgFormId))
            {
                try
                {
                    form = Connection.ConnectionHolder.Application.Forms.Item(assgFormId);
                    form.Select();
                    return false;
                }
                catch
                {
                    return HasItemsManagedByBatchOrSerials(form);
                }
            }
            else
                return false;
        }

        private string GetMenuUid(Form form, PContextMenuInfo eventInfo)
        {
            // No separator goes between the prefix and the form UID. Example: FormUID "F_5" and
            // row 2 give OpenPickReceiptSelector + "F_5|2".
            return string.Concat(OpenPickReceiptSelector, eventInfo.FormUID, "|", eventInfo.Row.ToString());
        }

        /// <summary>
        /// Applies only to the "preRqIMtx" matrix. When the row passes validation, the predicate
        /// stores that row under the form's UniqueID before enabling the entry, replacing any
        /// earlier value.
        /// </summary>
        private bool IsPickedItemsMenuItemEnable(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (eventInfo.ItemUID == "preRqIMtx")
            {
                if (ValidateRequiredItem(eventInfo, ref udo))
                {
                    var formUID = form.UniqueID;
                    if (PickReceiptRowNumbers.ContainsKey(formUID))
                        PickReceiptRowNumbers[formUID] = eventInfo.Row;
                    else
                        PickReceiptRowNumbers.Add(formUID, eventInfo.Row);

                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            #region Global Variable Initialization

            //Form is set to form, where current selected row have been selected. In some cases, this isn't active window.
            #endregion Global Variable Initialization
            if (formTypeEx == "DORBEFEN_PickReceipt")
            {
                var form = eventInfo.CurrentForm;
                // The order matters. The manager first evaluates its registered entries, then
                // matrix entries are added through its CreationManager, and only then is the menu
                // finalized. The matrix collection is initialized lazily on first use.
                _contextMenuManager.BeforeRightClickEx(form, eventInfo);
                if (eventInfo.ItemUID == "preRqIMtx" && form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                }

                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            #region Global Variable Initialization

            //Form is set to form, where current selected row have been selected. In some cases, this isn't active window.

            #endregion Global Variable Initialization

            if (formTypeEx == "DORBEFEN_PickReceipt")
            {
                var form = eventInfo.CurrentForm;
                // Lets the manager handle the after-event for the same form. Other form types are
                // ignored.
                _contextMenuManager.AfterRightClickEx(form);
            }
        }

        /// <summary>
        /// Uses the caller's udo when one is passed in; otherwise it creates one from the form and
        /// hands it back through ref. Each failed check shows a translated error on the status bar
        /// and returns false. For the row check, with 3 required items row 4 fails because 3 &lt;=
        /// 3. On a valid row the current line is set to Row-1 before the item code is read.
        /// </summary>
        private bool ValidateRequiredItem(PContextMenuInfo eventInfo, ref IUDOBean udo)
        {
            if (eventInfo.Row <= 0)
                return false;

            var pickReceiptForm = eventInfo.CurrentForm;

            if (pickReceiptForm.TypeEx != "DORBEFEN_PickReceipt")
            {
                Connection.ConnectionHolder.Application.StatusBar.SetText(Translations.Translation.GetTranslatedMessage("DORBEFEN_PickOrder_InvalidFormError"),
                        BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Error);

                return false;
            }
            if (udo == null)
            {
                // The `as` cast can yield null, and the following check catches that.
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt) as IPickReceipt;
                (udo as UIUDOBean).LoadFromForm(pickReceiptForm);
            }

            if (udo == null)
            {
                Connection.ConnectionHolder.Application.StatusBar.SetText(Translations.Translation.GetTranslatedMessage("DORBEFEN_PickOrder_InvalidUdoDataError"),
                    BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);

                return false;
            }
            // Rejects rows beyond the loaded required items, comparing the 1-based row against the
            // 0-based count.
            if (((udo as IPickReceipt).RequiredItems).Count <= eventInfo.Row - 1)
            {
                Connection.ConnectionHolder.Application.StatusBar.SetText(Translations.Translation.GetTranslatedMessage("DORBEFEN_PickOrder_InvalidRowNoError"),
                   BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return false;
            }

            (udo as IPickReceipt).RequiredItems.SetCurrentLine(eventInfo.Row - 1);

            // Reads U_ItemCode from the line selected just above, so SetCurrentLine must run
            // first.
            if (string.IsNullOrEmpty((udo as IPickReceipt).RequiredItems.U_ItemCode))
            {
                Connection.ConnectionHolder.Application.StatusBar.SetText(Translations.Translation.GetTranslatedMessage("DORBEFEN_PickOrder_IncorrectRequiredItemDataError"),
                    BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads the document from the frozen form and scans its required items, skipping blank
        /// item codes. It stops at the first item whose manage type is "B" or "S". The finally
        /// block unfreezes the form even if loading or the type lookup throws.
        /// </summary>
        private bool HasItemsManagedByBatchOrSerials(Form form)
        {
            var result = false;

            try
            {
                IPickReceipt udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt);
                form.Freeze(true);
                ((UIUDOBean)(udo as IUIPickReceipt)).LoadFromForm(form);

                foreach (var pickReceiptRequiredItem in udo.RequiredItems)
                {
                    if (!string.IsNullOrEmpty(pickReceiptRequiredItem.U_ItemCode))
                    {
                        var type = ItemUtils.GetItemManageType(string.Empty, pickReceiptRequiredItem.U_ItemCode);

                        if (type == "B" || type == "S")
                        {
                            result = true;
                            break;
                        }
                    }
                }

                return result;
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
