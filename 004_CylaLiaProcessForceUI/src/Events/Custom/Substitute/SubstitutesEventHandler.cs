/*
 * Serves item events for forms of type "DORBEFEN_Substitute", where each substitute revision line
 * in matrix "DORBEFEN_SIT1" has bill-of-materials configurations shown in matrix "DataMtx". Before
 * a choose-from-list opens, it narrows the list's conditions. After a pick, it writes the chosen
 * values back. Matrix links open item or bill-of-materials forms, and clicking a row number or
 * pressing the Default cell reloads that line's configurations. Most handlers rebuild an
 * ISubstitute UDO from the form with LoadFromForm, set its Revisions child to the event row minus
 * one, edit it and push it back with LoadToForm. "DataMtx" edits go through data table "Data":
 * flush the matrix, change the table, then reload. Each COM object taken is released in a finally
 * block, and the form is frozen while it changes.
 */
#region Using Directives
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
#endregion Using Directives
namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    /// <summary>
    /// The form type in this attribute is the same string HandleEvent compares against, so the two
    /// must be changed together.
    /// </summary>
    [EnableEvent("DORBEFEN_Substitute")]
    internal class SubstitutesEventHandler : ApplicationItemEvent
    {
        #region Constructors

        public SubstitutesEventHandler()
        {
            // The flag is set before the resize info is built, so the handler starts out treated
            // as already resized for initialization.
            isFormResizedForInitialization = true;
            // Builds formresizer, which OnFormResizeAfter uses to lay out the form from the XML
            // layout file.
            InitializeFormResizeInfo();
        }

        #endregion Constructors

        #region Event Overrides

        /// <summary>
        /// Uses user data source "Load" as a countdown of matrix loads to skip: while it holds a
        /// positive number, each load is cancelled and the number drops by one. For example "2"
        /// cancels two loads (2 to 1, then 1 to 0) and lets the third go through.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            DataSource dataSource = form.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            UserDataSource userDataSource = userDataSources.Item("Load");
            try
            {
                // A value that is not a number, such as an empty string, makes Convert throw; the
                // empty catch swallows it, so the load goes ahead unchanged.
                int value = Convert.ToInt32(userDataSource.ValueEx);
                if (value > 0)
                {
                    // Clearing the bubble flag cancels this matrix load; the counter is then
                    // lowered so the cancel happens only as many times as the value said.
                    SetBubbleEvent(false);
                    userDataSource.ValueEx = (value - 1).ToString();
                }
            }
            catch
            { }
            finally
            {
                // Releases the COM wrappers in the reverse order they were taken, from the
                // innermost item out to the form.
                Memory.ReleaseComObject(userDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Sets the conditions of a choose-from-list before it opens, based on which list fired;
        /// lists not named in the switch are left unchanged. Each branch reads the form into a
        /// fresh UDO to get the codes it filters by.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;

            try
            {
                switch (cflEvent.ChooseFromListUID)
                {
                    // The item revision list is filtered by the header Code, the item being
                    // substituted, so the row does not matter here.
                    case "CFL_ItemRevision":
                        try
                        {
                            // Freezing hides the redraws while the UDO reads the form; the inner
                            // finally unfreezes even when the helper throws.
                            form.Freeze(true);
                            ISubstitute formUDO = UdoFactoryClass.CreateDocument(Company, ObjectTypes.Substitute);
                            (formUDO as UIUDOBean).LoadFromForm(form);
                            ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, cflEvent.ChooseFromListUID, formUDO.Code);
                        }
                        catch
                        { throw; }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;

                    // The substitute revision list is filtered by the substitute item code of the
                    // event row.
                    case "CFL_SubstituteRevision":
                        try
                        {
                            form.Freeze(true);
                            ISubstitute formUDO = UdoFactoryClass.CreateDocument(Company, ObjectTypes.Substitute);
                            (formUDO as UIUDOBean).LoadFromForm(form);
                            formUDO.Revisions.SetCurrentLine(itemEvent.Row - 1);
                            ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, cflEvent.ChooseFromListUID, formUDO.Revisions.U_SItemCode);
                        }
                        catch
                        { throw; }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;

                    // Both BOM lists use the row selected in "DORBEFEN_SIT1", not the event row,
                    // because the BOM configurations belong to the selected substitute line. The
                    // list is cancelled when no usable line exists.
                    case "CFL_BomCode":
                    case "CFL_BomName":
                        try
                        {
                            form.Freeze(true);
                            ISubstitute formUDO = UdoFactoryClass.CreateDocument(Company, ObjectTypes.Substitute);
                            (formUDO as UIUDOBean).LoadFromForm(form);
                            Items items = form.Items;
                            Item item = items.Item("DORBEFEN_SIT1");
                            Matrix dataMtx = item.Specific as Matrix;
                            try
                            {
                                int row = -1;
                                try
                                {
                                    // GetNextSelectedRow starting at 0 returns the first selected
                                    // row, 1-based, or -1 when none is selected. An exception from
                                    // it also cancels the list.
                                    row = dataMtx.GetNextSelectedRow(0, BoOrderType.ot_RowOrder);
                                }
                                catch
                                {
                                    SetBubbleEvent(false);
                                    return;
                                }
                                if (row == -1)
                                {
                                    SetBubbleEvent(false);
                                    return;
                                }
                                // A selected row past the revision count has no UDO line behind
                                // it. For example, with 3 lines, row 4 (an empty trailing matrix
                                // row) cancels the list.
                                if (row > formUDO.Revisions.Count)
                                {
                                    SetBubbleEvent(false);
                                    return;
                                }
                                formUDO.Revisions.SetCurrentLine(row - 1);
                                // A line that exists but is not filled has no revision to match
                                // BOMs against, so the list is not opened.
                                if (!(formUDO.Revisions as ChildBeans).IsRowFilled())
                                {
                                    SetBubbleEvent(false);
                                    return;
                                }
                                // Looks up the BOMs for the header item code and this line's
                                // revision. An empty result shows a status message and cancels, so
                                // the list never opens with no conditions.
                                List<string> matchingCodes = GetMatchingBomCodes(formUDO.Code, formUDO.Revisions.U_Revision);
                                if (matchingCodes.Count == 0)
                                {
                                    StatusBarTools.DisplayMessage("Substitute_ThereAreNoMatchingBomsForItemRevision", formUDO.Code, formUDO.Revisions.U_Revision);
                                    SetBubbleEvent(false);
                                    return;
                                }
                                ChooseFromListCollection cfls = form.ChooseFromLists;
                                ChooseFromList cfl = cfls.Item(cflEvent.ChooseFromListUID);
                                try
                                {
                                    // Replaces the list's conditions with an OR of every matching
                                    // code, so only those BOMs can be picked. The inner finally
                                    // releases the list and its collection even if SetConditions
                                    // throws.
                                    cfl.SetConditions(GetBomConditions(matchingCodes));
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(cfl);
                                    Memory.ReleaseComObject(cfls);
                                }
                            }
                            finally
                            {
                                Memory.ReleaseComObject(dataMtx);
                                Memory.ReleaseComObject(item);
                                Memory.ReleaseComObject(items);
                            }
                        }
                        catch
                        { throw; }
                        finally
                        {
                            form.Freeze(false);
                            Memory.ReleaseComObject(form);
                        }
                        break;
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs for every list UID, including ones not handled above, so the event's COM
                // objects are always given back.
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Writes the row picked in a choose-from-list back into the form, according to which list
        /// fired. Only the first selected row (index 0) of SelectedObjects is read.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            DataTable cflDataTable = cflEvent.SelectedObjects;
            // An empty selection (the list closed without a pick) changes nothing, and the objects
            // taken so far are released on this path.
            if (cflDataTable == null || cflDataTable.Rows.Count == 0)
            {
                if (cflDataTable != null)
                {
                    Memory.ReleaseComObject(cflDataTable);
                }
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(form);
                return;
            }
            try
            {
                // A single freeze covers the whole switch; the outer finally unfreezes whichever
                // case ran or threw.
                form.Freeze(true);

                switch (cflEvent.ChooseFromListUID)
                {
                    case "CFL_ItemCode":
                    case "CFL_ItemName":
                        {
                            // Picking the header item only acts in Add mode; in any other mode the
                            // pick is ignored and nothing is written.
                            if (form.Mode != BoFormMode.fm_ADD_MODE) break;
                            // Reading the form into the UDO and writing it straight back puts the
                            // form into the UDO's state before the picked code and name are set on
                            // top.
                            ISubstitute formUDO = UdoFactoryClass.CreateDocument(Company, ObjectTypes.Substitute);
                            (formUDO as UIUDOBean).LoadFromForm(form);
                            (formUDO as UIUDOBean).LoadToForm(form);
                            DataSource dataSource = form.DataSources;
                            DBDataSources dbDataSources = dataSource.DBDataSources;
                            DBDataSource dbDataSource = dbDataSources.Item("@DORBEFEN_OSIT");
                            UserDataSources userDataSources = dataSource.UserDataSources;
                            UserDataSource userDataSource = userDataSources.Item("ItemName");
                            try
                            {
                                // Code and Name are written straight to the header data source at
                                // offset 0, after the UDO loaded before this is written back.
                                dbDataSource.SetValue("Code", 0, cflDataTable.GetValue("ItemCode", 0));
                                dbDataSource.SetValue("Name", 0, cflDataTable.GetValue("ItemName", 0));
                                // The "ItemName" user data source gets the same name as the header
                                // Name field, so the displayed name matches the pick.
                                userDataSource.ValueEx = cflDataTable.GetValue("ItemName", 0);
                            }
                            finally
                            {
                                Memory.ReleaseComObject(new object[] { userDataSource, userDataSources, dbDataSource, dbDataSources, dataSource });
                            }
                        }
                        break;

                    case "CFL_SubstituteCode":
                    case "CFL_SubstituteName":
                        {
                            // Fills the event row's substitute line from the picked item: code,
                            // name, that item's default revision, Default set to Yes and Ratio 1.
                            // All of this happens before LoadToForm pushes the line back to the
                            // form.
                            ISubstitute formUDO = UdoFactoryClass.CreateDocument(Company, ObjectTypes.Substitute);
                            (formUDO as UIUDOBean).LoadFromForm(form);
                            dynamic itemCode = cflDataTable.GetValue("ItemCode", 0).ToString();
                            formUDO.Revisions.SetCurrentLine(itemEvent.Row - 1);
                            formUDO.Revisions.U_SItemCode = itemCode;
                            formUDO.Revisions.SItemName = cflDataTable.GetValue("ItemName", 0);
                            formUDO.Revisions.U_SRevision = CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails.GetItemDefaultRevisionCode("", itemCode);
                            formUDO.Revisions.U_IsDefault = YesNoType.Yes;
                            formUDO.Revisions.U_Ratio = 1;
                            (formUDO as UIUDOBean).LoadToForm(form);
                            // A form in OK mode is switched to Update mode so the edit is seen as
                            // unsaved; Add and other modes are left as they are.
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        break;

                    // All three BOM lists return the BOM's U_ItemCode and U_Revision, which fill
                    // BomCode, BomName, BomRevCode and BomRemarks on the event row of table
                    // "Data".
                    case "CFL_BomCode":
                    case "CFL_BomName":
                    case "CFL_BomRevision":
                        {
                            DataSource dataSource = form.DataSources;
                            DataTables dataTables = dataSource.DataTables;
                            DataTable dataTable = dataTables.Item("Data");
                            DataRows rows = dataTable.Rows;
                            Items items = form.Items;
                            Item item = items.Item("DataMtx");
                            Matrix dataMtx = item.Specific as Matrix;
                            try
                            {
                                string bomCode = cflDataTable.GetValue("U_ItemCode", 0).ToString();
                                string revCode = cflDataTable.GetValue("U_Revision", 0).ToString();
                                string bomName = "";
                                // The name lookup is skipped for an empty code, leaving BomName
                                // blank.
                                if (!string.IsNullOrEmpty(bomCode))
                                {
                                    bomName = ItemUtils.GetItemName(Company, bomCode);
                                }
                                // Flushes the user's unsaved matrix edits into the table first, so
                                // the reload below does not overwrite them with old table values.
                                dataMtx.FlushToDataSource();
                                int row = itemEvent.Row - 1;

                                dataTable.SetValue("BomCode", row, bomCode);
                                dataTable.SetValue("BomName", row, bomName);
                                dataTable.SetValue("BomRevCode", row, revCode);
                                dataTable.SetValue("BomRemarks", row, GetBomRemarks(bomCode, revCode));
                                // When the table's last row now has a BomCode, a new empty
                                // configuration row is added. It copies the edited row's parent
                                // line, parent revision, validity dates, ratio and remarks, so
                                // there is always a blank row at the end. For example, with 3
                                // rows, a pick on row 3 adds a 4th; a pick on row 1 while row 3 is
                                // still blank adds nothing.
                                int lastRow = rows.Count - 1;
                                if (!string.IsNullOrEmpty(dataTable.GetValue("BomCode", lastRow)))
                                {
                                    DateTime? validFrom = dataTable.GetValue("ValidFrom", row);
                                    DateTime? validTo = dataTable.GetValue("ValidTo", row);
                                    SubstituteDataManager.AddEmptyBomConfiguration(dataTable, rows, dataTable.GetValue("ParLineNo", row), dataTable.GetValue("ParRevCode", row), validFrom, validTo, dataTable.GetValue("Ratio", row), dataTable.GetValue("Remarks", row));
                                }
                                // Reloads the matrix from the changed table so the new values and
                                // any added row appear.
                                dataMtx.LoadFromDataSourceEx(false);
                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            catch
                            { throw; }
                            finally
                            {
                                Memory.ReleaseComObject(new object[] { dataMtx, item, items, rows, dataTable, dataTables, dataSource });
                            }
                        }
                        break;

                    // Stores the picked revision's U_Code as the event row's item revision.
                    case "CFL_ItemRevision":
                        {
                            ISubstitute formUDO = UdoFactoryClass.CreateDocument(Company, ObjectTypes.Substitute);
                            (formUDO as UIUDOBean).LoadFromForm(form);
                            formUDO.Revisions.SetCurrentLine(itemEvent.Row - 1);
                            formUDO.Revisions.U_Revision = cflDataTable.GetValue("U_Code", 0).ToString();
                            (formUDO as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        break;

                    // Stores the picked revision's U_Code as the event row's substitute revision,
                    // the same way the item revision is stored above.
                    case "CFL_SubstituteRevision":
                        {
                            ISubstitute formUDO = UdoFactoryClass.CreateDocument(Company, ObjectTypes.Substitute);
                            (formUDO as UIUDOBean).LoadFromForm(form);
                            formUDO.Revisions.SetCurrentLine(itemEvent.Row - 1);
                            formUDO.Revisions.U_SRevision = cflDataTable.GetValue("U_Code", 0).ToString();
                            (formUDO as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        break;
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                form.Freeze(false);
                // Frees the selection table, event and form on every path past the empty-selection
                // check.
                Memory.ReleaseComObject(cflDataTable);
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Replaces the default link action for four matrix columns with this handler's own form
        /// openers. Each branch clears the bubble flag in its finally, so the default link is
        /// cancelled even if opening the form fails. Links on any other item or column run as
        /// usual.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "DORBEFEN_SIT1")
                {
                    // The item revision link opens the details of the header item code; the row
                    // only selects the line and does not change which item opens.
                    if (itemEvent.ColUID == "ItemRev")
                    {
                        try
                        {
                            ISubstitute formUDO = UdoFactoryClass.CreateDocument(Company, ObjectTypes.Substitute);
                            (formUDO as UIUDOBean).LoadFromForm(form);
                            formUDO.Revisions.SetCurrentLine(itemEvent.Row - 1);
                            FormOpener.OpenItemDetails(formUDO.Code);
                        }
                        finally
                        {
                            SetBubbleEvent(false);
                        }
                    }
                    else if (itemEvent.ColUID == "SubRev")
                    {
                        try
                        {
                            ISubstitute formUDO = UdoFactoryClass.CreateDocument(Company, ObjectTypes.Substitute);
                            (formUDO as UIUDOBean).LoadFromForm(form);
                            formUDO.Revisions.SetCurrentLine(itemEvent.Row - 1);
                            // The substitute revision link opens the details of the substitute
                            // item on the clicked line.
                            FormOpener.OpenItemDetails(formUDO.Revisions.U_SItemCode);
                        }
                        finally
                        {
                            SetBubbleEvent(false);
                        }
                    }
                }
                else if (itemEvent.ItemUID == "DataMtx")
                {
                    // The BomCode link opens the bill of materials for the row's code and
                    // revision, and does nothing unless both are filled.
                    if (itemEvent.ColUID == "BomCode")
                    {
                        DataSource dataSource = form.DataSources;
                        DataTables dataTables = dataSource.DataTables;
                        DataTable dataTable = dataTables.Item("Data");
                        DataRows rows = dataTable.Rows;
                        Items items = form.Items;
                        Item item = items.Item("DataMtx");
                        Matrix dataMtx = item.Specific as Matrix;
                        try
                        {
                            // Flushes the matrix so values typed but not yet stored are read from
                            // the table.
                            dataMtx.FlushToDataSource();
                            int row = itemEvent.Row - 1;

                            // Row 0 (-1 after the shift) and rows beyond the table are skipped,
                            // though the default link is still cancelled.
                            if (row >= 0 && row < rows.Count)
                            {
                                string bomCode = dataTable.GetValue("BomCode", itemEvent.Row - 1);
                                string bomRevCode = dataTable.GetValue("BomRevCode", itemEvent.Row - 1);
                                if (!string.IsNullOrEmpty(bomCode) && !string.IsNullOrEmpty(bomRevCode))
                                {
                                    FormOpener.OpenBillOfMaterials(bomCode, bomRevCode, false);
                                }
                            }
                        }
                        finally
                        {
                            SetBubbleEvent(false);
                            Memory.ReleaseComObject(dataMtx);
                            Memory.ReleaseComObject(item);
                            Memory.ReleaseComObject(items);
                            Memory.ReleaseComObject(rows);
                            Memory.ReleaseComObject(dataTable);
                            Memory.ReleaseComObject(dataTables);
                            Memory.ReleaseComObject(dataSource);
                        }
                    }
                    else if (itemEvent.ColUID == "BomRev")
                    {
                        DataSource dataSource = form.DataSources;
                        DataTables dataTables = dataSource.DataTables;
                        DataTable dataTable = dataTables.Item("Data");
                        DataRows rows = dataTable.Rows;
                        Items items = form.Items;
                        Item item = items.Item("DataMtx");
                        Matrix dataMtx = item.Specific as Matrix;
                        try
                        {
                            dataMtx.FlushToDataSource();
                            int row = itemEvent.Row - 1;

                            if (row >= 0 && row < rows.Count)
                            {
                                string bomCode = dataTable.GetValue("BomCode", itemEvent.Row - 1);
                                if (!string.IsNullOrEmpty(bomCode))
                                {
                                    FormOpener.OpenItemDetails(bomCode);
                                }
                            }
                        }
                        finally
                        {
                            SetBubbleEvent(false);
                            Memory.ReleaseComObject(dataMtx);
                            Memory.ReleaseComObject(item);
                            Memory.ReleaseComObject(items);
                            Memory.ReleaseComObject(rows);
                            Memory.ReleaseComObject(dataTable);
                            Memory.ReleaseComObject(dataTables);
                            Memory.ReleaseComObject(dataSource);
                        }
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// A click on the row-number column of "DORBEFEN_SIT1" loads that substitute line's BOM
        /// configurations into "DataMtx". Clicks on the "SubsLbl" and "BomsLbl" labels choose which
        /// matrix the form settings apply to.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "DORBEFEN_SIT1" && itemEvent.ColUID == "RowNo")
                {
                    form.Freeze(true);
                    try
                    {
                        ISubstitute formUDO = UdoFactoryClass.CreateDocument(Company, ObjectTypes.Substitute);
                        (formUDO as UIUDOBean).LoadFromForm(form);
                        // Row 0 and rows past the revision count have no line to load from. The
                        // early return still runs both finally blocks, so the form is unfrozen and
                        // released.
                        if (itemEvent.Row == 0 || itemEvent.Row - 1 >= formUDO.Revisions.Count)
                        {
                            return;
                        }
                        formUDO.Revisions.SetCurrentLine(itemEvent.Row - 1);
                        Items items = form.Items;
                        Item item = items.Item("DataMtx");
                        Matrix dataMtx = item.Specific as Matrix;
                        try
                        {
                            // Focus is moved and the matrix flushed before LoadBomConfigurations
                            // works on the table for the line's U_LineNum and U_Revision. The
                            // matrix is then reloaded from the table and the UDO pushed back to
                            // the form.
                            SubstituteDataManager.SetFocus(items);
                            dataMtx.FlushToDataSource();
                            SubstituteDataManager.LoadBomConfigurations(form, item, formUDO, formUDO.Revisions.U_LineNum, formUDO.Revisions.U_Revision);
                            dataMtx.LoadFromDataSourceEx(false);
                            (formUDO as UIUDOBean).LoadToForm(form);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(dataMtx);
                            Memory.ReleaseComObject(item);
                            Memory.ReleaseComObject(items);
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                // A separate if, not an else, but its item IDs differ from the one above, so at
                // most one block runs per click.
                if (itemEvent.ItemUID == "SubsLbl")
                {
                    try
                    {
                        form.Freeze(true);
                        // Points the form settings at the substitutes matrix; the "BomsLbl" branch
                        // points them at "DORBEFEN_SIT2" instead.
                        form.Settings.MatrixUID = "DORBEFEN_SIT1";
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (itemEvent.ItemUID == "BomsLbl")
                {
                    try
                    {
                        form.Freeze(true);
                        form.Settings.MatrixUID = "DORBEFEN_SIT2";
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Pressing a Default cell of "DORBEFEN_SIT1" reloads the BOM configurations for that line,
        /// like the row-number click. It also selects the row through SelectRow first.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "DORBEFEN_SIT1")
                {
                    if (itemEvent.ColUID == "Default")
                    {
                        form.Freeze(true);
                        try
                        {
                            ISubstitute formUDO = UdoFactoryClass.CreateDocument(Company, ObjectTypes.Substitute);
                            (formUDO as UIUDOBean).LoadFromForm(form);
                            // Unlike the click handler, negative rows are also rejected here; the
                            // early return still unfreezes and releases the form.
                            if (itemEvent.Row <= 0 || itemEvent.Row - 1 >= formUDO.Revisions.Count)
                            {
                                return;
                            }
                            formUDO.Revisions.SetCurrentLine(itemEvent.Row - 1);
                            Items items = form.Items;
                            Item item = items.Item("DataMtx");
                            Matrix dataMtx = item.Specific as Matrix;
                            try
                            {
                                SubstituteDataManager.SetFocus(items);
                                // Passes the 1-based event row unchanged to SelectRow, with false
                                // as its last argument.
                                SubstituteDataManager.SelectRow(items, itemEvent.Row, false);
                                dataMtx.FlushToDataSource();
                                SubstituteDataManager.LoadBomConfigurations(form, item, formUDO, formUDO.Revisions.U_LineNum, formUDO.Revisions.U_Revision);
                                dataMtx.LoadFromDataSourceEx(false);
                                (formUDO as UIUDOBean).LoadToForm(form);
                            }
                            finally
                            {
                                Memory.ReleaseComObject(dataMtx);
                                Memory.ReleaseComObject(item);
                                Memory.ReleaseComObject(items);
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// OnFormResizeAfter
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Lets the resizer lay out the form from its XML info, then places "DataMtx" and the
            // remarks controls relative to "Rectangle" by hand. Any exception is swallowed, so a
            // failed layout never reaches the caller, and the form is still unfrozen and released.
            Form form = itemEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                // The XML-driven resize runs only while the form is visible; the manual placement
                // below runs either way.
                if (form.VisibleEx)
                {
                    formresizer.Resize(ref form);
                }

                Items items = form.Items;
                Item rectangle = items.Item("Rectangle");
                Item dataMtx = items.Item("DataMtx");

                Item remarksLbl = items.Item("RmkLbl");
                Item remarksTbx = items.Item("RmkTbx");
                try
                {
                    // Stretches the matrix to end 5 units above the rectangle's bottom. For
                    // example, a rectangle at top 100 with height 300 and a matrix at top 120
                    // gives height 100 + 300 - 120 - 5 = 275.
                    dataMtx.Height = rectangle.Top + rectangle.Height - dataMtx.Top - 5;

                    // Puts the remarks label 15 units below the rectangle and the text box 15
                    // below the label, with the text box as wide as the rectangle.
                    remarksLbl.Top = rectangle.Top + rectangle.Height + 15;
                    remarksTbx.Top = remarksLbl.Top + 15;
                    remarksTbx.Width = rectangle.Width;
                }
                finally
                {
                    Memory.ReleaseComObject(rectangle);
                    Memory.ReleaseComObject(dataMtx);
                    Memory.ReleaseComObject(remarksLbl);
                    Memory.ReleaseComObject(remarksTbx);
                    Memory.ReleaseComObject(items);
                }
            }
            catch { }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Accepts only events from forms of type "DORBEFEN_Substitute", the same string as in
            // the class attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_Substitute";
        }

        public void InitializeFormResizeInfo()
        {
            // The layout path is built from the process's current directory, so it depends on the
            // directory the add-on runs from.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\Substitute\SubstituteForm.xml");
        }

        #endregion Event Overrides

        #region Private method

        /// <summary>
        /// Gets list of Bom codes by Item code and Revision code
        /// </summary>
        /// <param name="itemCode">item code</param>
        /// <param name="revCode">revision code</param>
        /// <returns>list of codes</returns>
        private List<string> GetMatchingBomCodes(string itemCode, string revCode)
        {
            // Runs the system query for BOMs matching the item and revision and collects each
            // record's "Code" field in record order. The recordset is disposed by the using block,
            // even on an early return.
            using (CTRecordset rs = CylaLia.ProcessForce.API.Queries.Query.SystemQueries.GetMatchingBomCodes(Company, itemCode, revCode))
            {
                List<string> codes = new List<string>();

                int count = rs.RecordCount;
                // With no records the empty list is returned, and the caller shows a message
                // instead of setting conditions.
                if (count == 0)
                {
                    return codes;
                }

                // Reads exactly RecordCount rows, calling MoveNext after each one so the next pass
                // reads the following record.
                for (int i = 0; i < count; i++)
                {
                    codes.Add((rs.Fields.Item("Code").Value).ToString());
                    rs.MoveNext();
                }

                return codes;
            }
        }

        /// <summary>
        /// Gets Conditions for list of Bom Codes
        /// </summary>
        /// <param name="codes">bom codes</param>
        /// <returns>Conditions object</returns>
        private Conditions GetBomConditions(List<string> codes)
        {
            // Builds one equality condition on "Code" per BOM code, each in its own brackets and
            // joined by OR, with an extra outer bracket opened on the first and closed on the
            // last. For codes A, B and C: the first gets open 2, close 1 and OR; the middle gets
            // open 1, close 1 and OR; the last gets open 1 and close 2. That gives ((A) OR (B) OR
            // (C)).
            Conditions conditions = new Conditions();
            int count = codes.Count;
            for (int i = 0; i < count; i++)
            {
                Condition condition = conditions.Add();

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

                // With a single code the first and last conditions are the same: it gets open 2
                // from the first test and close 2 from this one, and no relationship is set.
                if (i == count - 1)
                {
                    condition.BracketCloseNum = 2;
                }
                else
                {
                    condition.BracketCloseNum = 1;
                    condition.Relationship = BoConditionRelationship.cr_OR;
                }
            }
            return conditions;
        }

        /// <summary>
        /// Gets remarks for selected Bom
        /// </summary>
        /// <param name="itemCode">item code</param>
        /// <param name="revCode">revision code</param>
        /// <returns>remarks</returns>
        private string GetBomRemarks(string itemCode, string revCode)
        {
            // Queries table "@DORBEFEN_OBOM" for U_Remarks where U_ItemCode and U_Revision equal
            // the two arguments, in that order.
            CylaLia.Core.DI.Database.QueryManager queryManager = new CylaLia.Core.DI.Database.QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OBOM";
            queryManager.SetSimpleResultFields("U_Remarks");
            queryManager.SetSimpleWhereFields("U_ItemCode", "U_Revision");

            using (CTRecordset rs = queryManager.ExecuteSimpleParameters(Company, itemCode, revCode))
            {
                // No matching BOM gives an empty string, which the picker stores as the row's
                // remarks. With several matches only the first record's remarks are returned.
                if (rs.RecordCount == 0)
                {
                    return "";
                }
                return (rs.Fields.Item("U_Remarks").Value).ToString();
            }
        }

        #endregion Private method
    }
}
