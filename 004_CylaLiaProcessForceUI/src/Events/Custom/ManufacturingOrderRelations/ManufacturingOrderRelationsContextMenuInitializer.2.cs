/*
 * Adds a per-row delete entry to the right-click menu of the DataGrid on "DORBEFEN_MORRel" forms.
 * The constructor registers one dynamic menu item with a context menu manager. The before-click
 * handler passes the click to the manager and finalizes the menu, and the after-click handler
 * hands the form back to it.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;
    using CylaLia.Core.UI.Attributes;

    [EnableEvent("DORBEFEN_MORRel")]
    class ManufacturingOrderRelationsContextMenuInitializer : ApplicationRightClickEvent
    {
        public ManufacturingOrderRelationsContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
            _contextMenuManager.Add(
            new ContextMenuItem(String.Empty,
            "DORBEFEN_MatrixContextMenuDel",
            ContextMenuType.String,
            ContextMenuItemType.Dynamic,
            IsMatrixMenuAddEnabled,
            GetMatrixMenuDelUid));
        }

        /// <summary>
        /// Builds the menu UID from a prefix, the form UID and the clicked row. For example, form
        /// "F_12" and row 3 give "MorRelDel|F_12|3", so each row gets its own id.
        /// </summary>
        private string GetMatrixMenuDelUid(Form form, PContextMenuInfo eventInfo)
        {
            return "MorRelDel|" + eventInfo.FormUID + "|" + eventInfo.Row.ToString();
        }

        private bool IsMatrixMenuAddEnabled(Form form, ref API.Core.IUDOBean udo, PContextMenuInfo eventInfo)
        {
            // The entry is offered only when the click lands on the item "DataGrid".
            return eventInfo.ItemUID == "DataGrid";
        }

        [Log]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_MORRel")
            {
                var form = eventInfo.CurrentForm;
                // The manager gets the click details before the menu is finalized for this form.
                _contextMenuManager.BeforeRightClickEx(form, eventInfo);
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        [Log]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_MORRel")
            {
                var form = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
