/*
 * Replaces the stock matrix on forms of type 154 with a custom matrix item, CustomMtx, backed by a
 * form data table named Data. The custom matrix repeats the stock rows, adds manufacturing order
 * columns and ends with a totals row. Load reads the stock grid rows as XML, creates or reuses the
 * data table and matrix, and copies every stock column. It then fills the rows while summing two
 * quantity columns into static totals, appends the summary row, loads the matrix and hides the
 * stock grid. Per-form creation flags, the totals and the series prefixes live in static fields
 * shared by all forms.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.Converters;
using CylaLia.Core.UI.Tools.Xml;
using CylaLia.ProcessForce.API.ProductionOption;
using CylaLia.ProcessForce.API.Queries;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using Memory = CylaLia.Core.DI.Tools.Memory;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus.Tools
{
    /// <summary>
    /// Apart from its static fields the class holds no state; all work starts in Load, and each
    /// helper releases in finally blocks the COM objects it fetches.
    /// </summary>
    internal class ControlReplaceManager
    {
        #region Methods

        /// <summary>
        /// True only when a CustomMtx item was added for this form UniqueID; a key that is missing
        /// counts as not created.
        /// </summary>
        private static bool IsMatrixAlreadyCreated(string formId)
        {
            return MatrixCreationStates.ContainsKey(formId) && MatrixCreationStates[formId];
        }

        /// <summary>
        /// Same test as for the matrix, applied to the Data table flag.
        /// </summary>
        private static bool IsDataTableAlreadyCreated(string formId)
        {
            return DataTableCreationStates.ContainsKey(formId) && DataTableCreationStates[formId];
        }

        /// <summary>
        /// Adds the key on first use so later lookups in IsMatrixAlreadyCreated find it.
        /// </summary>
        private static void SetMatrixState(string formId, bool isCreated)
        {
            if (MatrixCreationStates.ContainsKey(formId))
                MatrixCreationStates[formId] = isCreated;
            else
                MatrixCreationStates.Add(formId, isCreated);
        }

        private static void SetDataTableState(string formId, bool isCreated)
        {
            if (DataTableCreationStates.ContainsKey(formId))
                DataTableCreationStates[formId] = isCreated;
            else
                DataTableCreationStates.Add(formId, isCreated);
        }

        /// <summary>
        /// Does nothing unless TypeEx is 154; otherwise it rebuilds the custom matrix from the
        /// current contents of stock grid item 10000054. On later calls for the same form the
        /// creation flags make it reuse the existing CustomMtx item and Data table instead of
        /// adding them again.
        /// </summary>
        public static void Load(Form form)
        {
            if (form.TypeEx != "154") return;
            string formId = form.UniqueID;
            DataSource dataSource = form.DataSources;
            DataTables dataTables = dataSource.DataTables;
            Items items = form.Items;
            Item grid = items.Item("10000054");
            Matrix grid1 = grid.Specific as Matrix;
            Item itemEditTextItem = items.Item("5");
            EditText itemEditText = itemEditTextItem.Specific as EditText;
            try
            {
                // Freezing stops repainting while columns and rows are rebuilt; the finally block
                // unfreezes even on the early returns below.
                form.Freeze(true);
                Dictionary<int, Dictionary<string, string>> xmlData = XmlMatrixTools.GetMatrixRows(grid1);

                // If the stock grid has no rows, nothing is built; the stock grid is shown and a
                // custom matrix from an earlier load is hidden.
                if (xmlData.Count == 0)
                {
                    // Only a form that already has a custom matrix needs the swap back; on a first
                    // load with no rows CustomMtx does not exist yet.
                    if (IsMatrixAlreadyCreated(formId))
                    {
                        Item customItem = items.Item("CustomMtx");
                        try
                        {
                            grid.Visible = true;
                            customItem.Visible = false;
                        }
                        finally
                        {
                            Memory.ReleaseComObject(customItem);
                        }
                    }
                    return;
                }

                DataTable dataTable = null;
                Item matrixItem = null;
                Matrix matrix = null;

                // Each initializer either adds its object and sets the per-form flag, or fetches
                // the existing object and empties it, so CopyData starts from an empty table and
                // matrix.
                InitializeDataTable(formId, dataTables, ref dataTable);
                InitializeMatrix(formId, items, ref matrixItem, ref matrix);

                // A null here comes from a failed lookup or cast; returning leaves the stock grid
                // as it is and the custom matrix unfilled.
                if (dataTable == null || matrixItem == null || matrix == null) // something is wrong
                {
                    return;
                }

                // The custom matrix takes the stock grid's exact position and size, so it sits in
                // the grid's place once CopyData hides the grid.
                matrixItem.Visible = true;
                matrixItem.Left = grid.Left;
                matrixItem.Top = grid.Top;
                matrixItem.Width = grid.Width;
                matrixItem.Height = grid.Height;

                // The item code from field 5 is later compared with each manufacturing order's
                // U_ItemCode, so orders for other items are not linked.
                var itemCode = itemEditText.Value;

                CopyData(grid, grid1, dataTable, matrix, xmlData, itemCode);
            }
            finally
            {
                // The totals are static and are summed during CopyData, so they are zeroed after
                // every load, whether it succeeded or failed, to keep the next summary from adding
                // onto this one.
                TotalOrdered = 0;
                TotalCommited = 0;

                form.Freeze(false);

                Memory.ReleaseComObject(itemEditText);
                Memory.ReleaseComObject(itemEditTextItem);
                Memory.ReleaseComObject(grid1);
                Memory.ReleaseComObject(grid);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
            }
        }

        /// <summary>
        /// Builds one data table column and one matrix column per stock column, then fills the
        /// rows, appends the totals row, hides the stock grid and loads the matrix. The order
        /// matters: columns must exist before SetValue writes into them, and the summary row needs
        /// the totals that the row copy sums. SetSuppressZeros reads matrix cells, which exist only
        /// after LoadFromDataSourceEx.
        /// </summary>
        private static void CopyData(Item sourceItem, Matrix sourceMatrix, DataTable dataTable, Matrix matrix, Dictionary<int, Dictionary<string, string>> xmlData, string itemCode)
        {
            var sourceColumns = sourceMatrix.Columns;
            var dataTableColumns = dataTable.Columns;
            try
            {
                var t = sourceColumns.Count;
                // Stock columns are read by zero-based index, so the custom matrix keeps their
                // order, with the MorId and MorNo columns placed right after 10000001.
                for (var i = 0; i < t; i++)
                {
                    var sourceColumn = sourceColumns.Item(i);
                    try
                    {
                        AddColumn(sourceColumn, dataTableColumns, matrix);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(sourceColumn);
                    }
                }

                CopyData(dataTable, xmlData, itemCode);
                CreateSummaryRow(dataTable, matrix);

                sourceItem.Visible = false;
                // Pushes the filled Data table into the matrix through the column bindings made
                // while adding columns.
                matrix.LoadFromDataSourceEx();

                SetSuppressZeros(dataTable, matrix);
            }
            finally
            {
                Memory.ReleaseComObject(dataTableColumns);
                Memory.ReleaseComObject(sourceColumns);
            }
        }

        /// <summary>
        /// Hides zero values in the four quantity columns of the summary row, and also of the first
        /// row when that row's 10000001 value is empty. Table rows are zero-based and matrix cells
        /// one-based, so rows.Count addresses the summary row: with 3 data rows plus the summary,
        /// Count is 4, and matrix cell 4 shows table row 3. Any exception is swallowed so that
        /// styling never stops the load.
        /// </summary>
        [Log(AttributeExclude = true)]
        private static void SetSuppressZeros(DataTable dataTable, Matrix matrix)
        {
            var rows = dataTable.Rows;
            try
            {
                var lastRow = rows.Count;

                var columns = matrix.Columns;
                var orderedColumn = columns.Item("10000009");
                var commitedColumn = columns.Item("10000011");
                var dispatchedColumn = columns.Item("10000013");
                var deliveredColumn = columns.Item("10000017");

                var orderedCells = orderedColumn.Cells;
                var commitedCells = commitedColumn.Cells;
                var dispatchedCells = dispatchedColumn.Cells;
                var deliveredCells = deliveredColumn.Cells;

                var cellOrdered = orderedCells.Item(1);
                var cellCommited = commitedCells.Item(1);
                var cellDispatched = dispatchedCells.Item(1);
                var cellDelivered = deliveredCells.Item(1);

                var cellLastRowOrdered = orderedCells.Item(lastRow);
                var cellLastRowCommited = commitedCells.Item(lastRow);
                var cellLastRowDispatched = dispatchedCells.Item(lastRow);
                var cellLastRowDelivered = deliveredCells.Item(lastRow);

                EditText editOrdered = cellOrdered.Specific as EditText;
                EditText editCommited = cellCommited.Specific as EditText;
                EditText editDispatched = cellDispatched.Specific as EditText;
                EditText editDelivered = cellDelivered.Specific as EditText;

                EditText editLastRowOrdered = cellLastRowOrdered.Specific as EditText;
                EditText editLastRowCommited = cellLastRowCommited.Specific as EditText;
                EditText editLastRowDispatched = cellLastRowDispatched.Specific as EditText;
                EditText editLastRowDelivered = cellLastRowDelivered.Specific as EditText;

                try
                {
                    // Table row 0 is matrix row 1; when its 10000001 value is empty, its zero
                    // quantities are shown blank as well.
                    if (String.IsNullOrEmpty(dataTable.GetValue("10000001", 0).ToString()))
                    {
                        editOrdered.SuppressZeros = true;
                        editCommited.SuppressZeros = true;
                        editDispatched.SuppressZeros = true;
                        editDelivered.SuppressZeros = true;
                    }

                    // The summary row gets values only for ordered and committed, so its
                    // dispatched and delivered cells would otherwise show 0.
                    editLastRowOrdered.SuppressZeros = true;
                    editLastRowCommited.SuppressZeros = true;
                    editLastRowDispatched.SuppressZeros = true;
                    editLastRowDelivered.SuppressZeros = true;
                }
                finally
                {
                    Memory.ReleaseComObject(editLastRowDelivered);
                    Memory.ReleaseComObject(editLastRowDispatched);
                    Memory.ReleaseComObject(editLastRowCommited);
                    Memory.ReleaseComObject(editLastRowOrdered);
                    Memory.ReleaseComObject(editDelivered);
                    Memory.ReleaseComObject(editDispatched);
                    Memory.ReleaseComObject(editCommited);
                    Memory.ReleaseComObject(editOrdered);
                    Memory.ReleaseComObject(cellDelivered);
                    Memory.ReleaseComObject(cellDispatched);
                    Memory.ReleaseComObject(cellCommited);
                    Memory.ReleaseComObject(cellOrdered);
                    Memory.ReleaseComObject(cellLastRowOrdered);
                    Memory.ReleaseComObject(cellLastRowCommited);
                    Memory.ReleaseComObject(cellLastRowDispatched);
                    Memory.ReleaseComObject(cellLastRowDelivered);
                    Memory.ReleaseComObject(deliveredCells);
                    Memory.ReleaseComObject(dispatchedCells);
                    Memory.ReleaseComObject(commitedCells);
                    Memory.ReleaseComObject(orderedCells);
                    Memory.ReleaseComObject(dispatchedColumn);
                    Memory.ReleaseComObject(orderedColumn);
                    Memory.ReleaseComObject(commitedColumn);
                    Memory.ReleaseComObject(deliveredColumn);
                    Memory.ReleaseComObject(columns);
                }
            }
            catch
            {
            }
            finally
            {
                Memory.ReleaseComObject(rows);
            }
        }

        /// <summary>
        /// Appends one row with TotalOrdered and TotalCommited in their quantity columns and a
        /// translated caption in 10000007; its other columns stay empty. rows.Add appends at the
        /// end, so count - 1 is the new row: after 3 data rows Count becomes 4 and the values go to
        /// index 3.
        /// </summary>
        private static void CreateSummaryRow(DataTable dataTable, Matrix matrix)
        {
            var rows = dataTable.Rows;

            try
            {
                rows.Add();
                var count = rows.Count;

                dataTable.SetValue("10000009", count - 1, TotalOrdered);
                dataTable.SetValue("10000011", count - 1, TotalCommited);

                dataTable.SetValue("10000007", count - 1, CylaLia.Core.Translations.Translation.GetTranslatedMessage("InventoryStatusForm_TotalCaption"));
            }
            finally
            {
                Memory.ReleaseComObject(rows);
            }
        }

        /// <summary>
        /// Dispatches on the stock column id: 10000001 becomes three columns (a copy, the hidden
        /// MorId and the visible MorNo), 1810000029 gets a warehouse link, and every other id
        /// becomes a plain copy.
        /// </summary>
        private static void AddColumn(Column sourceColumn, DataColumns dataTableColumns, Matrix matrix)
        {
            string sourceColumnId = sourceColumn.UniqueID;

            if (sourceColumnId == "10000001")
            {
                AddDocumentColumn(sourceColumnId, sourceColumn, dataTableColumns, matrix);
                AddManufacturingOrderIdColumn(sourceColumnId, sourceColumn, dataTableColumns, matrix);
                AddManufacturingOrderNoColumn(sourceColumnId, sourceColumn, dataTableColumns, matrix);
            }
            else if (sourceColumnId == "1810000029")
            {
                AddWarehouseColumn(sourceColumnId, sourceColumn, dataTableColumns, matrix);
            }
            else
            {
                AddColumn(sourceColumnId, sourceColumn, dataTableColumns, matrix);
            }
        }

        /// <summary>
        /// Copies the column as alphanumeric of size 200, bound to the Data table; unlike the
        /// generic copy, it is always visible whatever the stock column's visibility.
        /// </summary>
        private static void AddDocumentColumn(string sourceColumnId, Column sourceColumn, DataColumns dataTableColumns, Matrix matrix)
        {
            dataTableColumns.Add(sourceColumn.UniqueID, BoFieldsType.ft_AlphaNumeric, 200);

            Column column = matrix.Columns.Add(sourceColumn.UniqueID, sourceColumn.Type);

            try
            {
                column.Visible = true;
                column.Editable = sourceColumn.Editable;
                column.Width = sourceColumn.Width;

                var dataBind = column.DataBind;
                var columnCaption = column.TitleObject;
                var sourceTitle = sourceColumn.TitleObject;
                
                try
                {
                    dataBind.Bind("Data", sourceColumnId);
                    columnCaption.Caption = sourceTitle.Caption;
                }
                finally
                {
                    Memory.ReleaseComObject(sourceTitle);
                    Memory.ReleaseComObject(columnCaption);
                    Memory.ReleaseComObject(dataBind);
                }
            }
            finally
            {
                Memory.ReleaseComObject(column);
            }
        }

        /// <summary>
        /// Makes the same copy as the generic case, but points the column's linked button at
        /// lf_Warehouses; the ExtendedObject is read through a dynamic reference and assigned to
        /// LinkedButton.
        /// </summary>
        private static void AddWarehouseColumn(string sourceColumnId, Column sourceColumn, DataColumns dataTableColumns, Matrix matrix)
        {
            dataTableColumns.Add(sourceColumn.UniqueID, BoFieldsType.ft_AlphaNumeric, 200);

            Column column = matrix.Columns.Add(sourceColumn.UniqueID, sourceColumn.Type);

            try
            {
                column.Visible = sourceColumn.Visible;
                column.Editable = sourceColumn.Editable;
                column.Width = sourceColumn.Width;
                dynamic columnObj = column;

                var dataBind = column.DataBind;
                var columnCaption = column.TitleObject;
                var sourceTitle = sourceColumn.TitleObject;

                LinkedButton linkedButton = columnObj.ExtendedObject;

                try
                {
                    dataBind.Bind("Data", sourceColumnId);
                    columnCaption.Caption = sourceTitle.Caption;
                    linkedButton.LinkedObject = BoLinkedObject.lf_Warehouses;
                }
                finally
                {
                    Memory.ReleaseComObject(linkedButton);
                    Memory.ReleaseComObject(sourceTitle);
                    Memory.ReleaseComObject(columnCaption);
                    Memory.ReleaseComObject(dataBind);
                }
            }
            finally
            {
                Memory.ReleaseComObject(column);
            }
        }

        /// <summary>
        /// Adds a hidden MorId column, width 100, that carries the manufacturing order DocEntry; it
        /// is filled only for rows where a matching order was found.
        /// </summary>
        private static void AddManufacturingOrderIdColumn(string sourceColumnId, Column sourceColumn, DataColumns dataTableColumns, Matrix matrix)
        {
            dataTableColumns.Add("MorId", BoFieldsType.ft_AlphaNumeric, 32);

            Column column = matrix.Columns.Add("MorId", BoFormItemTypes.it_LINKED_BUTTON);

            try
            {
                column.Visible = false;
                column.Editable = false;
                column.Width = 100;
                

                var dataBind = column.DataBind;
                var columnCaption = column.TitleObject;

                try
                {
                    dataBind.Bind("Data", "MorId");
                    columnCaption.Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("InventoryStatusForm_ManufacturingOrderId");
                }
                finally
                {
                    Memory.ReleaseComObject(columnCaption);
                    Memory.ReleaseComObject(dataBind);
                }
            }
            finally
            {
                Memory.ReleaseComObject(column);
            }
        }

        /// <summary>
        /// Adds a visible, read-only MorNo column, width 100, that shows the manufacturing order
        /// DocNum; its linked button is set to lf_Items.
        /// </summary>
        private static void AddManufacturingOrderNoColumn(string sourceColumnId, Column sourceColumn, DataColumns dataTableColumns, Matrix matrix)
        {
            dataTableColumns.Add("MorNo", BoFieldsType.ft_AlphaNumeric, 32);

            Column column = matrix.Columns.Add("MorNo", BoFormItemTypes.it_LINKED_BUTTON);

            try
            {
                column.Visible = true;
                column.Editable = false;
                column.Width = 100;               

                var dataBind = column.DataBind;
                var columnCaption = column.TitleObject;                
                dynamic columnObj = column;
                LinkedButton linkedButton = columnObj.ExtendedObject;

                try
                {
                    dataBind.Bind("Data", "MorNo");
                    columnCaption.Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("InventoryStatusForm_ManufacturingOrderNo");
                    linkedButton.LinkedObject = BoLinkedObject.lf_Items;                    
                }
                finally
                {
                    Memory.ReleaseComObject(linkedButton);
                    Memory.ReleaseComObject(columnCaption);
                    Memory.ReleaseComObject(dataBind);
                }
            }
            finally
            {
                Memory.ReleaseComObject(column);
            }
        }

        /// <summary>
        /// Generic copy of a stock column. Ids 10000009, 10000011, 10000013 and 10000017 become
        /// ft_Quantity columns and are right-justified; all others are alphanumeric of size 200.
        /// Item type, visibility, editability, width and caption follow the stock column.
        /// </summary>
        private static void AddColumn(string sourceColumnId, Column sourceColumn, DataColumns dataTableColumns, Matrix matrix)
        {
            Column column = null;
            try
            {
                if (sourceColumnId == "10000009" || sourceColumnId == "10000011" || sourceColumnId == "10000013" || sourceColumnId == "10000017")
                {
                    dataTableColumns.Add(sourceColumnId, BoFieldsType.ft_Quantity, 254);
                }
                else
                {
                    dataTableColumns.Add(sourceColumnId, BoFieldsType.ft_AlphaNumeric, 200);
                }

                column = matrix.Columns.Add(sourceColumnId, sourceColumn.Type);
                column.Visible = sourceColumn.Visible;
                column.Editable = sourceColumn.Editable;
                column.Width = sourceColumn.Width;
                if (sourceColumnId == "10000009" || sourceColumnId == "10000011" || sourceColumnId == "10000013" || sourceColumnId == "10000017")
                {
                    column.RightJustified = true;
                }
                var dataBind = column.DataBind;
                var columnCaption = column.TitleObject;                
                var sourceTitle = sourceColumn.TitleObject;                

                try
                {                    
                    dataBind.Bind("Data", sourceColumnId);
                    columnCaption.Caption = sourceTitle.Caption;
                }
                finally
                {
                    Memory.ReleaseComObject(sourceTitle);
                    Memory.ReleaseComObject(columnCaption);
                    Memory.ReleaseComObject(dataBind);
                }
            }
            finally
            {
                Memory.ReleaseComObject(column);
            }
        }

        /// <summary>
        /// Writes each XML row into the Data table, turning the four quantity values from XML text
        /// into doubles and adding ordered and committed to the static totals. Each row's
        /// dictionary key is used as the table row index right after rows.Add, so the keys must run
        /// 0, 1, 2 and so on in step with the added rows.
        /// </summary>
        [Log(AttributeExclude = true)]
        private static void CopyData(DataTable dataTable, Dictionary<int, Dictionary<string, string>> xmlDataToLoad, string itemCode)
        {
            var rows = dataTable.Rows;
            try
            {
                // Read once per load into the static field that GetManufacturingOrderData strips
                // from document numbers.
                ProductionOrderPrefixesAndSuffixes = GetProductionOrderPrefixesAndSuffixes();

                foreach (var row in xmlDataToLoad.Keys)
                {
                    var rowData = xmlDataToLoad[row];

                    rows.Add();
                    foreach (var header in rowData.Keys)
                    {
                        switch (header)
                        {
                            case "10000009":
                                {
                                    var converted = DoubleConverter.Converter.ConvertFromXML(rowData[header]);
                                    dataTable.SetValue(header, row, converted);
                                    TotalOrdered += converted;
                                }
                                break;
                            case "10000011":
                                {
                                    var converted = DoubleConverter.Converter.ConvertFromXML(rowData[header]);
                                    dataTable.SetValue(header, row, converted);
                                    TotalCommited += converted;
                                }
                                break;
                            case "10000013":
                                {
                                    var converted = DoubleConverter.Converter.ConvertFromXML(rowData[header]);
                                    dataTable.SetValue(header, row, converted);
                                }
                                break;
                            case "10000017":
                                {
                                    var converted = DoubleConverter.Converter.ConvertFromXML(rowData[header]);
                                    dataTable.SetValue(header, row, converted);
                                }
                                break;
                            default:
                                dataTable.SetValue(header, row, rowData[header]);
                                break;
                        }
                    }

                    // -1 means no manufacturing order; MorId and MorNo stay empty unless the
                    // lookup returns positive values for both.
                    var manufacturingOrderId = -1;
                    var manufacturingOrderNo = -1;

                    // Rows whose 10000019 value is 17 skip the lookup. Every row must carry the
                    // keys 10000019, 10000021 and 10000001, since the dictionary indexer throws
                    // when one is missing.
                    if (xmlDataToLoad[row]["10000019"] != "17")
                    {
                        // 10000021 is passed as the production order id and 10000001 as the
                        // document number to fall back on.
                        GetManufacturingOrderData(xmlDataToLoad[row]["10000021"], xmlDataToLoad[row]["10000001"], ref manufacturingOrderId, ref manufacturingOrderNo, itemCode);

                        if (manufacturingOrderId > 0 && manufacturingOrderNo > 0)
                        {
                            dataTable.SetValue("MorId", row, manufacturingOrderId.ToString());
                            dataTable.SetValue("MorNo", row, manufacturingOrderNo.ToString());
                        }
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(rows);
            }
        }

        /// <summary>
        /// Resolves a production order number, first from the id string and only when that is empty
        /// from the displayed document number, then looks up its manufacturing order. Both outputs
        /// start at -1 and stay there on a parse failure, a value of zero or less, or a failed
        /// lookup.
        /// </summary>
        private static void GetManufacturingOrderData(string prodOrderId, string prodOrderNo, ref int manOrderId, ref int manOrderNo, string itemCode)
        {
            manOrderId = -1;
            manOrderNo = -1;

            if (!string.IsNullOrEmpty(prodOrderId))
            {
                var convertedProdOrderId = 0;

                try
                {
                    // Parses with the invariant culture; non-numeric text or an overflow lands in
                    // the catch and returns with -1.
                    convertedProdOrderId = Convert.ToInt32(prodOrderId, CultureInfo.InvariantCulture);
                }
                catch
                {
                    return;
                }

                if (convertedProdOrderId <= 0)
                    return;

                manOrderId = GetMORDocEntryFromProductionOrder(convertedProdOrderId, out manOrderNo, itemCode);
            }
            else if (!string.IsNullOrEmpty(prodOrderNo))
            {
                // Strips every series prefix and suffix before parsing. Example: with prefix PRD,
                // the number PRD 123/-1 becomes " 123/-1".
                foreach (var prefixOrSufix in ProductionOrderPrefixesAndSuffixes)
                {
                    prodOrderNo = prodOrderNo.Replace(prefixOrSufix, "");
                }

                // /-1 is removed as a whole before the character filter. The filter would keep its
                // hyphen and 1, turning 123/-1 into 123-1, which fails to parse.
                if (prodOrderNo.Contains("/-1"))
                {
                    prodOrderNo = prodOrderNo.Replace("/-1", "");
                }


                // Keeps only digits, spaces and hyphens, then drops the spaces: " 123" becomes
                // 123. A hyphen left in the middle makes the parse fail, and a leading one gives a
                // negative number that the check below rejects.
                var regex = new Regex("[^0-9 -]");
                prodOrderNo = regex.Replace(prodOrderNo, "").Replace(" ", "");


                if (string.IsNullOrEmpty(prodOrderNo))
                    return;

                var convertedProdOrderNo = 0;

                try
                {
                    convertedProdOrderNo = Convert.ToInt32(prodOrderNo, CultureInfo.InvariantCulture);
                }
                catch
                {
                    return;
                }

                if (convertedProdOrderNo <= 0)
                    return;

                manOrderId = GetMORDocEntryFromProductionOrder(convertedProdOrderNo, out manOrderNo, itemCode);
            }
        }

        /// <summary>
        /// Looks up the number with GetMORDataFromProductionOrder and reads only the current first
        /// record. It returns DocEntry and sets manOrderNo to DocNum only when that record's
        /// U_ItemCode equals itemCode, ignoring case. An empty item code, no record or a different
        /// item leaves both at -1.
        /// </summary>
        [Log(AttributeExclude = true)]
        private static int GetMORDocEntryFromProductionOrder(int convertedProdOrderId, out int manOrderNo, string itemCode)
        {
            var retVal = -1;
            manOrderNo = -1;

            using (var record = CylaLia.ProcessForce.API.Queries.Query.SystemQueries.GetMORDataFromProductionOrder(string.Empty, convertedProdOrderId))
            {
                if (record.RecordCount > 0)
                {
                    if (!string.IsNullOrEmpty(itemCode) && string.Equals(
                                                itemCode,
                                                record.Fields.Item("U_ItemCode").Value,
                                                StringComparison.InvariantCultureIgnoreCase))
                    {
                        retVal = record.Fields.Item("DocEntry").Value;
                        manOrderNo = record.Fields.Item("DocNum").Value;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Get all Production Order Series prefixes and suffixes
        /// </summary>
        /// <returns>List of prefixes and suffixes - empty if there are no numbering series in SAP</returns>
        private static List<string> GetProductionOrderPrefixesAndSuffixes()
        {
            // Reads BeginStr and EndStr from NNM1 for rows whose ObjectCode is 202, stepping
            // through the record set with MoveNext. Example: a series with prefix A and no suffix,
            // plus one with prefix B and suffix X, gives A, B, X.
            var queryManager = new QueryManager();

            queryManager.SimpleTableName = "NNM1";
            queryManager.SetSimpleResultFields(new string[] { "BeginStr", "EndStr" });
            queryManager.SetSimpleWhereFields(new string[] { "ObjectCode" });
            using (var recordSet = queryManager.ExecuteSimpleParameters(string.Empty, "202"))
            {
                var count = recordSet.RecordCount;

                if (count == 0)
                    return new List<string>(1);

                var prefixesAndSuffixes = new List<string>(1);

                for (var i = 0; i < count; i++)
                {
                    var prefix = recordSet.Fields.Item("BeginStr").Value.ToString();
                    var suffix = recordSet.Fields.Item("EndStr").Value.ToString();

                    // Empty strings are skipped because string.Replace throws when the value to
                    // replace is empty.
                    if (!string.IsNullOrEmpty(prefix))
                        prefixesAndSuffixes.Add(prefix);

                    if (!string.IsNullOrEmpty(suffix))
                        prefixesAndSuffixes.Add(suffix);

                    recordSet.MoveNext();
                }

                return prefixesAndSuffixes;
            }
        }

        /// <summary>
        /// The first call for a form adds the Data table; later calls fetch it and clear it for the
        /// new load. The flag is set only after Add returns, so a failed Add leaves the form marked
        /// as not created.
        /// </summary>
        private static void InitializeDataTable(string formId, DataTables dts, ref DataTable dataTable)
        {
            if (!IsDataTableAlreadyCreated(formId))
            {                
                dataTable = dts.Add("Data");
                SetDataTableState(formId, true);
                return;
            }

            dataTable = dts.Item("Data");
            dataTable.Clear();
        }

        /// <summary>
        /// The first call for a form adds the CustomMtx item; later calls fetch it, remove every
        /// column and clear it, so that CopyData can rebuild the columns from scratch.
        /// </summary>
        private static void InitializeMatrix(string formId, Items items, ref Item item, ref Matrix matrix)
        {
            if (!IsMatrixAlreadyCreated(formId))
            {
                item = items.Add("CustomMtx", BoFormItemTypes.it_MATRIX);
                matrix = item.Specific as Matrix;
                SetMatrixState(formId, true);
                return;
            }

            item = items.Item("CustomMtx");
            matrix = item.Specific as Matrix;
            matrix.LoadFromDataSourceEx();

            var columns = matrix.Columns;

            var colCount = columns.Count;
            try
            {
                // Removal runs from the last index down to 0, so each remaining index stays valid
                // while columns are removed.
                for (int i = colCount - 1; i >= 0; i--)
                {
                    columns.Remove(i);
                }

                matrix.Clear();
            }
            finally
            {
                Memory.ReleaseComObject(columns);
            }
        }

        /// <summary>
        /// Parses a date with the date format of the SAP UI connection; when parsing fails,
        /// TryParseExact leaves the out value at DateTime.MinValue, and that is returned.
        /// </summary>
        private static DateTime ConvertDate(string date)
        {
            var dateTime = DateTime.MinValue;
            DateTime.TryParseExact(date, CylaLia.Core.UI.Tools.DateTimeFormattingSapSettings.InitializeFromUIConnection().dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime);
            return dateTime;
        }

        #endregion Methods

        #region Fields

        /// <summary>
        /// Per-form flags keyed by form UniqueID; the code here only adds entries or sets them to
        /// true.
        /// </summary>
        private static Dictionary<string, bool> MatrixCreationStates = new Dictionary<string, bool>(1);
        private static Dictionary<string, bool> DataTableCreationStates = new Dictionary<string, bool>(1);
        /// <summary>
        /// Running sums filled during the row copy and read by CreateSummaryRow; they are shared by
        /// all forms and reset at the end of each Load.
        /// </summary>
        private static double TotalOrdered = 0;
        private static double TotalCommited = 0;
        /// <summary>
        /// Refilled at the start of each row copy and read while cleaning document numbers.
        /// </summary>
        private static List<string> ProductionOrderPrefixesAndSuffixes = new List<string>(1);

        #endregion Fields
    }
}
