/*
 * Handles user-interface events of the DORBEFEN_Substitute form. Each line of the DORBEFEN_SIT1
 * matrix pairs a revision of the header item with a substitute item and its revision. The DataMtx
 * matrix, backed by the "Data" data table, lists BOM configurations for the chosen line. Most
 * handlers rebuild an ISubstitute document from the form with LoadFromForm, move its Revisions
 * child to the 0-based line that matches the 1-based matrix row, change values, and write them
 * back with LoadToForm. The revision choice lists are replaced by DataSelectorForm, whose result
 * returns through OnDataSelectionAfter, while the BOM choice lists are narrowed with conditions
 * built from SQL lookups. Edits move a saved form from OK to Update mode, and each COM object
 * taken from the form is released in a finally block.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using UDOFactoryBase = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    /// <summary>
    /// Carries the same form type string that HandleEvent compares with FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_Substitute")]
    internal class SubstitutesEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Marks the handler for resizing at initialization and loads the layout file that
        /// OnFormResizeAfter later passes to formresizer.
        /// </summary>
        public SubstitutesEventHandler()
        {
            isFormResizedForInitialization = true;
            InitializeFormResizeInfo();
        }
        /// <summary>
        /// Skips matrix-load events while the form's "Load" user data source holds a positive
        /// count, lowering it by one per skipped event; with "2" the next two loads are cancelled
        /// and the third runs normally.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent) // pre-event
        {
            Form form = itemEvent.CurrentForm;
            DataSource ds = form.DataSources;
            UserDataSources usds = ds.UserDataSources;
            UserDataSource loadCounter = usds.Item("Load");

            try
            {
                // A value that cannot be converted throws here and is swallowed by the empty
                // catch, so the load then proceeds unchanged.
                int counter = Convert.ToInt32(loadCounter.ValueEx);
                if (counter > 0)
                {
                    base.SetBubbleEvent(false); // event stop propagation in the system.
                    loadCounter.ValueEx = (counter - 1).ToString(); // post clean - activate LoadBefore procedure again  

                }
            }
            catch { }
            finally
            {
                // Released in reverse order of acquisition: the counter source first, the form
                // last.
                Memory.ReleaseComObject(loadCounter);
                Memory.ReleaseComObject(usds);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Replaces the two revision choice lists with DataSelectorForm and restricts the two BOM
        /// choice lists to BOMs that match the revision line selected in DORBEFEN_SIT1.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent) // pre-event
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;

            try
            {
                string chooseFromListUID = cflEvent.ChooseFromListUID;

                switch (chooseFromListUID)
                {
                    case "CFL_ItemRevision":
                        {
                            try
                            {

                                form.Freeze(true);

                                // A fresh document is filled from the current form content, so it
                                // reflects unsaved edits rather than the stored record;
                                // itemEvent.Row is 1-based and SetCurrentLine takes a 0-based
                                // index, hence Row - 1 below.
                                ISubstitute document = (ISubstitute)UDOFactoryBase.CreateDocument(string.Empty, ObjectTypes.SubstituteForm);

                                ((UIUDOBean)document).LoadFromForm(form);

                                ((IUDOChildBean)document.Revisions).SetCurrentLine(itemEvent.Row - 1);

                                DataSelectorForm.FormUid = FormUID;
                                // The selector lists active revisions of the header item code,
                                // using the SQL text built by GetDataTableSql; its two captions
                                // label the U_Code and U_Description columns.
                                DataSelectorForm.DataTable = GetDataTableSql(document.Code);
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ListOfRevisionsForItem", document.Code);
                                DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("SubstituteItemCodeColumn"), Translation.GetTranslatedMessage("SubstituteItemNameColumn") };
                                // The choice is handled later in OnDataSelectionAfter. The finally
                                // block cancels the standard list in every case, even when opening
                                // the selector fails, so only the selector appears.
                                DataSelectorForm.OpenForm(cflEvent.ChooseFromListUID, itemEvent, true);
                            }
                            finally { form.Freeze(false); SetBubbleEvent(false); }
                        }
                        break;

                    // Same flow as CFL_ItemRevision, but the revisions listed belong to the
                    // substitute item of the clicked line rather than to the header item.
                    case "CFL_SubstituteRevision":
                        {
                            try
                            {
                                form.Freeze(true);

                                ISubstitute document = (ISubstitute)UDOFactoryBase.CreateDocument(string.Empty, ObjectTypes.SubstituteForm);

                                ((UIUDOBean)document).LoadFromForm(form);

                                ((IUDOChildBean)document.Revisions).SetCurrentLine(itemEvent.Row - 1);

                                DataSelectorForm.FormUid = FormUID;
                                // The substitute item code of the current line, not the header
                                // code, selects the revisions and also appears in the title.
                                DataSelectorForm.DataTable = GetDataTableSql(document.Revisions.U_SItemCode);
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ListOfRevisionsForItem", document.Revisions.U_SItemCode);
                                DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("SubstituteItemCodeColumn"), Translation.GetTranslatedMessage("SubstituteItemNameColumn") };
                                DataSelectorForm.OpenForm(cflEvent.ChooseFromListUID, itemEvent, true);
                            }
                            finally { form.Freeze(false); SetBubbleEvent(false); }
                        }
                        break;

                    // Both BOM lists are filtered by the line selected in DORBEFEN_SIT1, not by
                    // itemEvent.Row. When a check fails the list is cancelled; when all pass, the
                    // event bubbles on so the standard list opens with the new conditions.
                    case "CFL_BomCode":
                    case "CFL_BomName":
                        {
                            try
                            {
                                form.Freeze(true);

                                ISubstitute document = (ISubstitute)UDOFactoryBase.CreateDocument(string.Empty, ObjectTypes.SubstituteForm);

                                ((UIUDOBean)document).LoadFromForm(form);

                                Items items = form.Items;
                                Item matrixItem = items.Item("DORBEFEN_SIT1");
                                Matrix matrix = matrixItem.Specific as Matrix;

                                try
                                {
                                    // GetNextSelectedRow returns -1 when no row is selected; an
                                    // exception is treated the same way.
                                    int selected = -1;

                                    try
                                    {
                                        selected = matrix.GetNextSelectedRow(0, BoOrderType.ot_RowOrder);
                                    }
                                    catch { SetBubbleEvent(false); break; }

                                    // break leaves the switch; the enclosing finally blocks still
                                    // release the matrix objects and unfreeze the form.
                                    if (selected == -1) { SetBubbleEvent(false); break; }

                                    // selected is a 1-based matrix row, so a value above the child
                                    // count points past the last revision line; with 3 lines, row
                                    // 4 is rejected.
                                    if (selected > ((IUDOChildBean)document.Revisions).Count) { SetBubbleEvent(false); break; }

                                    ((IUDOChildBean)document.Revisions).SetCurrentLine(selected - 1);

                                    // A line for which IsRowFilled is false is rejected the same
                                    // way, so no list opens for it.
                                    if (!((ChildBeans)(document.Revisions)).IsRowFilled()) { SetBubbleEvent(false); break; }

                                    // Looks up BOM codes for the header item code together with
                                    // the selected line's revision.
                                    List<string> bomCodes = GetMatchingBomCodes(document.Code, document.Revisions.U_Revision);

                                    if (bomCodes.Count == 0)
                                    {
                                        // With no match the user gets a status message naming the
                                        // item and revision, and no list opens.
                                        StatusBarTools.DisplayMessage("Substitute_ThereAreNoMatchingBomsForItemRevision", document.Code, document.Revisions.U_Revision);
                                        SetBubbleEvent(false);
                                        break;
                                    }

                                    ChooseFromListCollection cfls = form.ChooseFromLists;
                                    ChooseFromList cfl = cfls.Item(cflEvent.ChooseFromListUID);

                                    try
                                    {
                                        // GetBomConditions always receives a non-empty list here,
                                        // because the empty case left the switch above.
                                        cfl.SetConditions(GetBomConditions(bomCodes));
                                    }
                                    finally { Memory.ReleaseComObject(cfl); Memory.ReleaseComObject(cfls); }
                                }
                                finally { Memory.ReleaseComObject(matrix); Memory.ReleaseComObject(matrixItem); Memory.ReleaseComObject(items); }
                            }
                            finally
                            {
                                form.Freeze(false);
                            }
                        }
                        break;
                }

            }
            finally { Memory.ReleaseComObject(cflEvent); Memory.ReleaseComObject(form); }
        }

        /// <summary>
        /// Copies the values picked in the standard choice lists into the form: the header item,
        /// the substitute item of a revision line, or a BOM on a configuration row.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent) // post-event
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            DataTable cflDataTable = cflEvent.SelectedObjects;

            try
            {

                // The form is frozen before the null check; the early return still passes through
                // the finally block that unfreezes and releases.
                form.Freeze(true);

                if (cflDataTable == null) return;

                switch (cflEvent.ChooseFromListUID)
                {
                    case "CFL_ItemCode":
                    case "CFL_ItemName":
                        {
                            // The header item is only set while the form is in Add mode; in other
                            // modes the choice is ignored.
                            if (form.Mode == BoFormMode.fm_ADD_MODE)
                            {
                                ISubstitute document = (ISubstitute)UDOFactoryBase.CreateDocument(string.Empty, ObjectTypes.SubstituteForm);
                                ((UIUDOBean)document).LoadFromForm(form);

                                DataSource ds = form.DataSources;
                                DBDataSources dbs = ds.DBDataSources;
                                DBDataSource souceItemHeader = dbs.Item("@DORBEFEN_OSIT");

                                UserDataSources usds = ds.UserDataSources;
                                UserDataSource itemNameDbs = usds.Item("ItemName");
                                // Only row 0 of the header data source and of the choice result
                                // are used, so a multi-selection keeps its first item. After these
                                // writes the document is loaded from the form again and written
                                // back, so the form shows the document's view of the new header
                                // item.
                                try
                                {
                                    souceItemHeader.SetValue("Code", 0, cflDataTable.GetValue("ItemCode", 0));
                                    souceItemHeader.SetValue("Name", 0, cflDataTable.GetValue("ItemName", 0));
                                    itemNameDbs.ValueEx = cflDataTable.GetValue("ItemName", 0);
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(itemNameDbs); Memory.ReleaseComObject(usds);
                                    Memory.ReleaseComObject(souceItemHeader); Memory.ReleaseComObject(dbs); Memory.ReleaseComObject(ds);
                                }

                                ((UIUDOBean)document).LoadFromForm(form);
                                ((UIUDOBean)document).LoadToForm(form);
                            }
                        }
                        break;

                    case "CFL_SubstituteCode":
                    case "CFL_SubstituteName":
                        {
                            ISubstitute document = (ISubstitute)UDOFactoryBase.CreateDocument(string.Empty, ObjectTypes.SubstituteForm);
                            ((UIUDOBean)document).LoadFromForm(form);

                            // The picked item code sets the substitute item and is also used to
                            // look up its default revision below.
                            string itemCode = cflDataTable.GetValue("ItemCode", 0).ToString();

                            ((IUDOChildBean)document.Revisions).SetCurrentLine(itemEvent.Row - 1);
                            document.Revisions.U_SItemCode = itemCode;
                            document.Revisions.SItemName = cflDataTable.GetValue("ItemName", 0);
                            // The substitute revision starts as the item's default revision code,
                            // and the line is flagged as default with a ratio of 1.
                            document.Revisions.U_SRevision = ItemDetails.GetItemDefaultRevisionCode("", itemCode);
                            document.Revisions.U_IsDefault = YesNoType.Yes;
                            document.Revisions.U_Ratio = 1;

                            ((UIUDOBean)document).LoadToForm(form);

                            // A change on a saved record moves the form from OK to Update mode so
                            // it can be saved; other modes are left as they are. The same step
                            // follows each edit below.
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        break;

                    // Writes the picked BOM into the "Data" table row behind DataMtx and keeps one
                    // blank row at the end for the next entry.
                    case "CFL_BomCode":
                    case "CFL_BomName":
                    case "CFL_BomRevision":
                        {
                            DataSource ds = form.DataSources;
                            DataTables dts = ds.DataTables;
                            DataTable dt = dts.Item("Data");
                            DataRows dtRows = dt.Rows;

                            Items items = form.Items;
                            Item matrixItem = items.Item("DataMtx");
                            Matrix matrix = matrixItem.Specific as Matrix;

                            try
                            {
                                // The BOM's item code and revision come from U_ItemCode and
                                // U_Revision of the choice result; the name is only looked up when
                                // a code is present, otherwise it stays empty.
                                string bomCode = cflDataTable.GetValue("U_ItemCode", 0).ToString();
                                string bomRevCode = cflDataTable.GetValue("U_Revision", 0).ToString();
                                string bomName = "";
                                if (!string.IsNullOrEmpty(bomCode))
                                {
                                    bomName = ItemUtils.GetItemName("", bomCode);
                                }

                                // Matrix edits are flushed into the table first; without this,
                                // LoadFromDataSourceEx below would overwrite unsaved cells with
                                // older table values.
                                matrix.FlushToDataSource();
                                // The 0-based table index of the 1-based matrix row.
                                int row = itemEvent.Row - 1;
                                dt.SetValue("BomCode", row, bomCode);
                                dt.SetValue("BomName", row, bomName);
                                dt.SetValue("BomRevCode", row, bomRevCode);
                                // Remarks come from the BOM record for that code and revision, or
                                // are empty when none is found.
                                dt.SetValue("BomRemarks", row, GetBomRemarks(bomCode, bomRevCode));

                                // If the last row now has a BOM code, a blank configuration is
                                // appended that copies the edited row's parent line, parent
                                // revision, validity dates, ratio and remarks. With 3 rows and a
                                // pick on matrix row 3 (index 2), a fourth row is added; a pick on
                                // row 1 while row 3 is still blank adds nothing.
                                int lastRow = dtRows.Count - 1;
                                if (!string.IsNullOrEmpty(dt.GetValue("BomCode", lastRow)))
                                {
                                    DateTime? validFrom = dt.GetValue("ValidFrom", row);
                                    DateTime? validTo = dt.GetValue("ValidTo", row);
                                    SubstituteDataManager.AddEmptyBomConfiguration
                                        (
                                        dt,
                                        dtRows,
                                        dt.GetValue("ParLineNo", row),
                                        dt.GetValue("ParRevCode", row),
                                        validFrom,
                                        validTo,
                                        dt.GetValue("Ratio", row),
                                        dt.GetValue("Remarks", row)
                                        );
                                }

                                // Redraws the matrix from the updated table.
                                matrix.LoadFromDataSourceEx(false);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            finally { Memory.ReleaseComObject(matrix); Memory.ReleaseComObject(matrixItem); Memory.ReleaseComObject(items); Memory.ReleaseComObject(dtRows); Memory.ReleaseComObject(dt); Memory.ReleaseComObject(dts); Memory.ReleaseComObject(ds); }
                        }
                        break;
                }

            }
            finally
            {
                form.Freeze(false); Memory.ReleaseComObject(cflDataTable);
                Memory.ReleaseComObject(cflEvent); Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Receives the value chosen in DataSelectorForm. MasterFormUID names the Substitute form
        /// that opened it, and ColumnUID tells which revision column was edited.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs) // post-event
        {
            Form form = ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);

            try
            {
                switch (evargs.ColumnUID)
                {
                    case "SubRev":
                        {
                            // An empty selection leaves the form untouched.
                            if (((SortedList<int, Dictionary<string, object>>)evargs.Values).Any())
                            {
                                try
                                {
                                    form.Freeze(true);

                                    ISubstitute document = (ISubstitute)UDOFactoryBase.CreateDocument(String.Empty, ObjectTypes.SubstituteForm);
                                    ((UIUDOBean)document).LoadFromForm(form);
                                    ((IUDOChildBean)document.Revisions).SetCurrentLine(evargs.Row - 1);
                                    ISubstituteRevision revision = document.Revisions;

                                    // Only the first entry, the one with the lowest key in the
                                    // sorted list, is used; its U_Code is the revision code
                                    // returned by the GetDataTableSql query.
                                    KeyValuePair<int, Dictionary<string, object>> data = ((SortedList<int, Dictionary<string, object>>)evargs.Values).First();
                                    revision.U_SRevision = data.Value["U_Code"].ToString();

                                    ((UIUDOBean)document).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                finally { form.Freeze(false); }
                            }
                        }
                        break;

                    // Changing a line's item revision also removes the BOM configurations that
                    // belonged to its previous revision and reloads DataMtx for the new one.
                    case "ItemRev":
                        {
                            if (((SortedList<int, Dictionary<string, object>>)evargs.Values).Any())
                            {
                                try
                                {
                                    form.Freeze(true);

                                    ISubstitute document = (ISubstitute)UDOFactoryBase.CreateDocument(String.Empty, ObjectTypes.SubstituteForm);
                                    ((UIUDOBean)document).LoadFromForm(form);
                                    ((IUDOChildBean)document.Revisions).SetCurrentLine(evargs.Row - 1);

                                    // Line number and old revision are read before the revision is
                                    // overwritten, because together they identify the
                                    // configurations to delete.
                                    int revParLineNum = ((IUDOChildBean)document.Revisions).U_LineNum;
                                    string revRevCode = document.Revisions.U_Revision;

                                    KeyValuePair<int, Dictionary<string, object>> data = ((SortedList<int, Dictionary<string, object>>)evargs.Values).First();
                                    string newRev = data.Value["U_Code"].ToString();
                                    document.Revisions.U_Revision = newRev;


                                    // The BomConfigurations scanned below are those the document
                                    // holds after this call.
                                    SubstituteDataManager.DropBomConfigurationsToUdo(form, document);

                                    // Deletion runs only when the line has a non-zero number and a
                                    // previous revision, so a line that had no revision yet
                                    // deletes nothing.
                                    if (!string.IsNullOrEmpty(revParLineNum.ToString()) && revParLineNum.ToString() != "0" && !string.IsNullOrEmpty(revRevCode))
                                    {

                                        // Iterates backwards so that deleting a line does not
                                        // shift the indices still to be visited; deleting index 2
                                        // of 4 leaves indices 0 and 1 in place.
                                        for (int i = ((IUDOChildBean)document.BomConfigurations).Count - 1; i >= 0; i--)
                                        {
                                            ((IUDOChildBean)document.BomConfigurations).SetCurrentLine(i);
                                            // U_ParentLineNo and U_ParentRevCode are compared as
                                            // strings, so the integer line number is converted
                                            // first.
                                            if (document.BomConfigurations.U_ParentLineNo == revParLineNum.ToString() && document.BomConfigurations.U_ParentRevCode == revRevCode)
                                            {
                                                ((IUDOChildBean)document.BomConfigurations).DelRowAtPos(i);
                                            }
                                        }
                                    }

                                    ((UIUDOBean)document).LoadToForm(form);
                                    Items items = form.Items;
                                    try
                                    {
                                        // Focus and selection move to the edited revision line
                                        // before its configurations are shown.
                                        SubstituteDataManager.SetFocus(items);
                                        SubstituteDataManager.SelectRow(items, evargs.Row, false);

                                        Item bomConfigurationMtxItem = items.Item("DataMtx");
                                        Matrix bomConfigurationMtx = bomConfigurationMtxItem.Specific as Matrix;

                                        try
                                        {
                                            // A new document is loaded from the form after
                                            // LoadToForm, so the configuration load starts from
                                            // what the form now holds, under the new revision
                                            // code.
                                            document = (ISubstitute)UDOFactoryBase.CreateDocument(String.Empty, ObjectTypes.SubstituteForm);
                                            ((UIUDOBean)document).LoadFromForm(form);
                                            SubstituteDataManager.LoadBomConfigurations(form, bomConfigurationMtxItem, document, revParLineNum, newRev);

                                            bomConfigurationMtx.LoadFromDataSourceEx(false);
                                        }
                                        finally { Memory.ReleaseComObject(bomConfigurationMtx); Memory.ReleaseComObject(bomConfigurationMtxItem); }
                                    }
                                    finally { Memory.ReleaseComObject(items); }
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                finally { form.Freeze(false); }
                            }
                        }
                        break;
                }
            }
            finally { Memory.ReleaseComObject(form); }
        }

        /// <summary>
        /// Forwards this overload to the base class unchanged.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            base.OnDataSelectionAfter(FormUid, data);
        }

        /// <summary>
        /// Handles link arrows in both matrices and cancels the default link action in every
        /// handled column, opening the target itself.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent) // pre-event
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                if (itemEvent.ItemUID == "DORBEFEN_SIT1")
                {
                    if (itemEvent.ColUID == "ItemRev")
                    {
                        try
                        {
                            ISubstitute document = (ISubstitute)UDOFactoryBase.CreateDocument(String.Empty, ObjectTypes.SubstituteForm);
                            ((UIUDOBean)document).LoadFromForm(form);

                            ((IUDOChildBean)document.Revisions).SetCurrentLine(itemEvent.Row - 1);
                            // The ItemRev link opens the header item code, not an item taken from
                            // the clicked line.
                            FormOpener.OpenItemDetails(document.Code);
                        }
                        finally { SetBubbleEvent(false); }
                    }
                    if (itemEvent.ColUID == "SubRev")
                    {
                        try
                        {
                            ISubstitute document = (ISubstitute)UDOFactoryBase.CreateDocument(String.Empty, ObjectTypes.SubstituteForm);
                            ((UIUDOBean)document).LoadFromForm(form);

                            ((IUDOChildBean)document.Revisions).SetCurrentLine(itemEvent.Row - 1);
                            // The SubRev link opens the substitute item of the clicked line.
                            FormOpener.OpenItemDetails(document.Revisions.U_SItemCode);
                        }
                        finally { SetBubbleEvent(false); }
                    }
                }
                else if (itemEvent.ItemUID == "DataMtx")
                {
                    if (itemEvent.ColUID == "BomCode")
                    {
                        DataSource ds = form.DataSources;
                        DataTables dts = ds.DataTables;
                        DataTable dt = dts.Item("Data");
                        DataRows dtRows = dt.Rows;

                        Items items = form.Items;
                        Item matrixItem = items.Item("DataMtx");
                        Matrix matrix = matrixItem.Specific as Matrix;

                        try
                        {
                            // Flushing first makes the table hold the codes currently shown,
                            // including unsaved edits.
                            matrix.FlushToDataSource();
                            int row = itemEvent.Row - 1;

                            // Rows outside the table, such as 0 or one past the end, open nothing.
                            if (row >= 0 && row < dtRows.Count)
                            {
                                string bomCode = dt.GetValue("BomCode", itemEvent.Row - 1);
                                string bomRevCode = dt.GetValue("BomRevCode", itemEvent.Row - 1);

                                // A BOM is opened only when both its code and revision are set.
                                if (!string.IsNullOrEmpty(bomCode) && !string.IsNullOrEmpty(bomRevCode))
                                {
                                    FormOpener.OpenBillOfMaterials(bomCode, bomRevCode);
                                }
                            }
                        }
                        finally { SetBubbleEvent(false); Memory.ReleaseComObject(matrix); Memory.ReleaseComObject(matrixItem); Memory.ReleaseComObject(items); Memory.ReleaseComObject(dtRows); Memory.ReleaseComObject(dt); Memory.ReleaseComObject(dts); Memory.ReleaseComObject(ds); }
                    }
                    // The BomRev link opens the item details of the row's BOM code; only the code
                    // needs to be present.
                    if (itemEvent.ColUID == "BomRev")
                    {
                        DataSource ds = form.DataSources;
                        DataTables dts = ds.DataTables;
                        DataTable dt = dts.Item("Data");
                        DataRows dtRows = dt.Rows;

                        Items items = form.Items;
                        Item matrixItem = items.Item("DataMtx");
                        Matrix matrix = matrixItem.Specific as Matrix;

                        try
                        {
                            matrix.FlushToDataSource();
                            int row = itemEvent.Row - 1;

                            if (row >= 0 && row < dtRows.Count)
                            {
                                string bomCode = dt.GetValue("BomCode", itemEvent.Row - 1);

                                if (!string.IsNullOrEmpty(bomCode))
                                {
                                    FormOpener.OpenItemDetails(bomCode);
                                }
                            }
                        }
                        finally { SetBubbleEvent(false); Memory.ReleaseComObject(matrix); Memory.ReleaseComObject(matrixItem); Memory.ReleaseComObject(items); Memory.ReleaseComObject(dtRows); Memory.ReleaseComObject(dt); Memory.ReleaseComObject(dts); Memory.ReleaseComObject(ds); }
                    }
                }
            }
            finally { Memory.ReleaseComObject(form); }
        }

        /// <summary>
        /// Shows the BOM configurations of a revision line when its row-number cell is clicked, and
        /// chooses which matrix the form settings apply to when one of the two labels is clicked.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent) // post-event
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                if (itemEvent.ItemUID == "DORBEFEN_SIT1" && itemEvent.ColUID == "RowNo")
                {
                    form.Freeze(true);
                    try
                    {
                        ISubstitute document = (ISubstitute)UDOFactoryBase.CreateDocument(String.Empty, ObjectTypes.SubstituteForm);
                        ((UIUDOBean)document).LoadFromForm(form);

                        // Row 0 and rows beyond the revision lines are ignored; the return still
                        // runs the finally blocks that unfreeze and release.
                        if (itemEvent.Row == 0 || itemEvent.Row - 1 >= ((IUDOChildBean)document.Revisions).Count)
                        {
                            return;
                        }

                        ((IUDOChildBean)document.Revisions).SetCurrentLine(itemEvent.Row - 1);

                        Items items = form.Items;
                        Item bomConfigurationMtxItem = items.Item("DataMtx");
                        Matrix bomConfigurationMtx = bomConfigurationMtxItem.Specific as Matrix;

                        try
                        {
                            SubstituteDataManager.SetFocus(items);
                            // Pending edits in DataMtx are flushed before the configurations of
                            // the clicked line replace its contents.
                            bomConfigurationMtx.FlushToDataSource();
                            SubstituteDataManager.LoadBomConfigurations(form, bomConfigurationMtxItem, document, ((IUDOChildBean)document.Revisions).U_LineNum, document.Revisions.U_Revision);

                            bomConfigurationMtx.LoadFromDataSourceEx(false);
                            ((UIUDOBean)document).LoadToForm(form);
                        }
                        finally { Memory.ReleaseComObject(bomConfigurationMtx); Memory.ReleaseComObject(bomConfigurationMtxItem); Memory.ReleaseComObject(items); }
                    }
                    finally { form.Freeze(false); }
                }
                if (itemEvent.ItemUID == "SubsLbl")
                {
                    try
                    {
                        form.Freeze(true);
                        // Points the form settings at the revisions matrix; the BomsLbl branch
                        // below does the same for DORBEFEN_SIT2.
                        form.Settings.MatrixUID = "DORBEFEN_SIT1";
                    }
                    finally { form.Freeze(false); }
                }
                if (itemEvent.ItemUID == "BomsLbl")
                {
                    try
                    {
                        form.Freeze(true);
                        form.Settings.MatrixUID = "DORBEFEN_SIT2";
                    }
                    finally { form.Freeze(false); }
                }
            }
            finally { Memory.ReleaseComObject(form); }
        }

        /// <summary>
        /// A press in the Default column of a revision line loads that line's BOM configurations
        /// like a row-number click, and also selects the line.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent) // post-event
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                if (itemEvent.ItemUID == "DORBEFEN_SIT1")
                {
                    switch (itemEvent.ColUID)
                    {
                        case "Default":
                            {
                                form.Freeze(true);
                                try
                                {
                                    ISubstitute document = (ISubstitute)UDOFactoryBase.CreateDocument(String.Empty, ObjectTypes.SubstituteForm);
                                    ((UIUDOBean)document).LoadFromForm(form);

                                    // Row values of 0 or less and rows past the last revision line
                                    // are rejected.
                                    if (itemEvent.Row <= 0 || itemEvent.Row - 1 >= ((IUDOChildBean)document.Revisions).Count)
                                    {
                                        return;
                                    }

                                    ((IUDOChildBean)document.Revisions).SetCurrentLine(itemEvent.Row - 1);

                                    Items items = form.Items;
                                    Item bomConfigurationMtxItem = items.Item("DataMtx");
                                    Matrix bomConfigurationMtx = bomConfigurationMtxItem.Specific as Matrix;

                                    try
                                    {
                                        SubstituteDataManager.SetFocus(items);
                                        SubstituteDataManager.SelectRow(items, itemEvent.Row, false);
                                        bomConfigurationMtx.FlushToDataSource();
                                        SubstituteDataManager.LoadBomConfigurations(form, bomConfigurationMtxItem, document, ((IUDOChildBean)document.Revisions).U_LineNum, document.Revisions.U_Revision);

                                        bomConfigurationMtx.LoadFromDataSourceEx(false);
                                        ((UIUDOBean)document).LoadToForm(form);
                                    }
                                    finally { Memory.ReleaseComObject(bomConfigurationMtx); Memory.ReleaseComObject(bomConfigurationMtxItem); Memory.ReleaseComObject(items); }
                                }
                                finally { form.Freeze(false); }
                            }
                            break;
                    }
                }
            }
            finally { Memory.ReleaseComObject(form); }
        }
        /// <summary>
        /// Lets formresizer lay out the form when it is visible, then fits DataMtx and the remarks
        /// controls to the Rectangle item.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            // Any error during layout is swallowed; the finally block still unfreezes and releases
            // the form.
            try
            {
                form.Freeze(true);
                if (form.VisibleEx)
                    formresizer.Resize(ref form);

                Items items = form.Items;
                Item rectangleItem = items.Item("Rectangle");
                Item matrixItem = items.Item("DataMtx");
                Item remarksLblItem = items.Item("RmkLbl");
                Item remarksTbxItem = items.Item("RmkTbx");

                try
                {
                    // The matrix bottom stays 5 units above the rectangle's bottom. With the
                    // rectangle at Top 100 and Height 300 and the matrix at Top 120, the height
                    // becomes 275; the label then sits at 415, and the text box at 430 with the
                    // rectangle's width.
                    matrixItem.Height = rectangleItem.Top + rectangleItem.Height - matrixItem.Top - 5;
                    remarksLblItem.Top = rectangleItem.Top + rectangleItem.Height + 15;
                    remarksTbxItem.Top = remarksLblItem.Top + 15;
                    remarksTbxItem.Width = rectangleItem.Width;
                }
                finally { Memory.ReleaseComObject(remarksTbxItem); Memory.ReleaseComObject(remarksLblItem); Memory.ReleaseComObject(matrixItem); Memory.ReleaseComObject(rectangleItem); Memory.ReleaseComObject(items); }
            }
            catch { }
            finally { form.Freeze(false); Memory.ReleaseComObject(form); }
        }

        /// <summary>
        /// Restricts this handler to forms whose FormTypeEx is DORBEFEN_Substitute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_Substitute";
        }

        /// <summary>
        /// Builds the resize info from the form's XML file under the process's current directory,
        /// so the path depends on the directory the application runs from.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\Substitute\\SubstituteForm.xml");
        }

        private string GetDataTableSql(string code)
        {
            QueryManager query = new QueryManager
            {
                CommandText = @"SELECT ""U_Code"", ""U_Description"" FROM ""@DORBEFEN_IDT1"" WHERE ""U_ParentItemCode"" = @ItemCode AND ""U_Status"" = 'ACT'"
            };
            query.AddParameter("ItemCode", code);
            return query.GetPreparedSQL();
        }

        /// <summary>
        /// Collects the Code column of each record returned by the system query for the item and
        /// revision; an empty list means no match. Fields are read before MoveNext, so the first
        /// record is included, and the recordset is disposed when the using block ends.
        /// </summary>
        private List<string> GetMatchingBomCodes(string itemCode, string revCode)
        {
            using (CTRecordset recordset = Query.SystemQueries.GetMatchingBomCodes("", itemCode, revCode))
            {
                List<string> codes = new List<string>();

                int recordCount = recordset.RecordCount;

                if (recordCount == 0)
                    return codes;

                for (int i = 0; i < recordCount; i++)
                {
                    codes.Add(recordset.Fields.Item("Code").Value.ToString());
                    recordset.MoveNext();
                }

                return codes;
            }
        }

        /// <summary>
        /// Builds an OR chain of Code equality conditions inside an outer bracket pair. For codes
        /// A, B, C: A opens 2 brackets and closes 1, B opens and closes 1, C opens 1 and closes 2,
        /// giving ((Code = A) OR (Code = B) OR (Code = C)); a single code opens and closes 2 with
        /// no relationship.
        /// </summary>
        private Conditions GetBomConditions(List<string> codes)
        {
            // The Conditions object is created as a COM instance from a class ID and cast, rather
            // than built with new.
            Conditions cons = (Conditions)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));

            int codesCount = codes.Count;

            for (int i = 0; i < codesCount; i++)
            {
                Condition condition = cons.Add();

                if (i == 0)
                {
                    condition.BracketOpenNum = 2;
                }
                else
                {
                    condition.BracketOpenNum = 1;
                }

                condition.Alias = "Code";
                condition.Operation = BoConditionOperation.co_EQUAL;
                condition.CondVal = codes[i];

                // Only the non-last conditions get cr_OR, so the chain never ends with a dangling
                // relationship.
                if (i == codesCount - 1)
                {
                    condition.BracketCloseNum = 2;
                }
                else
                {
                    condition.BracketCloseNum = 1;
                    condition.Relationship = BoConditionRelationship.cr_OR;
                }
            }

            return cons;
        }

        private string GetBomRemarks(string itemCode, string revCode)
        {
            QueryManager query = new QueryManager();
            query.SimpleTableName = "@DORBEFEN_OBOM";
            query.SetSimpleResultFields("U_Remarks");
            query.SetSimpleWhereFields("U_ItemCode", "U_Revision");

            using (CTRecordset recordset = query.ExecuteSimpleParameters("", itemCode, revCode))
            {
                if (recordset.RecordCount == 0)
                    return "";

                return recordset.Fields.Item("U_Remarks").Value.ToString();
            }
        }
    }
}
