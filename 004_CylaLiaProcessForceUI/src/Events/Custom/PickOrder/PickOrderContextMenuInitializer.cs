/*
 * Builds and drives the right-click menu for forms of type DORBEFEN_PickOrder. The constructor
 * registers five entries with a context menu manager, and each entry is paired with a delegate
 * that decides whether it is enabled. Before a right-click, the manager prepares the menu; matrix
 * entries are added when the click is on the required-items matrix outside view mode, and then the
 * menu is finalized. After a right-click, control goes back to the manager. Checking a
 * picked-items entry also writes the clicked row, the required line number and the form UID into
 * static fields of PickOrderForm and PickOrderPickedItemsForm.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using SAPbouiCOM;
using System.Collections.Generic;



namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
  [EnableEvent("DORBEFEN_PickOrder")]
  internal partial class PickOrderContextMenuInitializer : ApplicationRightClickEvent
  {
    public PickOrderContextMenuInitializer()
    {
      _contextMenuManager = new ContextMenuManager(false);
      // This entry is dynamic with an empty first argument, so its UID comes from
      // GetOpenAssignerMenuItemUid and can change with each form and row.
      _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_PickReceipr_OpenAssigner", ContextMenuType.String, ContextMenuItemType.Dynamic, new ContextMenuItem.IsEnabledDelegate(this.IsOpenAssignerMenuItemEnable), new ContextMenuItem.GetMenuItemUidDelegate(this.GetOpenAssignerMenuItemUid)), 0);
      // This entry and the next share IsPickedItemsMenuItemEnable, so both are enabled only on a
      // valid row of the required-items matrix.
      _contextMenuManager.Add(new ContextMenuItem("PickOrderShowPickedItemsMenu", "DORBEFEN_PickOrderPickedItemsContextMenuName", ContextMenuType.String, ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(this.IsPickedItemsMenuItemEnable), (ContextMenuItem.GetMenuItemUidDelegate) null), 2);
      _contextMenuManager.Add(new ContextMenuItem("PickedItemsAddSubstituteID", "DORBEFEN_PickOrderAddSubstituteLine", ContextMenuType.String, ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(this.IsPickedItemsMenuItemEnable), (ContextMenuItem.GetMenuItemUidDelegate) null), 0);
      // This entry and the next pass the same constant as both their first and second arguments.
      _contextMenuManager.Add(new ContextMenuItem(PickOrderContextMenuInitializer.Create_Delivery_Note_MenuUID, PickOrderContextMenuInitializer.Create_Delivery_Note_MenuUID, ContextMenuType.String, ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(this.IsCreateDeliveryNoteItemsMenuItemEnable), (ContextMenuItem.GetMenuItemUidDelegate) null), 3);
      _contextMenuManager.Add(new ContextMenuItem(PickOrderContextMenuInitializer.Create_Production_Goods_Issue_MenuUID, PickOrderContextMenuInitializer.Create_Production_Goods_Issue_MenuUID, ContextMenuType.String, ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(this.IsCreateProductionGoodsItemsMenuItemEnable), (ContextMenuItem.GetMenuItemUidDelegate) null), 3);
    }

    /// <summary>
    /// Enabled only in OK mode, and only when the pick order loaded from the form lists "15" among
    /// its output document types. In any other mode it returns false without loading.
    /// </summary>
    private bool IsCreateDeliveryNoteItemsMenuItemEnable(
      Form form,
      ref IUDOBean udo,
      PContextMenuInfo eventInfo)
    {
      IUIPickOrder iuiPickOrder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otPickOrder);
      bool flag1;
      if (form.Mode == BoFormMode.fm_OK_MODE)
      {
        try
        {
          // The finally block unfreezes the form even when LoadFromForm or GetOutputDocumentTypes
          // throws, so a failed load never leaves the form frozen.
          form.Freeze(true);
          ((UIUDOBean) iuiPickOrder).LoadFromForm(form);
          flag1 = iuiPickOrder.GetOutputDocumentTypes().Contains("15");
        }
        finally
        {
          form.Freeze(false);
        }
      }
      else
        return false;
      return flag1;
    }

    /// <summary>
    /// Works the same way as the delivery-note check, but is enabled when either of the two listed
    /// output type codes is present.
    /// </summary>
    private bool IsCreateProductionGoodsItemsMenuItemEnable(
      Form form,
      ref IUDOBean udo,
      PContextMenuInfo eventInfo)
    {
      IUIPickOrder iuiPickOrder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otPickOrder);
      bool flag1;
      if (form.Mode == BoFormMode.fm_OK_MODE)
      {
        try
        {
          form.Freeze(true);
          ((UIUDOBean) iuiPickOrder).LoadFromForm(form);
          List<string> outputDocumentTypes = iuiPickOrder.GetOutputDocumentTypes();
          flag1 = outputDocumentTypes.Contains("11111111111") || outputDocumentTypes.Contains("11111113333");
        }
        finally
        {
          form.Freeze(false);
        }
      }
      else
        return false;
      return flag1;
    }

    /// <summary>
    /// The rule depends on the form mode. In add mode it checks the document's lines. In any other
    /// mode the AssgForm user data source holds the UID of a form opened earlier, and the entry is
    /// enabled only when no such form is still open.
    /// </summary>
    private bool IsOpenAssignerMenuItemEnable(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
    {
      if (form.Mode == BoFormMode.fm_ADD_MODE)
      {
        API.Documents.PickOrder.IPickOrder pickOrder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otPickOrder) as API.Documents.PickOrder.IPickOrder;
        ((object) pickOrder as UIUDOBean).LoadFromForm(form);
        ((IUDOChildBean) pickOrder.RequiredItems).SetCurrentLine(0);
        return !string.IsNullOrEmpty(pickOrder.RequiredItems.U_ItemCode) && this.HasItemsManagedByBatchOrSerials(pickOrder);
      }
      // When the stored UID is empty, no assigner form has been recorded, so the entry stays
      // available.
      string str = form.DataSources.UserDataSources.Item("AssgForm").Value.Trim();
      if (string.IsNullOrEmpty(str))
        return true;
      try
      {
        // If the form exists, it is brought to the front and the entry is disabled so a second one
        // is not opened. If the lookup throws, the form is taken as closed and the entry is
        // enabled again.
        form = ConnectionHolder.Application.Forms.Item(str);
        form.Select();
        return false;
      }
      catch
      {
        return true;
      }
    }

    private bool IsPickedItemsMenuItemEnable(
      Form form,
      ref IUDOBean udo,
      PContextMenuInfo eventInfo)
    {
      // Only right-clicks on the porRqIMtx matrix qualify. A valid row is kept in
      // PickOrderForm.RequiredItemsRowNo for use once the menu is chosen.
      if (!(eventInfo.ItemUID == "porRqIMtx"))
        return false;
      if (this.ValidateRequiredItem(eventInfo, ref udo))
      {
        PickOrderForm.RequiredItemsRowNo = eventInfo.Row;
        return true;
      }
      return false;
    }

    /// <summary>
    /// The UID joins the selector prefix, the form UID, a pipe and the row. For example, form "F_7"
    /// and row 3 give the prefix followed by "F_7|3".
    /// </summary>
    private string GetOpenAssignerMenuItemUid(Form form, PContextMenuInfo eventInfo) => PickOrderContextMenuInitializer.OpenPickOrderSelector + eventInfo.FormUID + "|" + eventInfo.Row.ToString();

    public override void OnRightClickBefore(
      ref PContextMenuInfo eventInfo,
      bool BubbleEvent,
      string formTypeEx)
    {
      if (formTypeEx == "DORBEFEN_PickOrder")
      {
        Form currentForm = eventInfo.CurrentForm;
        // The general menu is prepared first, matrix entries are added to the same creation
        // manager, and FinalInitializeMenu runs last.
        this._contextMenuManager.BeforeRightClickEx(currentForm, eventInfo, (List<ContextMenuItem>) null);
        if (eventInfo.ItemUID == "porRqIMtx" && currentForm.Mode != BoFormMode.fm_VIEW_MODE)
        {
          // The shared matrix collection is built once, on the first right-click that needs it.
          if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
            MatrixContextMenuManager.InitializeMatrixCollection();
          MatrixContextMenuManager.InitializeContextMenuEx(currentForm.TypeEx, eventInfo, this._contextMenuManager.CreationManager);
        }
        this._contextMenuManager.FinalInitializeMenu(currentForm);
      }
    }

    public override void OnRightClickAfter(
      ref PContextMenuInfo eventInfo,
      bool BubbleEvent,
      string formTypeEx)
    {
      if (!(formTypeEx == "DORBEFEN_PickOrder"))
        return;
      Form currentForm = eventInfo.CurrentForm;
      this._contextMenuManager.AfterRightClickEx(currentForm);
    }

    private bool ValidateRequiredItem(PContextMenuInfo eventInfo, ref IUDOBean udo)
    {
      if (eventInfo.Row <= 0)
        return false;
      Form currentForm = eventInfo.CurrentForm;
      if (currentForm.TypeEx != "DORBEFEN_PickOrder")
      {
        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_InvalidFormError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
        return false;
      }
      // Because udo is passed by ref, a document loaded here goes back to the caller and is reused
      // on later calls. The null check below catches the case where the as cast fails.
      if (udo == null)
      {
        udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otPickOrder) as API.Documents.PickOrder.IPickOrder;
        ((object) udo as UIUDOBean).LoadFromForm(currentForm);
      }
      if (udo == null)
      {
        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_InvalidUdoDataError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
        return false;
      }
      if (((IUDOChildBean) (udo as API.Documents.PickOrder.IPickOrder).RequiredItems).Count <= eventInfo.Row - 1)
      {
        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_InvalidRowNoError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
        return false;
      }
      ((IUDOChildBean) (udo as API.Documents.PickOrder.IPickOrder).RequiredItems).SetCurrentLine(eventInfo.Row - 1);
      if (string.IsNullOrEmpty((udo as API.Documents.PickOrder.IPickOrder).RequiredItems.U_ItemCode))
      {
        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_IncorrectRequiredItemDataError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
        return false;
      }
      // The line's own U_LineNum is stored, not the row position, so the picked-items form points
      // to the right line even if it differs from the row.
      PickOrderPickedItemsForm.RequiredItemLineNo = ((IUDOChildBean) (udo as API.Documents.PickOrder.IPickOrder).RequiredItems).U_LineNum;
      PickOrderPickedItemsForm.PickOrderFormUid = eventInfo.FormUID;
      return true;
    }

    /// <summary>
    /// Returns true at the first non-empty item code whose manage type is "B" or "S". Lines without
    /// an item code are skipped, so an empty document returns false.
    /// </summary>
    private bool HasItemsManagedByBatchOrSerials(
      API.Documents.PickOrder.IPickOrder porderudo)
    {
      bool flag = false;
      foreach (API.Documents.PickOrder.IPickOrderRequiredItems requiredItem in (IEnumerable<API.Documents.PickOrder.IPickOrderRequiredItems>) porderudo.RequiredItems)
      {
        if (!string.IsNullOrEmpty(requiredItem.U_ItemCode))
        {
          string str = ItemUtils.GetItemManageType(string.Empty, requiredItem.U_ItemCode);
          if (str == "B" || str == "S")
          {
            flag = true;
            break;
          }
        }
      }
      return flag;
    }
  }
}
