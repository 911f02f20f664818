/*
 * Builds the right-click menu of the DORBEFEN_Operation form. It registers a static Duplicate item
 * and two dynamic items for the respeopGrd grid. The grid items' UIDs carry the action, form UID
 * and clicked row for OperationContextMenuEventHandler to parse. On each right-click the menu
 * manager is prepared, matrix items are added for the Parameters and Resources matrices, and the
 * menu is finalized; after the click the manager runs its after step.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
  [EnableEvent("DORBEFEN_Operation")]
  internal class OperationContextMenuInitializer : ApplicationRightClickEvent
  {
    public OperationContextMenuInitializer()
    {
      // Items are registered once in the constructor; each right-click only decides which ones are
      // enabled and what dynamic UIDs they get.
      _contextMenuManager = new ContextMenuManager(false);

      _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_Duplicate", "DORBEFEN_Operation_Duplicate_Menu_Item", ContextMenuType.String,
        ContextMenuItemType.Static, IsDuplicateContextMenuEnable), 0);

      // The add and delete items share IsMatrixMenuAddEnabled, so both appear only when the click
      // is on respeopGrd.
      _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_MatrixContextMenuAdd", ContextMenuType.String,
        ContextMenuItemType.Dynamic, IsMatrixMenuAddEnabled, GetMatrixMenuAddUid), 1);
      _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_MatrixContextMenuDel", ContextMenuType.String,
        ContextMenuItemType.Dynamic, IsMatrixMenuAddEnabled, GetMatrixMenuDelUid), 1);
    }

    private string GetMatrixMenuAddUid(SAPbouiCOM.Form form, PContextMenuInfo eventInfo)
    {
      // For example, form "F_5" and row 2 give "OPResPropAdd|F_5|2".
      return "OPResPropAdd" + "|" + eventInfo.FormUID + "|" + eventInfo.Row;
    }

    private string GetMatrixMenuDelUid(SAPbouiCOM.Form form, PContextMenuInfo eventInfo)
    {
      return "OPResPropDel" + "|" + eventInfo.FormUID + "|" + eventInfo.Row;
    }

    private bool IsMatrixMenuAddEnabled(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
    {
      return eventInfo.ItemUID == "respeopGrd";
    }

    private bool IsDuplicateContextMenuEnable(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
    {
      // Returns true only in OK or update mode, so a record in add, find or view mode cannot be
      // duplicated.
      if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE)
        return true;

      return false;
    }

    public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {
      // Right-clicks on other form types are ignored.
      if (formTypeEx == "DORBEFEN_Operation")
      {
        Form oForm = eventInfo.CurrentForm;
        _contextMenuManager.BeforeRightClickEx(oForm, eventInfo);

        if (eventInfo.ItemUID == "Parameters"
          || eventInfo.ItemUID == "Resources")
        {

          // The matrix collection is initialized on the first right-click on Parameters or
          // Resources and reused afterwards.
          if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
          {
            MatrixContextMenuManager.InitializeMatrixCollection();
          }
          MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
        }
        // Finalizing runs after the optional matrix setup, so matrix items added above are
        // included.
        _contextMenuManager.FinalInitializeMenu(oForm);
      }
    }

    public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {
      if (formTypeEx == "DORBEFEN_Operation")
      {
        Form oForm = eventInfo.CurrentForm;
        _contextMenuManager.AfterRightClickEx(oForm);
      }
    }
  }
}
