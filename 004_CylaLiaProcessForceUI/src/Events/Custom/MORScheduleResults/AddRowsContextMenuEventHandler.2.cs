/*
 * Adds a right-click menu with add-row and delete-row entries to forms of type
 * DORBEFEN_ADDMORROWS, and acts on those entries against the form's "Data" data table. The
 * initializer builds both entries as dynamic items. Their menu UIDs carry the form UID and the
 * clicked row after '|' separators, and the entries are enabled only over the item AddRowGrd. When
 * an entry is clicked, the handler matches the UID prefix, then either appends a row or removes
 * the row whose number ends the UID.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    [EnableEvent("DORBEFEN_ADDMORROWS")]
    class AddRowsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // StartsWith is needed because the generated UIDs carry the form UID and row after the
            // prefix, so they never equal the prefix exactly.
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_ADDMORROWS_Add_Row"))
            {
                
                try
                {
                    // The row number carried in the UID is not used here: the new row is always
                    // appended at the end, and any exception is discarded.
                    menuEvent.CurrentForm.DataSources.DataTables.Item("Data").Rows.Add();
                }
                catch (Exception)
                {
                }
            }
            else if (menuEvent.MenuUID.StartsWith("DORBEFEN_ADDMORROWS_Delete_Row"))
            {
                try
                {
                    int rowNumber = -1;
                    // The row is the text after the last '|'; for example
                    // "DORBEFEN_ADDMORROWS_Delete_Row|F_12|3" yields 3.
                    int.TryParse(menuEvent.MenuUID.Substring(menuEvent.MenuUID.LastIndexOf('|') + 1), out rowNumber);
                    if (rowNumber != -1)
                    {
                        // Removes by position in the "Data" table; an out-of-range row throws and
                        // is swallowed by the catch below.
                        menuEvent.CurrentForm.DataSources.DataTables.Item("Data").Rows.Remove(rowNumber);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }

    [EnableEvent("DORBEFEN_ADDMORROWS")]
    partial class AddRowsContextMenuInitializer : CylaLia.Core.UI.Events.ApplicationRightClickEvent
    {
        /// <summary>
        /// Holds both menu entries for the life of this initializer and is driven by the before and
        /// after right-click callbacks.
        /// </summary>
        private CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuManager _contextMenuManager;
        public AddRowsContextMenuInitializer()
        {
            _contextMenuManager = new Helpers.ContextMenu.ContextMenuManager(false);

            _contextMenuManager.Add(new Helpers.ContextMenu.ContextMenuItem(string.Empty, "DORBEFEN_ADDMORROWS_Add_Row_Menu_Item", Helpers.ContextMenu.ContextMenuType.String, Helpers.ContextMenu.ContextMenuItemType.Dynamic, new Helpers.ContextMenu.ContextMenuItem.IsEnabledDelegate(IsMatrixMenuAddEnabled), GetMatrixMenuAddRowUid), 0);
            // Both entries use the same enablement check, so delete is offered exactly where add
            // is.
            _contextMenuManager.Add(new Helpers.ContextMenu.ContextMenuItem(string.Empty, "DORBEFEN_ADDMORROWS_Delete_Row_Menu_Item", Helpers.ContextMenu.ContextMenuType.String, Helpers.ContextMenu.ContextMenuItemType.Dynamic, new Helpers.ContextMenu.ContextMenuItem.IsEnabledDelegate(IsMatrixMenuAddEnabled), GetMatrixMenuDeleteRowUid), 1);

        }


        private string GetMatrixMenuAddRowUid(SAPbouiCOM.Form form, CylaLia.Core.UI.Events.PContextMenuInfo eventInfo)
        {
            // The prefix before the first '|' must match the one tested in the click handler, and
            // the row must stay last because the handler parses only what follows the last '|'.
            return string.Format("DORBEFEN_ADDMORROWS_Add_Row|{0}|{1}", eventInfo.FormUID, eventInfo.Row);
        }


        private string GetMatrixMenuDeleteRowUid(SAPbouiCOM.Form form, CylaLia.Core.UI.Events.PContextMenuInfo eventInfo)
        {
            return string.Format("DORBEFEN_ADDMORROWS_Delete_Row|{0}|{1}", eventInfo.FormUID, eventInfo.Row);
        }

        private bool IsMatrixMenuAddEnabled(SAPbouiCOM.Form form, ref API.Core.IUDOBean udo, CylaLia.Core.UI.Events.PContextMenuInfo eventInfo)
        {
            return eventInfo.ItemUID == "AddRowGrd";
        }

        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Right-clicks on other form types leave the manager untouched.
            if (formTypeEx == "DORBEFEN_ADDMORROWS")
            {
                SAPbouiCOM.Form form = eventInfo.CurrentForm;
              
                _contextMenuManager.BeforeRightClickEx(form, eventInfo);
                _contextMenuManager.FinalInitializeMenu(form); //This will add dynamic Menus.
            }

        }

        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ADDMORROWS")
            {
                SAPbouiCOM.Form form = eventInfo.CurrentForm;
                // Gives the manager its after-click pass for the same form that the before-click
                // pass prepared.
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
