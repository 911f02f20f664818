/*
 * Adds a right-click delete entry to forms of type DORBEFEN_MORRel. The constructor registers one
 * dynamic item, with its enable check and id builder passed as callbacks, into a
 * ContextMenuManager. On each right-click on that form type, the before handler has the manager
 * prepare and then finalize the menu for the current form, and the after handler hands the form
 * back to it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using static CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuItem;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    [EnableEvent("DORBEFEN_MORRel")]
    internal partial class ManufacturingOrderRelationsContextMenuInitializer : ApplicationRightClickEvent
    {
        private ContextMenuManager _contextMenuManager;

        /// <summary>
        /// Builds the single "delete" entry.
        /// </summary>
        public ManufacturingOrderRelationsContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);

            _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_MatrixContextMenuDel",
                   ContextMenuType.String, ContextMenuItemType.Dynamic, IsMatrixMenuAddEnabled, GetMatrixMenuDelUid), 1);
        }

        private string GetMatrixMenuDelUid(Form form, PContextMenuInfo eventInfo)
        {
            // The id carries both the form and the clicked row, for example form UID F1 and row 3
            // give MorRelDel|F1|3.
            return $"MorRelDel|{eventInfo.FormUID}|{eventInfo.Row.ToString()}";
        }

        private bool IsMatrixMenuAddEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            // Only clicks on the item with UID DataGrid enable the entry; form and udo are not
            // read here.
            return eventInfo.ItemUID == "DataGrid";
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Right-clicks on other form types leave the menu unchanged.
                if (formTypeEx == "DORBEFEN_MORRel")
                {
                    var form = eventInfo.CurrentForm;

                    // No UDO is passed, and this runs before FinalInitializeMenu for the same
                    // form.
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                    _contextMenuManager.FinalInitializeMenu(form);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_MORRel")
                {
                    var form = eventInfo.CurrentForm;
                    _contextMenuManager.AfterRightClickEx(form);
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
