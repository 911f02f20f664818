/*
 * Adds a "BomDelRow" entry to the right-click menu of the substitute form and records which BOM
 * configuration row was right-clicked. The constructor registers the entry with a
 * ContextMenuManager together with CanDeleteBomConfigurationRow. OnRightClickBefore lets the
 * manager build the menu, adds matrix entries when item DORBEFEN_SIT1 is clicked, and then
 * finalizes the menu. OnRightClickAfter removes the entry from menu "1280" again. The predicate
 * saves the zero-based row in the internal static BomConfigurationRowsToDelete, keyed by form
 * unique ID.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Custom;
using SAPbouiCOM;
using System.Collections.Generic;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    [EnableEvent("DORBEFEN_Substitute")]
    partial class SubstitutesContextMenuInitializer : ApplicationRightClickEvent
    {
        private ContextMenuManager contextMenuManager;
        #region Variables
        /// <summary>
        /// Holds one entry per form unique ID, so a later right-click on the same form overwrites
        /// the earlier row. The static constructor assigns it again.
        /// </summary>
        internal static Dictionary<string, int> BomConfigurationRowsToDelete = new Dictionary<string, int>(1);

        #endregion Variables

        public SubstitutesContextMenuInitializer()
        {
            contextMenuManager = new ContextMenuManager(false);
            // "BomDelRow" is the same ID that OnRightClickAfter removes from menu "1280".
            // CanDeleteBomConfigurationRow is passed with the item and records the row as a side
            // effect when it returns true.
            contextMenuManager.Add(new ContextMenuItem("BomDelRow", "Substitute_BomConfigurationDeleteRow_MenuCaption",
                                                    ContextMenuType.String,
                                                    ContextMenuItemType.Static,
                                                    CanDeleteBomConfigurationRow,
                                                    null), 1);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form form = null;
            {
                form = eventInfo.CurrentForm;
                try
                {
                    contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                    // Extra grid-specific entries are built only when the click is on item
                    // DORBEFEN_SIT1.
                    if (eventInfo.ItemUID == "DORBEFEN_SIT1")
                    {
                        if (!Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                            Helpers.MatrixContextMenuManager.InitializeMatrixCollection();

                        Helpers.MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, contextMenuManager.CreationManager);
                    }
                }
                finally
                {
                    // This runs in finally, so the menu is finalized and the form COM reference is
                    // released even if building the menu throws.
                    contextMenuManager.FinalInitializeMenu(form);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            MenuItem menuItem = null;
            {
                menuItem = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
                try
                {
                    // Removing the entry here keeps it from staying under "1280" after the menu
                    // closes. Any COM error from the lookup or removal is swallowed.
                    if (menuItem.SubMenus.Exists("BomDelRow"))
                        menuItem.SubMenus.RemoveEx("BomDelRow");
                }
                catch { }
                finally
                {
                    Memory.ReleaseComObject(menuItem);
                }
            }
        }

        private bool CanDeleteBomConfigurationRow(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            // The entry is offered only in OK or update mode, so a form that is adding or finding
            // records returns false at once.
            if (!(form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE)) return false;
            ISubstitute substitute = null;

            // When no udo is supplied, a substitute is loaded from the form and handed back
            // through the ref parameter.
            if (udo == null)
            {
                substitute = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                substitute.LoadFromForm(form);
                udo = substitute;
            }
            else
            {
                substitute = udo as ISubstitute;
            }

            DataSource datasource = null;
            DataTables datatables = null;
            DataTable datatable = null;
            DataRows datarows = null;

            Items items = null;
            Item item_matrix = null;
            Matrix matrix = null;

            datasource = form.DataSources;
            datatables = datasource.DataTables;
            datatable = datatables.Item("Data");
            datarows = datatable.Rows;

            items = form.Items;
            item_matrix = items.Item("DataMtx");
            matrix = item_matrix.Specific as Matrix;
            try
            {
                // Flushing first makes the "Data" table match the matrix edits before its rows are
                // counted and read.
                matrix.FlushToDataSource();
                int datarows_count = datarows.Count;

                // eventInfo.Row is one-based, so row 3 becomes index 2. Row 0 becomes -1 and row
                // -1 becomes -2, and both are rejected on the next line.
                int row = eventInfo.Row - 1;

                if (row == -1 || row == -2 || row >= datarows_count) return false;
                // Only the trailing empty row is refused. With 5 rows, an empty BomCode at index 4
                // returns false, while an empty BomCode at index 2 is still accepted.
                if (string.IsNullOrEmpty((string)datatable.GetValue("BomCode", row)) && row == datarows_count - 1) return false;
                AddBomConfigurationRowToDelete(form.UniqueID, row);
                return true;
            }
            finally
            {
                // Every COM wrapper obtained above is released here, whether the check returns
                // early or not.
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item_matrix);
                Memory.ReleaseComObject(items);

                Memory.ReleaseComObject(datarows);
                Memory.ReleaseComObject(datatable);
                Memory.ReleaseComObject(datatables);
                Memory.ReleaseComObject(datasource);
            }
        }

        /// <summary>
        /// Adds the row for this form, or replaces the row already stored for it.
        /// </summary>
        private static void AddBomConfigurationRowToDelete(string formId, int rowNo)
        {
            if (BomConfigurationRowsToDelete.ContainsKey(formId))
                BomConfigurationRowsToDelete[formId] = rowNo;
            else
                BomConfigurationRowsToDelete.Add(formId, rowNo);
        }

        /// <summary>
        /// This replaces the dictionary from the field initializer with a new, empty one.
        /// </summary>
        static SubstitutesContextMenuInitializer()
        {
            BomConfigurationRowsToDelete = new Dictionary<string, int>(1);
        }
    }
}
