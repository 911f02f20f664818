/*
 * Builds the substitute form's right-click menu and records which BOM configuration row the user
 * right-clicked. A static dictionary maps each form's unique ID to a 0-based Data table row index;
 * it is filled here when BomDelRow is offered, and SubstitutesContextMenuEventHandler reads and
 * clears it when that entry is clicked. The BomDelRow entry is registered with
 * CanDeleteBomConfigurationRow as its callback. Right-clicks on DORBEFEN_SIT1 also receive the
 * shared matrix row menu. After the right-click, BomDelRow is removed from submenu "1280".
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    using System;
    using System.Collections.Generic;

    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
    using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_Substitute")]
    internal partial class SubstitutesContextMenuInitializer : ApplicationRightClickEvent
    {
        static SubstitutesContextMenuInitializer()
        {
            // The capacity of 1 is only an initial size; entries are keyed by form unique ID, one
            // per form.
            BomConfigurationRowsToDelete = new Dictionary<string, int>(1);
        }

        public SubstitutesContextMenuInitializer()
        {
            contextMenuManager = new ContextMenuManager(false);
            contextMenuManager.Add(new ContextMenuItem("BomDelRow", "Substitute_BomConfigurationDeleteRow_MenuCaption", ContextMenuType.String, ContextMenuItemType.Static, this.CanDeleteBomConfigurationRow), 1);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            var form = eventInfo.CurrentForm;

            try
            {
                // No document is passed here; if CanDeleteBomConfigurationRow then receives a null
                // udo, it loads the document from the form itself.
                contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                if (eventInfo.ItemUID == "DORBEFEN_SIT1")
                {
                    // The shared matrix collection is set up once, on the first right-click on
                    // DORBEFEN_SIT1.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, contextMenuManager.CreationManager);
                }
            }
            finally
            {
                // FinalInitializeMenu still runs if building the menu throws, and the form wrapper
                // is released afterwards.
                contextMenuManager.FinalInitializeMenu(form);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Any error while removing the entry is swallowed; the menu wrapper is still released.
            var menu = ConnectionHolder.Application.Menus.Item("1280");
            try
            {
                if (menu.SubMenus.Exists("BomDelRow"))
                {
                    menu.SubMenus.RemoveEx("BomDelRow");
                }
            }
            catch
            {
            }
            finally
            {
                Memory.ReleaseComObject(menu);
            }
        }

        private bool CanDeleteBomConfigurationRow(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            // The entry is offered only in OK or Update mode; in any other mode it returns false
            // before touching the form's data.
            if (form.Mode != BoFormMode.fm_OK_MODE && form.Mode != BoFormMode.fm_UPDATE_MODE)
            {
                return false;
            }

            ISubstitute substitute = null;
            // A null udo is replaced by a document loaded from the form and handed back through
            // the ref parameter.
            if (udo == null)
            {
                substitute = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Substitute) as ISubstitute;
                ((UIUDOBean)substitute).LoadFromForm(form);
                udo = substitute;
            }
            else
            {
                substitute = udo as ISubstitute;
            }

            var ds = form.DataSources;
            var dataTables = ds.DataTables;
            var table = dataTables.Item("Data");
            var rows = table.Rows;
            var items = form.Items;
            var item = items.Item("DataMtx");
            var metrix = item.Specific as Matrix;

            try
            {
                metrix.FlushToDataSource();
                int totalCount = rows.Count;
                // eventInfo.Row is 1-based, so rows 0 and -1 give indexes -1 and -2; both are
                // rejected, as is any index at or past the end of the flushed table.
                int currentRow = eventInfo.Row - 1;

                if (currentRow == -1 || currentRow == -2 || currentRow >= totalCount)
                {
                    return false;
                }

                // The last row is not offered when its BomCode is empty; empty rows elsewhere can
                // still be deleted.
                if (string.IsNullOrEmpty((string)table.GetValue("BomCode", currentRow)) && currentRow == totalCount - 1)
                {
                    return false;
                }

                // The index is stored for this form so the menu handler can remove that row when
                // BomDelRow is clicked.
                AddBomConfigurationRowToDelete(form.UniqueID, currentRow);

                return true;
            }
            finally
            {
                Memory.ReleaseComObject(metrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(table);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(ds);
            }
        }

        private static void AddBomConfigurationRowToDelete(string formId, int rowNo)
        {
            // A later right-click on the same form overwrites the stored index, so only the most
            // recent row is kept.
            if (BomConfigurationRowsToDelete.ContainsKey(formId))
            {
                BomConfigurationRowsToDelete[formId] = rowNo;
            }
            else
            {
                BomConfigurationRowsToDelete.Add(formId, rowNo);
            }
        }
    }
}
