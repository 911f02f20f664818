/*
 * Handles menu clicks on the substitute form. After Add or Find it focuses the code field. The
 * matrix context-menu AddRow and Delete actions are delegated to MatrixContextMenuManager; Delete
 * first strips from the document the BOM configuration lines tied to the deleted revision. For the
 * custom BomDelRow entry it removes the data-table row whose index
 * SubstitutesContextMenuInitializer stored for this form when the menu was offered. Whichever
 * branch runs, the outer finally removes BomDelRow from submenu "1280" and releases the form.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    using System;

    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
    using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;
    using CylaLia.ProcessForce.UI.Events.Helpers;

    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_Substitute")]
    internal class SubstitutesContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Before an Add or Find click the current form is kept in the form field; OnMenuClickAfter
        /// works on its own local form instead.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == this.AddButton || menuEvent.MenuUID == this.FindButton)
            {
                form = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            var form = menuEvent.CurrentForm;

            try
            {
                // Errors while setting focus are swallowed so they cannot stop the context-menu
                // handling below.
                try
                {
                    if (menuEvent.MenuUID == this.AddButton || menuEvent.MenuUID == this.FindButton)
                    {
                        FormTools.SetFocusOnEditTextItem(form, "CodeTbx");
                    }
                }
                catch
                {
                }

                // Each AddRow or Delete call gets a newly created, empty substitute document to
                // work with.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddRow)
                {
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Substitute) as ISubstitute);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    try
                    {
                        // Freezing stops redraws while the document is loaded, edited and written
                        // back; the finally block unfreezes even when a step throws.
                        form.Freeze(true);
                        ISubstitute substitute = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Substitute) as ISubstitute;
                        ((UIUDOBean)substitute).LoadFromForm(form);
                        SubstituteDataManager.DropBomConfigurationsToUdo(form, substitute);

                        int rowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent) - 1;
                        ((IUDOChildBean)substitute.Revisions).SetCurrentLine(rowNo);
                        var lineNum = ((IUDOChildBean)substitute.Revisions).U_LineNum.ToString();
                        var revisionCode = substitute.Revisions.U_Revision.ToString();

                        // Walking from the last line down keeps the indexes of unvisited lines
                        // valid when DelRowAtPos removes one; a configuration is dropped only if
                        // both its parent line number and parent revision code match.
                        for (int i = ((IUDOChildBean)substitute.BomConfigurations).Count - 1; i >= 0; i--)
                        {
                            ((IUDOChildBean)substitute.BomConfigurations).SetCurrentLine(i);
                            if (substitute.BomConfigurations.U_ParentLineNo == lineNum && substitute.BomConfigurations.U_ParentRevCode == revisionCode)
                            {
                                ((IUDOChildBean)substitute.BomConfigurations).DelRowAtPos(i);
                            }
                        }

                        ((UIUDOBean)substitute).LoadToForm(form);
                        SubstituteDataManager.ClearBomConfigurations(form);
                        this.SetRevisionMatrix(form);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        // On failure the error is shown and both the row deletion and the mode
                        // change below are skipped.
                        return;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Substitute) as ISubstitute);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);

                    // The deletion is an unsaved edit, so a form in OK mode is switched to Update
                    // mode to allow saving it.
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                else if (menuEvent.MenuUID == "BomDelRow")
                {
                    // Runs only if CanDeleteBomConfigurationRow stored a row index under this
                    // form's unique ID during the right-click.
                    if (SubstitutesContextMenuInitializer.BomConfigurationRowsToDelete.ContainsKey(form.UniqueID))
                    {
                        try
                        {
                            var ds = form.DataSources;
                            var dataTables = ds.DataTables;
                            var table = dataTables.Item("Data");
                            var rows = table.Rows;
                            var items = form.Items;
                            var item = items.Item("DataMtx");
                            var metrix = item.Specific as Matrix;

                            try
                            {
                                // Pending matrix edits are flushed into the Data table first, so
                                // the stored index and the rebuilt configurations refer to current
                                // values.
                                metrix.FlushToDataSource();
                                int selectedRow = SubstitutesContextMenuInitializer.BomConfigurationRowsToDelete[form.UniqueID];
                                rows.Remove(selectedRow);

                                ISubstitute substitute = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Substitute) as ISubstitute;
                                ((UIUDOBean)substitute).LoadFromForm(form);
                                // The rows left in the table are applied to the document, which is
                                // written back to the form before the matrix is reloaded from the
                                // edited table.
                                SubstituteDataManager.ProcessCurrentBomConfigurations(table, rows, substitute);
                                ((UIUDOBean)substitute).LoadToForm(form);

                                metrix.LoadFromDataSourceEx(false);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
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
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        }
                        finally
                        {
                            // The stored index is removed whether the deletion succeeded or
                            // failed, so a later BomDelRow click cannot reuse it.
                            if (SubstitutesContextMenuInitializer.BomConfigurationRowsToDelete.ContainsKey(form.UniqueID))
                            {
                                SubstitutesContextMenuInitializer.BomConfigurationRowsToDelete.Remove(form.UniqueID);
                            }
                        }
                    }
                }
            }
            finally
            {
                // The BomDelRow entry is taken out of submenu "1280" after every click handled
                // here, and the menu and form wrappers are released.
                var menu = ConnectionHolder.Application.Menus.Item("1280");
                try
                {
                    if (menu.SubMenus.Exists("BomDelRow"))
                    {
                        menu.SubMenus.RemoveEx("BomDelRow");
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(menu);
                }

                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Called after a revision Delete: focuses the revision matrix through SetFocus and calls
        /// SelectRow on row 1 first with true and then with false; the items collection is released
        /// even if these calls throw.
        /// </summary>
        private void SetRevisionMatrix(Form form)
        {
            var items = form.Items;
            try
            {
                SubstituteDataManager.SetFocus(items);
                SubstituteDataManager.SelectRow(items, 1, true);
                SubstituteDataManager.SelectRow(items, 1, false);
            }
            finally
            {
                Memory.ReleaseComObject(items);
            }
        }
    }
}
