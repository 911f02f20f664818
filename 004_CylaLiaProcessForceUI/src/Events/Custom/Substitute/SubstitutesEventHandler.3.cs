/*
 * Handles the item events of the substitute form: choose-from-list picks, revision picks made in a
 * separate selector, link arrows, row clicks, the default checkbox, matrix loads and resizing.
 * Most handlers follow the same path: build an ISubstitute UDO, fill it from the form with
 * LoadFromForm, move to the revision line for the event row, change it, and write it back with
 * LoadToForm. The second matrix, DataMtx, is backed by the form DataTable "Data" and shows the BOM
 * configurations of one revision line. SubstituteDataManager reloads that matrix between
 * FlushToDataSource and LoadFromDataSourceEx. Each COM object taken from the form is released in a
 * finally block, and the form stays frozen while it is being changed.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.ProcessForce.API.Enumerators;

using CylaLia.Core.Resource;
using CylaLia.Core.UI.Tools;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Queries;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    /// <summary>
    /// The handlers below run only for events that HandleEvent accepts, which it checks by form
    /// type.
    /// </summary>
    [EnableEvent("DORBEFEN_Substitute")]
    [SuppressMessage("ReSharper", "UseStringInterpolation")]
    class SubstitutesEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Builds formresizer when the handler is created, so OnFormResizeAfter can use it from the
        /// first resize onward.
        /// </summary>
        public SubstitutesEventHandler() : base()
        {
            isFormResizedForInitialization = true;
            InitializeFormResizeInfo();
        }
        /// <summary>
        /// Uses the user data source "Load" as a count of matrix loads to skip. Each call that
        /// finds a positive count cancels the load and lowers the count by one. For example, "2"
        /// cancels this load and leaves "1", the next call cancels again and leaves "0", and the
        /// call after that lets the load run.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Prevents second data load (useless in UDO form which uses DataTable)
            var SAPBusinessOneForm = itemEvent.CurrentForm;
            var DataSources = SAPBusinessOneForm.DataSources;
            var UserDataSources = DataSources.UserDataSources;
            var Load = UserDataSources.Item("Load");

            try
            {
                // A value that Convert.ToInt32 cannot parse throws here. The catch below takes it,
                // and the load then runs unchanged.
                int val = Convert.ToInt32(Load.ValueEx);

                if (val > 0)
                {
                    SetBubbleEvent(false);

                    Load.ValueEx = (val - 1).ToString();
                }
            }
            catch
            {
                // The finally block still runs after this return, so the four COM objects are
                // released on every path.
                return;
            }
            finally
            {
                // Releases run in the reverse order of how the objects were taken, from the
                // innermost to the form.
                Memory.ReleaseComObject(Load);
                Memory.ReleaseComObject(UserDataSources);
                Memory.ReleaseComObject(DataSources);
                Memory.ReleaseComObject(SAPBusinessOneForm);
            }
        }

        /// <summary>
        /// Two revision choose-from-lists are replaced by DataSelectorForm, and the standard list
        /// is always cancelled for them. The two BOM lists still open, but they are first narrowed
        /// to the BOMs that match the item and revision of the selected row. Any other list UID
        /// passes through the switch untouched.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var SAPBusinessOneForm = itemEvent.CurrentForm;
            // ReSharper disable once InvalidCast
            var chooseFormListEvent = itemEvent.CFL_Event;

            try
            {
                switch (chooseFormListEvent.ChooseFromListUID)
                {
                    case "CFL_ItemRevision": // Revision column CFL
                        try
                        {
                            SAPBusinessOneForm.Freeze(true);
                            // The UDO starts empty and is filled from the form's current data,
                            // including any edits that are not yet saved.
                            var formUDO = (ISubstitute)UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                            formUDO.LoadFromForm(SAPBusinessOneForm);
                            formUDO.Revisions.SetCurrentLine(itemEvent.Row - 1);
                            DataSelectorForm.FormUid = FormUID;
                            // The selector gets SQL text, not rows. GetDataTableSql builds the
                            // query for the active revisions of the header item, and its U_Code
                            // column is the value that OnDataSelectionAfter reads back.
                            DataSelectorForm.DataTable = GetDataTableSql(formUDO.Code);
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ListOfRevisionsForItem", formUDO.Code);
                            DataSelectorForm.GridCaptions = new[] { Translation.GetTranslatedMessage("SubstituteItemCodeColumn"), Translation.GetTranslatedMessage("SubstituteItemNameColumn") };

                            // OnDataSelectionAfter in this class handles picks that arrive for the
                            // ItemRev and SubRev columns.
                            DataSelectorForm.OpenForm(chooseFormListEvent.ChooseFromListUID, itemEvent, true);
                        }
                        finally
                        {
                            SAPBusinessOneForm.Freeze(false);
                            // Placed in finally so the standard choose-from-list is cancelled even
                            // when building the selector throws.
                            SetBubbleEvent(false);
                        }
                        break;
                    case "CFL_SubstituteRevision": // Substitute revision CFL
                        try
                        {
                            SAPBusinessOneForm.Freeze(true);
                            var formUDO = (ISubstitute)UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                            formUDO.LoadFromForm(SAPBusinessOneForm);
                            formUDO.Revisions.SetCurrentLine(itemEvent.Row - 1);

                            DataSelectorForm.FormUid = FormUID;
                            // Same flow as the item revision case, but it lists the revisions of
                            // the substitute item on the clicked line instead of the header item.
                            DataSelectorForm.DataTable = GetDataTableSql(formUDO.Revisions.U_SItemCode);
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ListOfRevisionsForItem", formUDO.Revisions.U_SItemCode);
                            DataSelectorForm.GridCaptions = new[] { Translation.GetTranslatedMessage("SubstituteItemCodeColumn"), Translation.GetTranslatedMessage("SubstituteItemNameColumn") };

                            DataSelectorForm.OpenForm(chooseFormListEvent.ChooseFromListUID, itemEvent, true);
                        }
                        finally
                        {
                            SAPBusinessOneForm.Freeze(false);
                            SetBubbleEvent(false);
                        }
                        break;
                    // Both BOM lists share one path. The revision line is taken from the selected
                    // matrix row, not from itemEvent.Row.
                    case "CFL_BomCode": // BOMs CFL
                    case "CFL_BomName": // BOMs CFL
                        try
                        {
                            SAPBusinessOneForm.Freeze(true);

                            var formUDO = (ISubstitute)UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);

                            formUDO.LoadFromForm(SAPBusinessOneForm);

                            var matrixItems = SAPBusinessOneForm.Items;
                            var matrixItem = matrixItems.Item("DORBEFEN_SIT1");
                            var matrix = (SAPbouiCOM.Matrix)matrixItem.Specific;

                            try
                            {
                                var row = -1;

                                try
                                {
                                    // Returns the first selected row, 1-based, searching from the
                                    // top, or -1 when no row is selected. If the call throws, the
                                    // list is cancelled.
                                    row = matrix.GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_RowOrder);
                                }
                                catch
                                {
                                    SetBubbleEvent(false);
                                    return;
                                }

                                // With no row selected there is no revision to match BOMs against,
                                // so the list does not open.
                                if (row == -1)
                                {
                                    SetBubbleEvent(false);
                                    return;
                                }

                                // The matrix row is 1-based: only a row past the revision lines
                                // stops here. With 4 revision lines, a selected row of 5 stops.
                                if (row > formUDO.Revisions.Count)
                                {
                                    SetBubbleEvent(false);
                                    return;
                                }

                                formUDO.Revisions.SetCurrentLine(row - 1);
                                // Matches on the header item code together with the item revision
                                // of the selected line.
                                var matchingBomCodes = GetMatchingBomCodes(formUDO.Code, formUDO.Revisions.U_Revision);

                                // When nothing matches, the list does not open at all, and the
                                // status bar names the item and revision that had no BOMs.
                                if (matchingBomCodes.Count == 0)
                                {
                                    StatusBarTools.DisplayMessage("Substitute_ThereAreNoMatchingBomsForItemRevision", formUDO.Code, formUDO.Revisions.U_Revision);
                                    SetBubbleEvent(false);
                                    return;
                                }

                                var chooseFromListCollection = SAPBusinessOneForm.ChooseFromLists;
                                var chooseFromList = chooseFromListCollection.Item(chooseFormListEvent.ChooseFromListUID);
                                try
                                {
                                    // Replaces the list's conditions with an OR over the matching
                                    // codes. The bubble is left on here, so the standard list
                                    // opens with only those BOMs.
                                    chooseFromList.SetConditions(GetBomConditions(matchingBomCodes));
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(chooseFromList);
                                    Memory.ReleaseComObject(chooseFromListCollection);
                                }
                            }
                            finally
                            {
                                Memory.ReleaseComObject(matrix);
                                Memory.ReleaseComObject(matrixItem);
                                Memory.ReleaseComObject(matrixItems);
                            }

                        }
                        finally
                        {
                            // Unlike the two revision cases, this finally does not cancel the
                            // event, so after a successful filter the list still opens.
                            SAPBusinessOneForm.Freeze(false);
                        }
                        break;
                }
            }
            finally
            {
                // Runs for every list UID, including those the switch does not handle.
                Memory.ReleaseComObject(chooseFormListEvent);
                Memory.ReleaseComObject(SAPBusinessOneForm);
            }
        }
        /// <summary>
        /// Writes what was chosen in a choose-from-list back to the form. Header item lists fill
        /// the code and name in Add mode. Substitute item lists fill the clicked revision line. BOM
        /// lists fill the clicked row of the "Data" table behind DataMtx.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var SAPBusinessOneForm = itemEvent.CurrentForm;
            // ReSharper disable once InvalidCast
            var chooseEvent = itemEvent.CFL_Event;

            var selectedObjects = chooseEvent.SelectedObjects;

            try
            {
                // The freeze comes before the null check because the outer finally always
                // unfreezes, including on the early return.
                SAPBusinessOneForm.Freeze(true);

                // When nothing was selected, nothing is written.
                if (selectedObjects == null)
                {
                    return;
                }

                // The header item lists act only in Add mode. In any other mode this handler
                // ignores a pick from them.
                if ((chooseEvent.ChooseFromListUID == "CFL_ItemCode" || chooseEvent.ChooseFromListUID == "CFL_ItemName") && (SAPBusinessOneForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE))
                {
                    var formUDO = (ISubstitute)UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                    formUDO.LoadFromForm(SAPBusinessOneForm, true);

                    var dataSource = SAPBusinessOneForm.DataSources;
                    var dbDataSources = dataSource.DBDataSources;
                    var dbDataSource = dbDataSources.Item("@DORBEFEN_OSIT");

                    var userDataSources = dataSource.UserDataSources;
                    var itemName = userDataSources.Item("ItemName");

                    try
                    {
                        // Only the first selected object (index 0) is used. Code and Name go to
                        // row 0 of the header table, and the name also goes to the ItemName user
                        // source.
                        dbDataSource.SetValue("Code", 0, selectedObjects.GetValue("ItemCode", 0));

                        dbDataSource.SetValue("Name", 0, selectedObjects.GetValue("ItemName", 0));
                        itemName.ValueEx = (selectedObjects.GetValue("ItemName", 0));
                    }
                    finally
                    {
                        Memory.ReleaseComObject(itemName);
                        Memory.ReleaseComObject(userDataSources);

                        Memory.ReleaseComObject(dbDataSource);
                        Memory.ReleaseComObject(dbDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }


                    formUDO.LoadToForm(SAPBusinessOneForm);

                    return;
                }

                // Fills the clicked revision line with the chosen substitute item and its name. It
                // also sets the item's default revision, marks the line as default and sets the
                // ratio to 1.
                if (chooseEvent.ChooseFromListUID == "CFL_SubstituteCode" || chooseEvent.ChooseFromListUID == "CFL_SubstituteName")
                {
                    var formUDO = (ISubstitute)UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                    formUDO.LoadFromForm(SAPBusinessOneForm);

                    var itemCode = selectedObjects.GetValue("ItemCode", 0).ToString();

                    // itemEvent.Row is 1-based, so it is shifted to the 0-based line index.
                    formUDO.Revisions.SetCurrentLine(itemEvent.Row - 1);
                    formUDO.Revisions.U_SItemCode = itemCode;
                    formUDO.Revisions.SItemName = selectedObjects.GetValue("ItemName", 0);
                    // The substitute revision starts as the chosen item's default revision, and
                    // the user can change it later through the SubRev selector.
                    formUDO.Revisions.U_SRevision = API.Tools.ItemUtils.ItemDetails.GetDefaultRevision("", itemCode).Code;
                    formUDO.Revisions.U_IsDefault = YesNoType.Yes;
                    formUDO.Revisions.U_Ratio = 1;

                    formUDO.LoadToForm(SAPBusinessOneForm);

                    // A form in OK mode is moved to Update mode so the change made in code can be
                    // saved. Add and Update modes are left as they are.
                    if (SAPBusinessOneForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    {
                        SAPBusinessOneForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
                else if (chooseEvent.ChooseFromListUID == "CFL_BomCode"
                    || chooseEvent.ChooseFromListUID == "CFL_BomName"
                    || chooseEvent.ChooseFromListUID == "CFL_BomRevision")
                {
                    // BOM picks are written into the DataTable "Data" that backs DataMtx, not into
                    // the UDO.
                    var dataSource = SAPBusinessOneForm.DataSources;
                    var dataTables = dataSource.DataTables;
                    var dataTable = dataTables.Item("Data");
                    var rows = dataTable.Rows;

                    var items = SAPBusinessOneForm.Items;
                    var item = items.Item("DataMtx");
                    var matrix = (SAPbouiCOM.Matrix)item.Specific;

                    try
                    {
                        // The chosen BOM record gives the BOM code from U_ItemCode and its
                        // revision from U_Revision.
                        string bomCode = selectedObjects.GetValue("U_ItemCode", 0).ToString();
                        string bomRevCode = selectedObjects.GetValue("U_Revision", 0).ToString();

                        var bomName = "";

                        // The item name is looked up only when there is a code. An empty code
                        // leaves the name empty.
                        if (!string.IsNullOrEmpty(bomCode))
                        {
                            bomName = ItemUtils.GetItemName("", bomCode);
                        }

                        // Flushes first so edits the user typed into other cells reach the
                        // DataTable. Otherwise the LoadFromDataSourceEx below would overwrite them
                        // with stale table values.
                        matrix.FlushToDataSource();

                        // Matrix row 1 maps to DataTable index 0.
                        var currentRow = itemEvent.Row - 1;

                        dataTable.SetValue("BomCode", currentRow, bomCode);
                        dataTable.SetValue("BomName", currentRow, bomName);
                        dataTable.SetValue("BomRevCode", currentRow, bomRevCode);
                        dataTable.SetValue("BomRemarks", currentRow, GetBomRemarks(bomCode, bomRevCode));

                        // If the last row now has a BOM code, a blank row is appended so there is
                        // always an empty row to enter the next BOM. It copies the parent line
                        // number, parent revision, validity dates, ratio and remarks from the
                        // current row. For example, with 3 rows, filling row 3 (index 2) makes
                        // lastRow 2 non-empty and adds a 4th row.
                        var lastRow = rows.Count - 1;

                        if (!string.IsNullOrEmpty(dataTable.GetValue("BomCode", lastRow)))
                        {

                            SubstituteDataManager.AddEmptyBomConfiguration(dataTable, rows, dataTable.GetValue("ParLineNo", currentRow), dataTable.GetValue("ParRevCode", currentRow), (DateTime?)dataTable.GetValue("ValidFrom", currentRow), (DateTime?)dataTable.GetValue("ValidTo", currentRow), dataTable.GetValue("Ratio", currentRow), dataTable.GetValue("Remarks", currentRow));
                        }
                        // Shows the updated table, including any appended row, in the matrix.
                        matrix.LoadFromDataSourceEx(false);

                        if (SAPBusinessOneForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        {
                            SAPBusinessOneForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(matrix);
                        Memory.ReleaseComObject(item);
                        Memory.ReleaseComObject(items);
                        Memory.ReleaseComObject(rows);
                        Memory.ReleaseComObject(dataTable);
                        Memory.ReleaseComObject(dataTables);
                        Memory.ReleaseComObject(dataSource);
                    }
                }
            }
            finally
            {
                // Runs on every exit, including the null return and the Add-mode return.
                SAPBusinessOneForm.Freeze(false);
                Memory.ReleaseComObject(selectedObjects);
                Memory.ReleaseComObject(chooseEvent);
                Memory.ReleaseComObject(SAPBusinessOneForm);
            }

        }
        /// <summary>
        /// Receives picks from DataSelectorForm. The form is found by MasterFormUID because this
        /// event carries no form object. A SubRev pick sets the substitute revision of the line. An
        /// ItemRev pick changes the line's item revision, removes the BOM configurations tied to
        /// the old revision, and reloads DataMtx for the new one.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, CylaLia.Core.UI.Tools.DataSelector.DataSelectotEventArgs evargs)
        {
            var sapbOneForm = ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);

            try
            {
                // An empty pick, or a pick for any other column, changes nothing.
                if (evargs.ColumnUID == "SubRev" && evargs.Values.Any())
                {
                    try
                    {
                        sapbOneForm.Freeze(true);
                        var formUDO = (ISubstitute)UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                        formUDO.LoadFromForm(sapbOneForm, true);
                        formUDO.Revisions.SetCurrentLine(evargs.Row - 1);

                        // Only the first selected value is used. Its U_Code is the revision code
                        // column of the selector query.
                        formUDO.Revisions.U_SRevision = evargs.Values.First().Value["U_Code"].ToString();

                        formUDO.LoadToForm(sapbOneForm);
                        if (sapbOneForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        {
                            sapbOneForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                        return;
                    }
                    finally
                    {
                        sapbOneForm.Freeze(false);
                    }
                }
                else if (evargs.ColumnUID == "ItemRev" && evargs.Values.Any())
                {
                    try
                    {
                        sapbOneForm.Freeze(true);
                        var formUDO = (ISubstitute)UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                        formUDO.LoadFromForm(sapbOneForm, true);
                        formUDO.Revisions.SetCurrentLine(evargs.Row - 1);

                        // The line number and the old revision are read before U_Revision is
                        // overwritten, because the delete loop below needs the old pair.
                        var lineNum = formUDO.Revisions.U_LineNum;
                        var revision = formUDO.Revisions.U_Revision;
                        var newRevision = evargs.Values.First().Value["U_Code"].ToString();

                        formUDO.Revisions.U_Revision = newRevision;

                        // Runs before the delete loop below, which works on
                        // formUDO.BomConfigurations.
                        SubstituteDataManager.DropBomConfigurationsToUdo(sapbOneForm, formUDO);

                        if (!string.IsNullOrEmpty(lineNum.ToString()) && lineNum.ToString() != "0" && !string.IsNullOrEmpty(revision))
                        {
                            // The loop walks backwards so that DelRowAtPos only shifts rows that
                            // have already been checked. Deleting index 1 of 3 moves the old index
                            // 2 down to 1, which the loop has already passed.
                            for (var i = formUDO.BomConfigurations.Count - 1; i >= 0; i--)
                            {
                                formUDO.BomConfigurations.SetCurrentLine(i);

                                if (formUDO.BomConfigurations.U_ParentLineNo == lineNum.ToString() &&
                                    (formUDO.BomConfigurations.U_ParentRevCode == revision))
                                {
                                    formUDO.BomConfigurations.DelRowAtPos(i);
                                }
                            }
                        }

                        // Writes the new revision and the reduced configuration set to the form.
                        formUDO.LoadToForm(sapbOneForm);

                        var items = sapbOneForm.Items;
                        try
                        {
                            SubstituteDataManager.SetFocus(items);
                            SubstituteDataManager.SelectRow(items, evargs.Row, false);

                            var item = items.Item("DataMtx");
                            var matrix = (SAPbouiCOM.Matrix)item.Specific;
                            try
                            {
                                // The UDO is rebuilt from the form after LoadToForm, so
                                // LoadBomConfigurations reads the state the form now holds.
                                formUDO = (ISubstitute)UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                                formUDO.LoadFromForm(sapbOneForm);
                                // Loads the configurations for the same line number paired with
                                // the new revision.
                                SubstituteDataManager.LoadBomConfigurations(sapbOneForm, item, formUDO, lineNum, newRevision);
                                matrix.LoadFromDataSourceEx(false);
                            }
                            finally
                            {
                                Memory.ReleaseComObject(matrix);
                                Memory.ReleaseComObject(item);
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(items);
                        }

                        if (sapbOneForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        {
                            sapbOneForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }

                        return;
                    }
                    finally
                    {
                        sapbOneForm.Freeze(false);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(sapbOneForm);
            }


        }
        /// <summary>
        /// Adds nothing and hands the call to the base class.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            base.OnDataSelectionAfter(FormUid, data);
        }
        /// <summary>
        /// Link arrows open related records. On DORBEFEN_SIT1, ItemRev opens the header item and
        /// SubRev opens the line's substitute item. On DataMtx, BomCode opens the BOM and BomRev
        /// opens the item details of the BOM code. For each of these columns the standard link
        /// action is cancelled in finally.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var SAPBusinessOneForm = itemEvent.CurrentForm;

            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "DORBEFEN_SIT1":
                        switch (itemEvent.ColUID)
                        {
                            case "ItemRev":
                                try
                                {
                                    var formUDO = (ISubstitute)UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                                    formUDO.LoadFromForm(SAPBusinessOneForm);
                                    formUDO.Revisions.SetCurrentLine(itemEvent.Row - 1);

                                    // Opens the header item code, so the clicked line does not
                                    // change which item opens.
                                    FormOpener.OpenItemDetails(formUDO.Code);
                                    return;
                                }
                                finally
                                {
                                    // Placed in finally so the standard link is cancelled even if
                                    // opening the form throws.
                                    SetBubbleEvent(false);
                                }
                            case "SubRev":
                                try
                                {
                                    var formUDO = (ISubstitute)UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                                    formUDO.LoadFromForm(SAPBusinessOneForm);
                                    formUDO.Revisions.SetCurrentLine(itemEvent.Row - 1);

                                    // Opens the substitute item of the clicked line.
                                    FormOpener.OpenItemDetails(formUDO.Revisions.U_SItemCode);
                                    return;
                                }
                                finally
                                {
                                    SetBubbleEvent(false);
                                }
                        }
                        break;
                    // DataMtx links read from the DataTable "Data", after a flush so unsaved cell
                    // edits are included.
                    case "DataMtx":
                        switch (itemEvent.ColUID)
                        {
                            case "BomCode":
                                var dataSource = SAPBusinessOneForm.DataSources;
                                var dataTables = dataSource.DataTables;
                                var dataTable = dataTables.Item("Data");
                                var rows = dataTable.Rows;

                                var items = SAPBusinessOneForm.Items;
                                var item = items.Item("DataMtx");
                                var matrix = (SAPbouiCOM.Matrix)item.Specific;
                                try
                                {
                                    matrix.FlushToDataSource();

                                    var row = itemEvent.Row - 1;

                                    // Rejects row 0 (index -1) and rows past the end of the table
                                    // before reading.
                                    if (row >= 0 && row < rows.Count)
                                    {
                                        var bomCode = dataTable.GetValue("BomCode",
                                            itemEvent.Row - 1).ToString();
                                        var revCode = dataTable.GetValue("BomRevCode",
                                            itemEvent.Row - 1).ToString();

                                        // A BOM opens only when both its code and its revision are
                                        // filled.
                                        if (!string.IsNullOrEmpty(bomCode) && !string.IsNullOrEmpty(revCode))
                                        {
                                            FormOpener.OpenBillOfMaterials(bomCode, revCode);
                                        }
                                    }

                                    // The return ends this case section, which C# requires so that
                                    // control cannot fall into BomRev. The finally still cancels
                                    // the event and releases the objects.
                                    return;
                                }
                                finally
                                {
                                    SetBubbleEvent(false);

                                    Memory.ReleaseComObject(matrix);
                                    Memory.ReleaseComObject(item);
                                    Memory.ReleaseComObject(items);
                                    Memory.ReleaseComObject(rows);
                                    Memory.ReleaseComObject(dataTable);
                                    Memory.ReleaseComObject(dataTables);
                                    Memory.ReleaseComObject(dataSource);
                                }

                            // Same steps as BomCode, but it needs only the BOM code and opens that
                            // item's details.
                            case "BomRev":
                                var dataSource2 = SAPBusinessOneForm.DataSources;
                                var dataTables2 = dataSource2.DataTables;
                                var dataTable2 = dataTables2.Item("Data");
                                var rows2 = dataTable2.Rows;

                                var items2 = SAPBusinessOneForm.Items;
                                var item2 = items2.Item("DataMtx");
                                var matrix2 = (SAPbouiCOM.Matrix)item2.Specific;
                                try
                                {
                                    matrix2.FlushToDataSource();

                                    var row = itemEvent.Row - 1;

                                    if (row >= 0 && row < rows2.Count)
                                    {
                                        var bomCode = dataTable2.GetValue("BomCode",
                                            itemEvent.Row - 1).ToString();

                                        if (!string.IsNullOrEmpty(bomCode))
                                        {
                                            FormOpener.OpenItemDetails(bomCode);
                                        }
                                    }

                                    return;
                                }
                                finally
                                {
                                    SetBubbleEvent(false);

                                    Memory.ReleaseComObject(matrix2);
                                    Memory.ReleaseComObject(item2);
                                    Memory.ReleaseComObject(items2);
                                    Memory.ReleaseComObject(rows2);
                                    Memory.ReleaseComObject(dataTable2);
                                    Memory.ReleaseComObject(dataTables2);
                                    Memory.ReleaseComObject(dataSource2);
                                }

                        }
                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(SAPBusinessOneForm);
            }
        }
        /// <summary>
        /// Clicking the RowNo cell of a revision line loads that line's BOM configurations into
        /// DataMtx. The two labels choose which matrix the form Settings apply to.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var SAPBusinessOneForm = itemEvent.CurrentForm;

            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "DORBEFEN_SIT1":
                        if (itemEvent.ColUID == "RowNo")
                        {
                            SAPBusinessOneForm.Freeze(true);

                            try
                            {
                                var formUDO = (ISubstitute)UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                                formUDO.LoadFromForm(SAPBusinessOneForm);

                                // Row 0 and rows past the revision lines exit early, and the
                                // finally still unfreezes. For example, with 3 lines a click on
                                // row 4 gives index 3, which equals the count and so exits.
                                if (itemEvent.Row == 0 || (itemEvent.Row - 1) >= formUDO.Revisions.Count)
                                {
                                    return;
                                }

                                formUDO.Revisions.SetCurrentLine(itemEvent.Row - 1);

                                var items = SAPBusinessOneForm.Items;
                                var item = items.Item("DataMtx");
                                var matrix = (SAPbouiCOM.Matrix)item.Specific;

                                try
                                {
                                    // Calls SetFocus before the flush and reload that follow, the
                                    // same order used in OnItemPressedAfter.
                                    SubstituteDataManager.SetFocus(items);

                                    matrix.FlushToDataSource();
                                    // The line number and revision of the clicked line choose
                                    // which configurations DataMtx shows.
                                    SubstituteDataManager.LoadBomConfigurations(SAPBusinessOneForm, item, formUDO, formUDO.Revisions.U_LineNum, formUDO.Revisions.U_Revision);
                                    matrix.LoadFromDataSourceEx(false);
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(matrix);
                                    Memory.ReleaseComObject(item);
                                    Memory.ReleaseComObject(items);
                                }

                                // The UDO is written back only after DataMtx has been reloaded.
                                formUDO.LoadToForm(SAPBusinessOneForm);
                            }
                            finally
                            {
                                SAPBusinessOneForm.Freeze(false);
                            }
                        }
                        break;
                    case "SubsLbl":
                        try
                        {
                            SAPBusinessOneForm.Freeze(true);
                            // Form Settings will now target the substitutes matrix. BomsLbl below
                            // points them at DORBEFEN_SIT2.
                            SAPBusinessOneForm.Settings.MatrixUID = "DORBEFEN_SIT1";
                        }
                        finally
                        {
                            SAPBusinessOneForm.Freeze(false);
                        }

                        break;
                    case "BomsLbl":
                        try
                        {
                            SAPBusinessOneForm.Freeze(true);
                            SAPBusinessOneForm.Settings.MatrixUID = "DORBEFEN_SIT2";
                        }
                        finally
                        {
                            SAPBusinessOneForm.Freeze(false);
                        }

                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(SAPBusinessOneForm);
            }
        }
        /// <summary>
        /// Pressing the Default checkbox on a revision line selects that line and reloads DataMtx
        /// with its BOM configurations, numbering unsaved lines first.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var SAPBusinessOneForm = itemEvent.CurrentForm;

            try
            {
                if (itemEvent.ItemUID == "DORBEFEN_SIT1")
                {
                    switch (itemEvent.ColUID)
                    {
                        case "Default":
                            SAPBusinessOneForm.Freeze(true);

                            try
                            {
                                var formUDO = (ISubstitute)UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                                formUDO.LoadFromForm(SAPBusinessOneForm, true);

                                // Header (0) and negative rows exit early, as do rows past the
                                // last revision line.
                                if (itemEvent.Row <= 0 || (itemEvent.Row - 1) >= formUDO.Revisions.Count)
                                {
                                    return;
                                }

                                formUDO.Revisions.SetCurrentLine(itemEvent.Row - 1);
                                // Lines not yet saved (of a new entry) have no number: they take the next ones now, in
                                // their order, which the add keeps, so the bills given to a line stay tied to it.
                                ((ChildBeans)formUDO.Revisions).NumberLines("LineId");

                                var items = SAPBusinessOneForm.Items;
                                var item = items.Item("DataMtx");
                                var matrix = (SAPbouiCOM.Matrix)item.Specific;

                                try
                                {
                                    SubstituteDataManager.SetFocus(items);
                                    // SelectRow receives the 1-based event row, not the 0-based
                                    // line index.
                                    SubstituteDataManager.SelectRow(items, itemEvent.Row, false);
                                    matrix.FlushToDataSource();
                                    // Uses U_LineNum after NumberLines, so a new line is loaded
                                    // under the number it was just given.
                                    SubstituteDataManager.LoadBomConfigurations(SAPBusinessOneForm, item, formUDO, formUDO.Revisions.U_LineNum, formUDO.Revisions.U_Revision);
                                    matrix.LoadFromDataSourceEx(false);
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(matrix);
                                    Memory.ReleaseComObject(item);
                                    Memory.ReleaseComObject(items);
                                }

                                formUDO.LoadToForm(SAPBusinessOneForm);
                            }
                            finally
                            {
                                SAPBusinessOneForm.Freeze(false);
                            }

                            break;
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(SAPBusinessOneForm);
            }
        }
        /// <summary>
        /// Runs the XML-driven resizer while the form is visible, then lays out the BOM area by
        /// hand from the "Rectangle" item. The matrix ends 5 above the rectangle's bottom, the
        /// remarks label sits 15 below it, and the remarks box sits 15 below the label at the
        /// rectangle's width. For example, a rectangle at Top 100 with Height 200 and a matrix at
        /// Top 120 give a matrix Height of 175, a label Top of 315 and a box Top of 330.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var SAPBusinessOneForm = itemEvent.CurrentForm;

            // Any exception during layout is swallowed by the empty catch. The finally still
            // unfreezes and releases the form.
            try
            {
                SAPBusinessOneForm.Freeze(true);

                if (SAPBusinessOneForm.VisibleEx)
                {
                    formresizer.Resize(ref SAPBusinessOneForm);
                }


                var items = SAPBusinessOneForm.Items;

                var rectangle = items.Item("Rectangle");
                var matrix = items.Item("DataMtx");

                var rmkLbl = items.Item("RmkLbl");
                var rmkEdit = items.Item("RmkTbx");

                try
                {
                    matrix.Height = rectangle.Top + rectangle.Height - matrix.Top - 5;
                    rmkLbl.Top = rectangle.Top + rectangle.Height + 15;
                    rmkEdit.Top = rmkLbl.Top + 15;
                    rmkEdit.Width = rectangle.Width;
                }
                finally
                {
                    Memory.ReleaseComObject(rmkEdit);
                    Memory.ReleaseComObject(rmkLbl);

                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(rectangle);

                    Memory.ReleaseComObject(items);
                }
            }
            catch
            {

            }
            finally
            {
                SAPBusinessOneForm.Freeze(false);
                Memory.ReleaseComObject(SAPBusinessOneForm);
            }
        }
        public override Boolean HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of type "DORBEFEN_Substitute" are passed to these handlers.
            return itemEvent.FormTypeEx == "DORBEFEN_Substitute";
        }
        public void InitializeFormResizeInfo()
        {
            // The path is built from the process working directory, so the form XML must sit under
            // UI\Forms\Custom\Substitute relative to that directory.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\Substitute\SubstituteForm.xml");
        }

        #region Private members
        /// <summary>
        /// Returns the prepared SQL text without running it. It selects U_Code and U_Description
        /// from the revision table for the given parent item, limited to status 'ACT'. The item
        /// code is passed as a parameter rather than joined into the text.
        /// </summary>
        private string GetDataTableSql(string code)
        {
            var queryManager = new QueryManager
            {
                CommandText = @"SELECT ""U_Code"", ""U_Description"" FROM ""@DORBEFEN_IDT1"" WHERE ""U_ParentItemCode"" = @ItemCode AND ""U_Status"" = 'ACT'"
            };
            queryManager.AddParameter("ItemCode", code);

            return queryManager.GetPreparedSQL();
        }
        /// <summary>
        /// Collects the Code field of every row the query returns, one per BOM that matches the
        /// item and revision. An empty result gives an empty list, which the caller treats as no
        /// BOMs. The using block disposes the recordset on each return.
        /// </summary>
        private List<string> GetMatchingBomCodes(string itemCode, string revCode)
        {
            // ReSharper disable once UseUsingDeclaration
            using (var recordSet = Query.SystemQueries.GetMatchingBomCodes("", itemCode, revCode))
            {
                var matchingBomCodes = new List<string>();

                var rows = recordSet.RecordCount;

                if (rows == 0)
                {
                    return matchingBomCodes;
                }

                for (var row = 0; row < rows; row++)
                {
                    matchingBomCodes.Add(recordSet.Fields.Item("Code").Value.ToString());
                    // The cursor advances after each read, and RecordCount sets how many rows are
                    // read.
                    recordSet.MoveNext();
                }

                return matchingBomCodes;
            }
        }
        /// <summary>
        /// Builds one Code = value condition per code, chained with OR and wrapped in one outer
        /// pair of brackets. For codes A, B and C: the first opens 2 brackets and closes 1, the
        /// middle opens 1 and closes 1, and the last opens 1 and closes 2, giving ((Code=A) OR
        /// (Code=B) OR (Code=C)). A single code opens 2 and closes 2, with no relationship set.
        /// </summary>
        private SAPbouiCOM.Conditions GetBomConditions(List<string> codes)
        {
            // The Conditions collection is made by the client rather than taken from the
            // choose-from-list. This gives an empty set that SetConditions then swaps in whole.
            var conditions = (SAPbouiCOM.Conditions)ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_Conditions);

            var count = codes.Count;

            for (var i = 0; i < count; i++)
            {
                var condition = conditions.Add();

                if (i == 0)
                {
                    condition.BracketOpenNum = 2;
                }
                else
                {
                    condition.BracketOpenNum = 1;
                }

                condition.Alias = "Code";
                condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                condition.CondVal = codes[i];

                // The last condition gets no relationship, so the chain ends there.
                if (i == (count - 1))
                {
                    condition.BracketCloseNum = 2;
                }
                else
                {
                    condition.BracketCloseNum = 1;
                    condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_OR;
                }
            }

            return conditions;
        }
        private string GetBomRemarks(string itemCode, string revCode)
        {
            var bomQueryManager = new QueryManager();
            bomQueryManager.SimpleTableName = "@DORBEFEN_OBOM";
            bomQueryManager.SetSimpleResultFields("U_Remarks");
            bomQueryManager.SetSimpleWhereFields("U_ItemCode", "U_Revision");
            // ReSharper disable once UseUsingDeclaration
            using (var revRs = bomQueryManager.ExecuteSimpleParameters("", itemCode, revCode))
            {
                if (revRs.RecordCount == 0)
                {
                    return "";
                }

                return revRs.Fields.Item("U_Remarks").Value.ToString();
            }
        }
        #endregion
    }
}
