/*
 * Handles choose-from-list and combo-select events on a bill of materials form in the SAP Business
 * One UI API. Before a revision or bin list opens, the handler fills the shared DataSelectorForm
 * with a parameterized query and calls SetBubbleEvent(false), so its own selector replaces the
 * standard list. After a combo selection, the action button combo either opens the technology form
 * or copies the saved bill of materials into a new manufacturing order form. Issue-type changes
 * from M to B or F on co-product and scrap rows are reverted for batch- or serial-managed items.
 * Edits in the Items matrix recompute, row by row, whether the bin column is editable. The handler
 * shares the form, comboValue and rowNumber fields with the rest of the partial class.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    internal partial class BillOfMaterialsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only the four revision lists and the bin list replace the standard list. The
        /// distribution rule lists do so only when multiple dimensions are off. Any other
        /// choose-from-list UID falls through the switch untouched.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Stores the current form in the class-level form field. The revision branch then
            // reads its items and data sources through that field.
            form = itemEvent.CurrentForm;
            ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
            string cflUID = chooseFromListEvent.ChooseFromListUID;
            switch (cflUID)
            {
                // All four revision lists share one query and one selector setup. They differ only
                // in which row data source supplies the item code.
                case "CFL_ItmRev":
                case "CFL_ScrRev":
                case "CFL_CopRev":
                case "CFL_PhaRev":
                    {
                        DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BOMREVISIONLIST"); ;
                        // Maps each status code to a translated label passed in as a parameter. A
                        // status outside ACT, BPO, ENG and OBS yields a null STATUS. The join on
                        // Code limits the rows to revisions whose header belongs to the item code.
                        var query = "select t0.\"U_Code\" ,T0.\"U_Description\" , CASE  when t0.\"U_Status\" ='ACT' then @Active " +
                                    "when t0.\"U_Status\" ='BPO' then @BPO " +
                                    "when t0.\"U_Status\" ='ENG' then @ENG " +
                                    "when t0.\"U_Status\" ='OBS' then @OBS" +
                                    " end \"STATUS\" from \"@DORBEFEN_IDT1\" t0 inner join \"@DORBEFEN_OIDT\" t1 on t0.\"Code\"=t1.\"Code\" where t1.\"U_ItemCode\"=@ItemCode";
                        // The item code stays empty if the CFL UID matches no inner case. The
                        // matrix is flushed first so that GetValue sees values typed into the grid
                        // but not yet written to its data source.
                        string itemCode = string.Empty;
                        ((Matrix)form.Items.Item(itemEvent.ItemUID).Specific).FlushToDataSource();

                        switch (cflUID)
                        {
                            case "CFL_ItmRev":
                                // itemEvent.Row is a 1-based matrix row, while the data source
                                // offset is 0-based. Matrix row 3 therefore reads offset 2.
                                itemCode = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM1").GetValue("U_ItemCode", (itemEvent.Row - 1)).Trim();
                                break;
                            case "CFL_ScrRev":
                                itemCode = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM4").GetValue("U_ItemCode", (itemEvent.Row - 1)).Trim();
                                break;
                            case "CFL_CopRev":
                                itemCode = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM3").GetValue("U_ItemCode", (itemEvent.Row - 1)).Trim();
                                break;
                            case "CFL_PhaRev":
                                itemCode = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM5").GetValue("U_ItemCode", (itemEvent.Row - 1)).Trim();
                                break;
                        }
                        // Each placeholder in the query text gets a matching parameter. The status
                        // labels are translated at call time, so the STATUS column shows the
                        // user's language.
                        QueryManager q = new QueryManager { CommandText = query };
                        q.AddParameter("ItemCode", itemCode);
                        q.AddParameter("Active", Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusACT"));
                        q.AddParameter("BPO", Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusBPO"));
                        q.AddParameter("ENG", Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusENG"));
                        q.AddParameter("OBS", Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusOBS"));

                        // The selector receives the prepared SQL text, not a result set. Its
                        // column captions follow the order of the three selected columns: code,
                        // description, status.
                        DataSelectorForm.DataTable = q.GetPreparedSQL();
                        DataSelectorForm.MultipleSelection = false;
                        DataSelectorForm.InfoMessage = string.Empty;
                        DataSelectorForm.FormUid = FormUID;
                        DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_IDT_Code"), Translation.GetTranslatedMessage("DORBEFEN_IDT_Description"), Translation.GetTranslatedMessage("DORBEFEN_IDT_Status") };
                        // The CFL UID and the event are passed on so the selector can identify, on
                        // return, which list and which row it was opened for.
                        DataSelectorForm.OpenForm(chooseFromListEvent.ChooseFromListUID, itemEvent, true);
                        // Cancels the standard choose-from-list. Without this call, both the
                        // standard list and the custom selector would open.
                        SetBubbleEvent(false);
                        break;
                    }

                // These are the distribution rule lists on the header, items, co-products and
                // scraps.
                case "CFLOcrCodeH":
                case "CFLOcrCodeI":
                case "CFLOcrCodeC":
                case "CFLOcrCodeS":
                    // A result of 0 opens the custom distribution rule form for the event's row
                    // and suppresses the standard list. Any other result leaves the event to
                    // bubble, so the standard list opens.
                    if (CylaLia.ProcessForce.API.Documents.DistributionRules.DistributionRules.UseMultiDimensions() == 0)
                    {
                        OpenSelectDistributionRuleForm(chooseFromListEvent.ChooseFromListUID, itemEvent.Row, itemEvent.FormUID, ref itemEvent);
                        SetBubbleEvent(false, "");
                    }
                    else
                    {
                        CylaLia.ProcessForce.API.Documents.DistributionRules.DistributionRules.UseMultiDimensions();
                    }

                    break;

                // Bins are filtered by the warehouse in column col_122 of the focused Items row.
                // When that warehouse is empty, nothing is set and the standard list is not
                // suppressed.
                case "CFL_Bin":
                    {
                        Items items = form.Items;
                        SAPbouiCOM.Item item = items.Item("Items");
                        Matrix matrix = item.Specific as Matrix;
                        Columns columns = matrix.Columns;
                        // The row comes from the matrix's cell focus, not from itemEvent.Row.
                        CellPosition cellPosition = matrix.GetCellFocus();
                        int rowIndex = cellPosition.rowIndex;

                        Cell cell = columns.Item("col_122").Cells.Item(rowIndex);
                        EditText specific = cell.Specific;
                        try
                        {
                            string whsEdit = specific.Value;

                            if (!string.IsNullOrEmpty(whsEdit))
                            {
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_BinLocations");
                                // Lists only bin codes of the given warehouse. The single caption
                                // matches the single BinCode column.
                                QueryManager binQuery = new QueryManager { CommandText = "SELECT \"BinCode\" FROM \"OBIN\" WHERE \"WhsCode\" = @WhsCode" };
                                binQuery.AddParameter("WhsCode", whsEdit);
                                DataSelectorForm.DataTable = binQuery.GetPreparedSQL();
                                DataSelectorForm.MultipleSelection = false;
                                DataSelectorForm.InfoMessage = string.Empty;
                                DataSelectorForm.FormUid = FormUID;
                                DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("CodeColumnDescription") };
                                DataSelectorForm.OpenForm(chooseFromListEvent.ChooseFromListUID, itemEvent, true);
                                SetBubbleEvent(false);
                            }
                        }
                        finally
                        {
                            // Releases the COM wrappers in the finally block, so they are freed
                            // even when reading the cell or opening the selector throws.
                            Memory.ReleaseComObject(specific, cell, cellPosition, columns, matrix, item, items);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// This override intentionally does nothing on key down.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Scans the form's items one by one and compares UniqueID exactly. It returns the first
        /// match, or null when no item has that ID.
        /// </summary>
        public SAPbouiCOM.Item GetItem(SAPbouiCOM.Form form, string itemName)
        {
            System.Collections.IEnumerator oEnum = form.Items.GetEnumerator();
            SAPbouiCOM.Item item = null;
            while (oEnum.MoveNext())
            {
                SAPbouiCOM.Item item1 = oEnum.Current as SAPbouiCOM.Item;
                if (item1.UniqueID.Equals(itemName))
                {
                    item = item1;
                    break;
                }
            }
            if (item != null)
            {
                return item;
            }
            return null;
        }

        /// <summary>
        /// Works like the overload above, but first resolves the form through the application's
        /// Forms collection by its UID.
        /// </summary>
        public SAPbouiCOM.Item GetItem(string formUID, string itemName)
        {
            System.Collections.IEnumerator oEnum = GetApplication().Forms.Item(formUID).Items.GetEnumerator();
            SAPbouiCOM.Item item = null;
            while (oEnum.MoveNext())
            {
                SAPbouiCOM.Item item1 = oEnum.Current as SAPbouiCOM.Item;
                if (item1.UniqueID.Equals(itemName))
                {
                    item = item1;
                    break;
                }
            }
            if (item != null)
            {
                return item;
            }
            return null;
        }

        /// <summary>
        /// Returns the cell's Specific object, such as an EditText or ComboBox. The caller casts it
        /// to the type it expects.
        /// </summary>
        private object GetMatrixCell(Matrix matrix, string colUID, int rowNum)
        {
            return matrix.GetCellSpecific(colUID, rowNum);
        }

        /// <summary>
        /// Resolves the matrix from the event's item UID, then reads the selected value of the
        /// ComboBox in the event's column and row.
        /// </summary>
        private string GetComboBoxValue(PItemEvent itemEvent)
        {
            Matrix matrix = GetItem(itemEvent.FormUID, itemEvent.ItemUID).Specific as Matrix;
            return ((ComboBox)GetMatrixCell(matrix, itemEvent.ColUID, itemEvent.Row)).Selected.Value;
        }

        /// <summary>
        /// The three top-level checks are independent ifs, not else-ifs. A single event can pass
        /// through more than one of them, for example an item-changed Items event.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // act_bcb is the action button combo. Its selected value picks the action to run.
            if (itemEvent.ItemUID == "act_bcb")
            {
                try
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    ButtonCombo bcb = form.Items.Item(itemEvent.ItemUID).Specific;
                    string selectedValue = bcb.Selected.Value;
                    // Resets the caption after every selection, so the button keeps the copy-to
                    // label instead of showing the chosen entry.
                    bcb.Caption = Translation.GetTranslatedMessage("DORBEFEN_COPYTO_BOM");
                    if (selectedValue == "OpenTechnology")
                    {
                        // The header data source holds a single record, so offset 0 gives the code
                        // of the bill of materials on screen.
                        string bomCode = form.DataSources.DBDataSources.Item("@DORBEFEN_OBOM").GetValue("Code", 0);
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_81", bomCode, CylaLia.ProcessForce.API.Core.ObjectTypes.BillOfMaterials, false);
                    }
                    else if (selectedValue == "CopyToMOR")
                    {
                        // Copying is allowed only in OK mode, that is, for a saved and unchanged
                        // record. Any other mode shows the form-mode error in the status bar
                        // instead.
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                        {
                            // Builds the bill of materials object from the form's current data.
                            // Its item code and Code drive the phantom check and the new order.
                            IBillOfMaterial bom = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.BillOfMaterials) as IBillOfMaterial;
                            bom.LoadFromForm(form);
                            string itemCode = bom.U_ItemCode;

                            // Phantom items cannot be copied into an order. The exception skips
                            // the order form entirely and is reported by the outer catch.
                            if (PhantomItemCode(itemCode))
                            {
                                throw new BillOfMaterialsNotValidException(Translation.GetTranslatedMessage("DORBEFEN_BillOfMaterialsPhantomException"));
                            }

                            // Opens an empty manufacturing order form through its menu UID. All
                            // later steps fill and adjust that form.
                            Form CopyToMOR = CylaLia.ProcessForce.API.UI.FormOpener.OpenFormByMenuUID("DORBEFEN_6");

                            try
                            {
                                Matrix itemMatrix = CopyToMOR.Items.Item("Items").Specific as Matrix;
                                Columns columns = itemMatrix.Columns;
                                // Freezes the form while it is being filled. The finally block
                                // unfreezes it even on error, so the form is never left frozen.
                                CopyToMOR.Freeze(true);

                                // Takes the new form's data into an order object, sets the BOM
                                // code and the default series, then writes the order back.
                                // LoadToFormAfterLoad puts the BOM-derived data onto the form.
                                IManufacturingOrder manufacturingOrder = (IManufacturingOrder)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ManufacturingOrder);
                                (manufacturingOrder as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(CopyToMOR);

                                manufacturingOrder.U_BOMCode = bom.Code;

                                (manufacturingOrder as CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder).SetDefaultSeries();

                                (manufacturingOrder as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(CopyToMOR);

                                // Finds the index of the col_bin column. A result of 0 means not
                                // found, so a column at index 0 would also be treated as absent.
                                int binAbsEntryCol = 0;
                                for (int colIdx = 0; colIdx < columns.Count; colIdx++)
                                {
                                    if (columns.Item(colIdx).UniqueID == "col_bin")
                                    {
                                        binAbsEntryCol = colIdx;
                                        break;
                                    }
                                }

                                if (binAbsEntryCol > 0)
                                {
                                    // The map goes from a 1-based matrix row to a column index to
                                    // a list of property name and value pairs. FormTools applies
                                    // these pairs to individual cells.
                                    Dictionary<int, Dictionary<int, List<Tuple<string, object>>>> matrixItemProperties = new Dictionary<int, Dictionary<int, List<Tuple<string, object>>>>();

                                    var rowCounter = 1;
                                    // Assumes the order's lines come in the same order as the
                                    // matrix rows. rowCounter gives line one row 1, line two row
                                    // 2, and so on.
                                    foreach (IManufacturingOrderItems moItem in manufacturingOrder.Items)
                                    {
                                        // Issue type M, compared case-insensitively, locks the bin
                                        // cell; every other type unlocks it. Lines with types M
                                        // then B give row 1 editable false and row 2 editable
                                        // true.
                                        if (moItem.U_IssueType.Equals("M", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            Dictionary<int, List<Tuple<string, object>>> columnstate = new Dictionary<int, List<Tuple<string, object>>>();
                                            columnstate.Add(binAbsEntryCol, new List<Tuple<string, object>> { new Tuple<string, object>("editable", false) });
                                            matrixItemProperties.Add(rowCounter, columnstate);
                                        }
                                        else
                                        {
                                            Dictionary<int, List<Tuple<string, object>>> columnstate = new Dictionary<int, List<Tuple<string, object>>>();
                                            columnstate.Add(binAbsEntryCol, new List<Tuple<string, object>> { new Tuple<string, object>("editable", true) });
                                            matrixItemProperties.Add(rowCounter, columnstate);
                                        }

                                        rowCounter++;
                                    }
                                    CylaLia.Core.UI.Tools.FormTools.SetPropertiesForMatrixCells(itemMatrix, matrixItemProperties);
                                }
                            }
                            catch (InvalidRevisionException e)
                            {
                                // A revision error stops filling the form. The message goes to the
                                // status bar, and the partly filled form stays open.
                                ConnectionHolder.Application.SetStatusBarMessage(e.Message, BoMessageTime.bmt_Medium, true);
                            }
                            catch (CylaLia.ProcessForce.API.Documents._Production_Planing_._Manufacturing_Order_.ManufacturingOrder.Exception.RoutingNotActiveException e)
                            {
                                ((CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ManufacturingOrder) as IManufacturingOrder) as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(CopyToMOR);
                                // When routing is not active, a fresh manufacturing order is
                                // loaded onto the new order form and the error is shown.
                                ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                            }
                            finally
                            {
                                CopyToMOR.Freeze(false);
                            }
                        }
                        else
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_COpyToMo_FormMode"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                    }
                }
                catch (BillOfMaterialsNotValidException e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                }
            }

            // Checks issue-type changes in the co-products and scraps matrices only.
            if (itemEvent.ItemUID.Equals("CoProducts") || itemEvent.ItemUID.Equals("Scraps"))
            {
                if (itemEvent.ColUID.Equals("issueType"))
                {
                    // comboValue holds the row's issue type from before this selection. The check
                    // blocks only a change away from M to B or F.
                    string prevComboValue = comboValue;
                    string selectedComboValue = GetComboBoxValue(itemEvent);
                    if (prevComboValue != null && selectedComboValue != null && prevComboValue.Equals("M"))
                    {
                        if (selectedComboValue.Equals("B") || selectedComboValue.Equals("F"))
                        {
                            // Reads the row's item code from that matrix's data source, using the
                            // 0-based offset Row - 1.
                            string itemCode = itemEvent.CurrentForm.DataSources.DBDataSources.Item(GetDBDataSourceUID(itemEvent.ItemUID)).GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                            string itemManageType = ItemUtils.GetItemManageType(string.Empty, itemCode);
                            // For a batch-managed (B) or serial-managed (S) item, shows an error
                            // and selects the previous value again in the combo.
                            if (itemManageType.Equals("B") || itemManageType.Equals("S"))
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_INVALID_ISSUE_TYPE_CHANGE");
                                // Stores the reverted row in the class-level rowNumber field.
                                rowNumber = itemEvent.Row;
                                Matrix matrix = GetItem(itemEvent.FormUID, itemEvent.ItemUID).Specific as Matrix;
                                ((ComboBox)GetMatrixCell(matrix, itemEvent.ColUID, itemEvent.Row)).Select(comboValue, BoSearchKey.psk_ByValue);
                            }
                        }
                    }
                }
            }

            // Runs only when the item's value actually changed.
            if (itemEvent.ItemChanged)
            {
                // A change in item 13 reloads the bill of materials from the form and writes it
                // straight back. Any exception is swallowed, and the form wrapper is released
                // either way.
                if (itemEvent.ItemUID.Equals("13"))
                {
                    SAPbouiCOM.Form theform = itemEvent.CurrentForm;
                    IBillOfMaterial billOfMaterial = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.BillOfMaterials) as IBillOfMaterial;

                    try
                    {
                        billOfMaterial.LoadFromForm(theform);
                        billOfMaterial.LoadToForm(theform);
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        Memory.ReleaseComObject(theform);
                    }
                }
                else if (itemEvent.ItemUID == "Items")
                {
                    // After an edit in the Items matrix, rebuilds the bin-column editability for
                    // every row from the form's current data. The same rule as in the
                    // copy-to-order branch applies.
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    Items items = form.Items;
                    SAPbouiCOM.Item item = items.Item("Items");
                    Matrix matrix = item.Specific as Matrix;
                    Columns columns = matrix.Columns;
                    CellPosition cellPosition = matrix.GetCellFocus();
                    // rowIndex is read here, but the loop below numbers rows by their position in
                    // bom.Items instead.
                    int rowIndex = cellPosition.rowIndex;

                    try
                    {
                        int binAbsEntryCol = 0;
                        for (int colIdx = 0; colIdx < columns.Count; colIdx++)
                        {
                            if (columns.Item(colIdx).UniqueID == "col_bin")
                            {
                                binAbsEntryCol = colIdx;
                                break;
                            }
                        }

                        if (binAbsEntryCol > 0)
                        {
                            IBillOfMaterial bom = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.BillOfMaterials) as IBillOfMaterial;
                            bom.LoadFromForm(form);

                            Dictionary<int, Dictionary<int, List<Tuple<string, object>>>> matrixItemProperties = new Dictionary<int, Dictionary<int, List<Tuple<string, object>>>>();

                            var rowCounter = 1;
                            // Relies on bom.Items following the order of the matrix rows.
                            // rowCounter starts at 1 to match the matrix's 1-based row numbers.
                            foreach (IBillOfMaterialItems moItem in bom.Items)
                            {
                                if (moItem.U_IssueType.Equals("M", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    Dictionary<int, List<Tuple<string, object>>> columnstate = new Dictionary<int, List<Tuple<string, object>>>();
                                    columnstate.Add(binAbsEntryCol, new List<Tuple<string, object>> { new Tuple<string, object>("editable", false) });
                                    matrixItemProperties.Add(rowCounter, columnstate);
                                }
                                else
                                {
                                    Dictionary<int, List<Tuple<string, object>>> columnstate = new Dictionary<int, List<Tuple<string, object>>>();
                                    columnstate.Add(binAbsEntryCol, new List<Tuple<string, object>> { new Tuple<string, object>("editable", true) });
                                    matrixItemProperties.Add(rowCounter, columnstate);
                                }

                                rowCounter++;
                            }

                            CylaLia.Core.UI.Tools.FormTools.SetPropertiesForMatrixCells(matrix, matrixItemProperties);
                        }
                    }
                    finally
                    {
                        // Releases the wrappers even if loading the bill of materials or setting
                        // cell properties throws.
                        Memory.ReleaseComObject(columns);
                        Memory.ReleaseComObject(matrix);
                        Memory.ReleaseComObject(item);
                        Memory.ReleaseComObject(items);
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to ItemUtils, passing an empty first argument. It returns true when the item
        /// is a phantom item.
        /// </summary>
        private bool PhantomItemCode(string itemCode)
        {
            return ItemUtils.IsPahntomItem(string.Empty, itemCode);
        }

        /// <summary>
        /// Maps a matrix UID to the data source behind it: Items to BOM1, CoProducts to BOM3,
        /// Scraps to BOM4. Any other UID gives an empty string.
        /// </summary>
        private string GetDBDataSourceUID(string itemUID)
        {
            if (itemUID.Equals("Items"))
            {
                return "@DORBEFEN_BOM1";
            }
            else if (itemUID.Equals("CoProducts"))
            {
                return "@DORBEFEN_BOM3";
            }
            else if (itemUID.Equals("Scraps"))
            {
                return "@DORBEFEN_BOM4";
            }
            return string.Empty;

        }

    }
}
