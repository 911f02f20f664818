/*
 * Builds the right-click menu for forms of type "DORBEFEN_Operation". The constructor registers a
 * Duplicate entry and add/delete entries for the grid "respeopGrd" once, on a manager kept for the
 * object's lifetime. Before each right-click, the manager evaluates these entries against the form
 * and the clicked item. Matrix-specific entries are then added for the "Parameters" and
 * "Resources" items, and the menu is finalized. After the click, only the manager's after-click
 * step runs.
 */
using System;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation;
[CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Operation")]
class OperationContextMenuInitializer:CylaLia.Core.UI.Events.ApplicationRightClickEvent
{
    private CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuManager _contextMenuManager;
    public OperationContextMenuInitializer()
    {
        _contextMenuManager = new(false);
        _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_Duplicate", "DORBEFEN_Operation_Duplicate_Menu_Item", ContextMenuType.String, ContextMenuItemType.Static,IsDuplicateContextMenuEnable, null),0);
        // Dynamic items pass an empty id and get their id from the callback on each click. The
        // delete item reuses IsMatrixMenuAddEnabled, so it shows exactly when the add item does.
        _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_MatrixContextMenuAdd", ContextMenuType.String, ContextMenuItemType.Dynamic, IsMatrixMenuAddEnabled, GetMatrixMenuAddUid),1);
        _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_MatrixContextMenuDel", ContextMenuType.String, ContextMenuItemType.Dynamic, IsMatrixMenuAddEnabled, GetMatrixMenuDelUid),1);
    }
    string GetMatrixMenuAddUid(SAPbouiCOM.Form form, CylaLia.Core.UI.Events.PContextMenuInfo eventInfo)
    {
        // The id encodes the form and the clicked row, so form "F1", row 3 gives
        // "OPResPropAdd|F1|3".
        return $"OPResPropAdd|{eventInfo.FormUID}|{eventInfo.Row}";
    }
    string GetMatrixMenuDelUid(SAPbouiCOM.Form form, CylaLia.Core.UI.Events.PContextMenuInfo eventInfo)
    {
        return $"OPResPropDel|{eventInfo.FormUID}|{eventInfo.Row}";
    }
    bool IsMatrixMenuAddEnabled(SAPbouiCOM.Form form, ref CylaLia.ProcessForce.API.Core.IUDOBean udo, CylaLia.Core.UI.Events.PContextMenuInfo eventInfo)
    {
        return eventInfo.ItemUID == "respeopGrd";
    }
    bool IsDuplicateContextMenuEnable(SAPbouiCOM.Form form, ref CylaLia.ProcessForce.API.Core.IUDOBean udo, CylaLia.Core.UI.Events.PContextMenuInfo eventInfo)
    {
        // Any other mode, such as find or add, hides Duplicate, so it is offered only for a record
        // already loaded on the form.
        if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE || form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
        {
            return true;
        }
        return false;
    }

    public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {
            SAPbouiCOM.Form form = null;
            try
            {
                // Right-clicks on any other form type are ignored here.
                if (formTypeEx == "DORBEFEN_Operation")
                {
                    form = eventInfo.CurrentForm;
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                    if (eventInfo.ItemUID == "Parameters" || eventInfo.ItemUID=="Resources")
                    {
                        // The shared matrix collection is built lazily, and the flag keeps it from
                        // being rebuilt on every click.
                        if (!Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            Helpers.MatrixContextMenuManager.InitializeMatrixCollection();
                        }
                        Helpers.MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo,_contextMenuManager.CreationManager);
                    }
                    // Finalizing comes after every item has been added, including the matrix ones.
                    _contextMenuManager.FinalInitializeMenu(form);
                }
            }
            catch (Exception) 
            {
                // The exception is rethrown unchanged, keeping its original stack trace.
                throw;
            }
    }
    public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {
            SAPbouiCOM.Form form = null;
            try
            {
                if (formTypeEx == "DORBEFEN_Operation")
                {
                    form = eventInfo.CurrentForm;
                    _contextMenuManager.AfterRightClickEx(form);
                }
            }
            catch (Exception) 
            {
                throw;
            }

    }
}
