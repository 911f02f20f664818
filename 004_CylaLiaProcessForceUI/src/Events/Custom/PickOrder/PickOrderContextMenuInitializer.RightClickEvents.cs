/*
 * Builds and drives the right-click menu of the pick order form. The constructor registers menu
 * items with a context menu manager, and each item gets a predicate that decides on every click
 * whether it is enabled. One item is dynamic and gets its UID from GetOpenAssignerMenuItemUid on
 * each click. On the before-right-click event the manager evaluates the registered items, adds
 * extra entries for the required items matrix, and then finalizes the menu; the after event hands
 * the form back to the manager. The predicates rebuild a pick order object from the form as
 * needed, and ValidateRequiredItem records the clicked line in static fields of the pick order
 * forms so the later menu action can use it.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using SAPbouiCOM;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    partial class PickOrderContextMenuInitializer : ApplicationRightClickEvent
    {
        public  PickOrderContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
            // This item has no fixed UID; GetOpenAssignerMenuItemUid builds one per click, so each
            // form and row gets its own entry.
            _contextMenuManager.Add(new ContextMenuItem(string.Empty,
                                "DORBEFEN_PickReceipr_OpenAssigner",
                                ContextMenuType.String,
                                ContextMenuItemType.Dynamic,
                                IsOpenAssignerMenuItemEnable,
                                GetOpenAssignerMenuItemUid), 0);


            // The picked-items entry and the substitute-line entry share one predicate, so both
            // are enabled only on a valid required item row that has an item code.
            _contextMenuManager.Add(new ContextMenuItem("PickOrderShowPickedItemsMenu",
                                    "DORBEFEN_PickOrderPickedItemsContextMenuName", //localized name
                                    ContextMenuType.String,
                                    ContextMenuItemType.Static,
                                    IsPickedItemsMenuItemEnable), 2);


            _contextMenuManager.Add(new ContextMenuItem("PickedItemsAddSubstituteID",
                                    "DORBEFEN_PickOrderAddSubstituteLine", //localized name
                                    ContextMenuType.String,
                                    ContextMenuItemType.Static,
                                    IsPickedItemsMenuItemEnable), 0);

            // The delivery note and production goods issue entries use their UID constant as the
            // name key as well.
            _contextMenuManager.Add(new ContextMenuItem(Create_Delivery_Note_MenuUID,
                                    Create_Delivery_Note_MenuUID, //localized name
                                    ContextMenuType.String,
                                    ContextMenuItemType.Static,
                                    IsCreateDeliveryNoteItemsMenuItemEnable), 3);

            _contextMenuManager.Add(new ContextMenuItem(Create_Production_Goods_Issue_MenuUID,
                                    Create_Production_Goods_Issue_MenuUID, //localized name
                                    ContextMenuType.String,
                                    ContextMenuItemType.Static,
                                    IsCreateProductionGoodsItemsMenuItemEnable), 3);
        }

        /// <summary>
        /// Enabled only in OK mode, that is, on a loaded document with no pending changes, and only
        /// when the output document types of the pick order read from the form include "15". The
        /// form is frozen while it is read, and the finally unfreezes it even when loading throws;
        /// any such exception still reaches the caller.
        /// </summary>
        private bool IsCreateDeliveryNoteItemsMenuItemEnable(Form form, ref IUDOBean udo, Core.UI.Events.PContextMenuInfo eventInfo)
        {
            IUIPickOrder porder = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder);
            if (form.Mode == BoFormMode.fm_OK_MODE)
            {
                try
                {
                    form.Freeze(true);
                    porder.LoadFromForm(form);
                    return porder.GetOutputDocumentTypes().Contains("15");
                }
                finally
                {
                    form.Freeze(false);
                }
            }

            return false;

        }

        /// <summary>
        /// Follows the same pattern as the delivery note check, but is enabled when either of two
        /// output type codes is present.
        /// </summary>
        private bool IsCreateProductionGoodsItemsMenuItemEnable(Form form, ref IUDOBean udo, Core.UI.Events.PContextMenuInfo eventInfo)
        {
            IUIPickOrder porder = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder);
            if (form.Mode == BoFormMode.fm_OK_MODE)
            {
                try
                {
                    form.Freeze(true);
                    porder.LoadFromForm(form);
                    var outputs = porder.GetOutputDocumentTypes();
                    return outputs.Contains("11111111111") ||
                    outputs.Contains("11111113333");
                }
                finally
                {
                    form.Freeze(false);
                }
            }

            return false;

        }

        /// <summary>
        /// In add mode the item is enabled only when the first required line has an item code and
        /// at least one required item is batch or serial managed. In other modes the "AssgForm"
        /// user data source holds the UID of an assigner form opened earlier. An empty value means
        /// there is no such form, so the item is enabled.
        /// </summary>
        private bool IsOpenAssignerMenuItemEnable(Form form, ref IUDOBean udo, Core.UI.Events.PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_ADD_MODE)
            {
                IPickOrder porder = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                porder.LoadFromForm(form);
                porder.RequiredItems.SetCurrentLine(0);
                if (String.IsNullOrEmpty(porder.RequiredItems.U_ItemCode)) return false;
                return HasItemsManagedByBatchOrSerials(porder);
            }

            string existingFormUID = form.DataSources.UserDataSources.Item("AssgForm").Value.Trim();
            if (string.IsNullOrEmpty(existingFormUID)) return true;

            try
            {
                // Forms.Item throws when no open form has that UID, and the catch turns that into
                // an enabled item. When the form does exist it is brought to the front and the
                // item is disabled. Reassigning form only changes the local parameter.
                form = ConnectionHolder.Application.Forms.Item(existingFormUID);
                form.Select();
                return false; //Form exist so it was selected and we don't create menu item etc ...
            }
            catch
            {
                return true; //Form doesn't exist and the menu can be still created and should have enabled
            }
        }


        /// <summary>
        /// Enabled only for clicks on the "porRqIMtx" matrix whose row passes ValidateRequiredItem.
        /// The clicked matrix row is then kept in PickOrderForm.RequiredItemsRowNo.
        /// </summary>
        private bool IsAssignPickedItemMenuItemEnable(Form form, ref IUDOBean udo, Core.UI.Events.PContextMenuInfo eventInfo)
        {
            if (eventInfo.ItemUID == "porRqIMtx")
            {
                if (ValidateRequiredItem(eventInfo, ref udo))
                {
                    PickOrderForm.RequiredItemsRowNo = eventInfo.Row;
                    return true;
                }

                return false;
            }

            return false;

        }

        /// <summary>
        /// Applies the same check and side effect as IsAssignPickedItemMenuItemEnable.
        /// </summary>
        private bool IsPickedItemsMenuItemEnable(Form form, ref IUDOBean udo, Core.UI.Events.PContextMenuInfo eventInfo)
        {
            if (eventInfo.ItemUID == "porRqIMtx")
            {
                if (ValidateRequiredItem(eventInfo, ref udo))
                {
                    PickOrderForm.RequiredItemsRowNo = eventInfo.Row;
                    return true;
                }
                return false;
            }
            return false;
        }


        /// <summary>
        /// For example, with form UID "F_12" and row 3 the result is OpenPickOrderSelector followed
        /// by "F_12|3".
        /// </summary>
        private string GetOpenAssignerMenuItemUid(Form form, Core.UI.Events.PContextMenuInfo eventInfo)
        {
            return OpenPickOrderSelector + eventInfo.FormUID + "|" + eventInfo.Row;
        }

        /// <summary>
        /// Runs only for the pick order form type. Matrix entries are added only for the required
        /// items matrix and never in view mode. FinalInitializeMenu is called after both kinds of
        /// items have been added, so it covers all of them.
        /// </summary>
        public override void OnRightClickBefore(ref Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

            if (formTypeEx == "DORBEFEN_PickOrder")
            {
                Form form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                //  Context menu for Pick Order required items matrix
                if (eventInfo.ItemUID == "porRqIMtx" && form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        //Method is called only once, then collection is initalized and all the other uses are only checking the bool flag
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    // The matrix entries are created through the manager's CreationManager, so
                    // they join the same menu that is being built.
                    Helpers.MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                }

                _contextMenuManager.FinalInitializeMenu(form);
            }

        }

        public override void OnRightClickAfter(ref Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_PickOrder")
            {
                Form form = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(form);
            }
        }

       

        /// <summary>
        /// Checks the clicked matrix row against the pick order. Matrix rows are 1-based, and a row
        /// of 0 or less fails without a message; every other failure shows a translated error in
        /// the status bar. When udo is null it is built from the form and handed back through the
        /// ref parameter, so the caller can reuse it.
        /// </summary>
        private bool ValidateRequiredItem(Core.UI.Events.PContextMenuInfo eventInfo, ref IUDOBean udo)
        {
            if (eventInfo.Row <= 0)
            {
                return false;
            }
            Form sapForm = eventInfo.CurrentForm;

            if (sapForm.TypeEx != "DORBEFEN_PickOrder")
            {
                ConnectionHolder.Application.StatusBar.SetText(
                    Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PickOrder_InvalidFormError"),
                    BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return false;
            }

            if (udo == null)
            {
                udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                (udo as API.Core.UIUDOBean).LoadFromForm(sapForm);
            }

            if (udo == null)
            {
                ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PickOrder_InvalidUdoDataError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return false;
            }


            // The row is 1-based while RequiredItems is 0-based. With 4 lines, rows 1 to 4 pass,
            // and row 5 fails because 4 <= 4.
            if ((udo as IPickOrder).RequiredItems.Count <= eventInfo.Row - 1)
            {
                ConnectionHolder.Application.StatusBar.SetText(
                    Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PickOrder_InvalidRowNoError"),
                    BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return false;
            }

            (udo as IPickOrder).RequiredItems.SetCurrentLine(eventInfo.Row - 1);
            if (string.IsNullOrEmpty((udo as IPickOrder).RequiredItems.U_ItemCode))
            {
                ConnectionHolder.Application.StatusBar.SetText(
                    Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PickOrder_IncorrectRequiredItemDataError"),
                    BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return false;
            }

            // Stores the line's U_LineNum rather than the matrix row, together with the form UID,
            // in static fields of PickOrderPickedItemsForm. The picked items form can then locate
            // the pick order line.
            PickOrderPickedItemsForm.RequiredItemLineNo = (udo as IPickOrder).RequiredItems.U_LineNum;
            PickOrderPickedItemsForm.PickOrderFormUid = eventInfo.FormUID;
            return true;

        }

        /// <summary>
        /// Returns true at the first required item with a code whose manage type is "B" or "S".
        /// Lines without an item code are skipped, and an empty list gives false. Each checked line
        /// makes one ItemUtils lookup.
        /// </summary>
        private bool HasItemsManagedByBatchOrSerials(IPickOrder porderudo)
        {
            bool hasItemsManagedByBatchOrSerials = false;
            foreach (var item in porderudo.RequiredItems)
            {
                if (!String.IsNullOrEmpty(item.U_ItemCode))
                {
                    string manageType = Core.DI.Tools.ItemUtils.GetItemManageType(string.Empty, item.U_ItemCode);
                    if (manageType == "B"
                    || manageType == "S")
                    {
                        hasItemsManagedByBatchOrSerials = true;
                        break;
                    }
                }
            }
            return hasItemsManagedByBatchOrSerials;
        }
    }
}
