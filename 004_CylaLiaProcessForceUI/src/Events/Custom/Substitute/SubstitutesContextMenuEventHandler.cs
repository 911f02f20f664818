/*
 * Handles context menu clicks on the Substitute form. After the Add or Find menu it puts focus on
 * CodeTbx, and the Add menu also empties the bill grid. Matrix Add and Delete clicks go through
 * MatrixContextMenuManager. Deleting a revision row also drops the bill configurations tied to
 * that revision, by loading the form into a Substitute document, filtering it and loading it back.
 * The "BomDelRow" click removes the row id stored for this form in
 * SubstitutesContextMenuInitializer.BomConfigurationRowsToDelete. After every click the
 * "BomDelRow" entry is removed from menu "1280" and the form COM object is released.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    /// <summary>
    /// Obsługa menu kontekstowego dla formularza Substytutów
    /// </summary>
    [EnableEvent("DORBEFEN_Substitute")]
    partial class SubstitutesContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// For the AddButton and FindButton menus, the form is only stored in the class field;
        /// BubbleEvent is left unchanged.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == AddButton || menuEvent.MenuUID == FindButton)
            {
                form = menuEvent.CurrentForm;
            }
        }



        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // This local form is released in the outer finally, so no branch below may keep using
            // it after the handler returns.
            Form form = menuEvent.CurrentForm;
            try
            {

                // ustaw focus na polu Code w obu przypadkach
                try
                {
                    // A failure to set focus is swallowed, so the grid clearing and the matrix
                    // handling below still run.
                    if (menuEvent.MenuUID == AddButton || menuEvent.MenuUID == FindButton)
                    {
                        CylaLia.ProcessForce.API.UI.Tools.FormTools.SetFocusOnEditTextItem(form, "CodeTbx");
                    }
                }
                catch
                {

                }

                // A new record starts with an empty bill grid, so its add saves none of the found record's bills.
                if (menuEvent.MenuUID == AddButton)
                    Data.SubstituteDataManager.ClearBomConfigurations(form);

                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    // A newly created Substitute document is passed to AddRow, and then the
                    // dynamic context menu is disposed.
                    MatrixContextMenuManager.AddRow(menuEvent, CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Substitute) as CylaLia.ProcessForce.API.Documents.Inventory.Substitute.ISubstitute);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);

                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    try
                    {
                        form.Freeze(true);
                        var rowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent) - 1;
                        CylaLia.ProcessForce.API.Documents.Inventory.Substitute.ISubstitute oSub = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Substitute);
                        // The document is filled from the form first, and then the grid's bill
                        // configurations are added to it, so the filter below sees every bill.
                        oSub.LoadFromForm(form);

                        Data.SubstituteDataManager.DropBomConfigurationsToUdo(form, oSub);

                        oSub.Revisions.SetCurrentLine(rowNo);

                        // U_LineNum and U_Revision are turned into strings because they are
                        // compared with the string fields U_ParentLineNo and U_ParentRevCode.
                        var lineNum = oSub.Revisions.U_LineNum;
                        var lineNumStr = lineNum.ToString();
                        var revisionCode = oSub.Revisions.U_Revision.ToString();

                        for (int i = oSub.BomConfigurations.Count - 1; i >= 0; i--)
                        {
                            oSub.BomConfigurations.SetCurrentLine(i);
                            if (oSub.BomConfigurations.U_ParentLineNo == lineNumStr && oSub.BomConfigurations.U_ParentRevCode == revisionCode)
                                oSub.BomConfigurations.DelRowAtPos(i);
                        }

                        // The pruned document is written back to the form and the bill grid is
                        // emptied, then the first revision row is reselected.
                        oSub.LoadToForm(form);

                        Data.SubstituteDataManager.ClearBomConfigurations(form);

                        SetRevisionMatrix(form);
                    }
                    catch (System.Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        // Returning here skips DeleteRow, so the revision row stays when pruning
                        // fails; the finally blocks still unfreeze and release the form.
                        return;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }

                    // The matrix row is deleted only after its bill configurations were pruned.
                    MatrixContextMenuManager.DeleteRow(menuEvent, CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Substitute) as CylaLia.ProcessForce.API.Documents.Inventory.Substitute.ISubstitute);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    // An OK-mode form is switched to update mode so the deletion can be saved.
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                else
                if (menuEvent.MenuUID == "BomDelRow" && SubstitutesContextMenuInitializer.BomConfigurationRowsToDelete.ContainsKey(form.UniqueID))
                {
                    try
                    {
                        var dataSource = form.DataSources;

                        var dataTables = dataSource.DataTables;
                        var dataTable = dataTables.Item("Data");
                        var rows = dataTable.Rows;

                        var items = form.Items;

                        var matrixItem = items.Item("DataMtx");

                        var openMatrix = matrixItem.Specific as Matrix;

                        try
                        {
                            // This flush writes pending matrix edits into the "Data" table before
                            // a row is removed from it.
                            openMatrix.FlushToDataSource();

                            // This row id was stored for this form's UniqueID by
                            // SubstitutesContextMenuInitializer when the menu was built.
                            var rowId = SubstitutesContextMenuInitializer.BomConfigurationRowsToDelete[form.UniqueID];

                            rows.Remove(rowId);

                            CylaLia.ProcessForce.API.Documents.Inventory.Substitute.ISubstitute sub = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Substitute);
                            sub.LoadFromForm(form);

                            // The rows left in the table are passed with the loaded document to
                            // ProcessCurrentBomConfigurations before the document is written back.
                            Data.SubstituteDataManager.ProcessCurrentBomConfigurations(dataTable, rows, sub);

                            sub.LoadToForm(form);
                            // This reload shows the shrunken "Data" table in the matrix.
                            openMatrix.LoadFromDataSourceEx(false);

                            if (form.Mode == BoFormMode.fm_OK_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        finally
                        {
                            // The COM objects are released in the reverse order of acquisition,
                            // whether or not the deletion succeeded.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(openMatrix);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrixItem);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        // The stored row id is cleared even after an error, so a later click
                        // cannot delete a stale row.
                        if (SubstitutesContextMenuInitializer.BomConfigurationRowsToDelete.ContainsKey(form.UniqueID))
                            SubstitutesContextMenuInitializer.BomConfigurationRowsToDelete.Remove(form.UniqueID);
                    }
                }
            }
            finally
            {
                // The "BomDelRow" submenu is removed after every click, whatever branch ran, and
                // only if it exists.
                var menus = ConnectionHolder.Application.Menus.Item("1280");
                try
                {
                    if (menus.SubMenus.Exists("BomDelRow"))
                        menus.SubMenus.RemoveEx("BomDelRow");
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(menus);
                }

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Moves focus with SubstituteDataManager, then calls SelectRow on row 1 first with true
        /// and then with false; the Items collection is released afterwards.
        /// </summary>
        private void SetRevisionMatrix(Form form)
        {
            Items items = form.Items;
            try
            {
                Data.SubstituteDataManager.SetFocus(items);
                Data.SubstituteDataManager.SelectRow(items, 1, true);
                Data.SubstituteDataManager.SelectRow(items, 1, false);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }

        }


    }
}
