// Stand-in for the ERP client's UI API (SAPbouiCOM): the matrix (rows of cells in columns bound to data
// sources), its columns and cells, and the cell settings shared with the grid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SAPbouiCOM
{
    public partial interface IMatrix
    {
        int RowCount { get; }
        Columns Columns { get; }
        void LoadFromDataSource();
        void LoadFromDataSourceEx(bool flg = true);
        void AddRow(int RowCount = 1, int Position = -1);
        void FlushToDataSource();
    }

    /// <summary>A matrix: rows (numbered from 1) of cells in columns; LoadFromDataSource and FlushToDataSource
    /// copy between the rows and the data sources the columns are bound to.</summary>
    public partial class Matrix : IMatrix
    {
        internal readonly List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
        private readonly SortedSet<int> selected = new SortedSet<int>();

        internal Matrix(Item item)
        {
            Item = item;
            Columns = new Columns(this);
            CommonSetting = new CommonSetting(() => Columns.Count);
            RowHeaders = new RowHeaders();
            SelectionMode = BoMatrixSelect.ms_None;
        }

        public Item Item { get; }
        internal Form Form => Item.Form;
        public Columns Columns { get; }
        public CommonSetting CommonSetting { get; }
        public RowHeaders RowHeaders { get; }
        public BoMatrixSelect SelectionMode { get; set; }
        public int RowCount => rows.Count;
        public int VisualRowCount => rows.Count;
        public string Layout { get; set; }

        /// <summary>Adds empty rows after the position (at the end when -1).</summary>
        public void AddRow(int RowCount = 1, int Position = -1)
        {
            int at = Position < 0 || Position > rows.Count ? rows.Count : Position;
            for (int i = 0; i < RowCount; i++)
                rows.Insert(at + i, NewRow());
        }

        public void DeleteRow(int lRow)
        {
            CheckRow(lRow);
            rows.RemoveAt(lRow - 1);
            selected.Remove(lRow);
            foreach (var s in selected.Where(s => s > lRow).ToList())
            {
                selected.Remove(s);
                selected.Add(s - 1);
            }
        }

        public void Clear()
        {
            rows.Clear();
            selected.Clear();
        }

        /// <summary>Empties the cells of a row.</summary>
        public void ClearRowData(int lRow)
        {
            CheckRow(lRow);
            rows[lRow - 1] = NewRow();
        }

        /// <summary>Reads all rows from the data sources the columns are bound to.</summary>
        public void LoadFromDataSource() => LoadFromDataSourceEx(true);

        public void LoadFromDataSourceEx(bool flg = true)
        {
            rows.Clear();
            selected.Clear();
            int count = SourceRowCount();
            for (int r = 0; r < count; r++)
            {
                var row = NewRow();
                foreach (var col in Columns.All.Where(c => c.DataBind.DataBound))
                    row[col.UniqueID] = col.DataBind.Read(r) ?? string.Empty;
                rows.Add(row);
            }
        }

        /// <summary>Writes all rows to the data sources the columns are bound to; a DB data source gets as many records as rows.</summary>
        public void FlushToDataSource()
        {
            foreach (var db in BoundDbSources())
            {
                while (db.Size < rows.Count) db.InsertRecord(db.Size);
                while (db.Size > rows.Count) db.RemoveRecord(db.Size - 1);
            }
            foreach (var dt in BoundDataTables())
            {
                while (dt.Rows.Count < rows.Count) dt.Rows.Add();
                while (dt.Rows.Count > rows.Count) dt.Rows.Remove(dt.Rows.Count - 1);
            }
            for (int r = 0; r < rows.Count; r++)
                foreach (var col in Columns.All.Where(c => c.DataBind.DataBound && !string.IsNullOrEmpty(c.DataBind.TableName)))
                    col.DataBind.Write(rows[r][col.UniqueID], r);
        }

        /// <summary>Copies a row to the bound data sources at their current offset.</summary>
        public void GetLineData(int lRow)
        {
            CheckRow(lRow);
            foreach (var col in Columns.All.Where(c => c.DataBind.DataBound))
                col.DataBind.Write(rows[lRow - 1][col.UniqueID]);
        }

        /// <summary>Copies the bound data sources' values at their current offset into a row.</summary>
        public void SetLineData(int lRow)
        {
            CheckRow(lRow);
            foreach (var col in Columns.All.Where(c => c.DataBind.DataBound))
                rows[lRow - 1][col.UniqueID] = col.DataBind.Read() ?? string.Empty;
        }

        public dynamic GetCellSpecific(object ColumnUID, int lRow)
        {
            var col = Columns.Item(ColumnUID);
            // Row 0 is the column's own cell: its control holds what is column-wide (a combo's valid values).
            if (lRow != 0) CheckRow(lRow);
            return col.CellControl(lRow);
        }

        public void SetCellWithoutValidation(int lRow, object ColumnUID, string Value)
        {
            var col = Columns.Item(ColumnUID);
            CheckRow(lRow);
            rows[lRow - 1][col.UniqueID] = Value ?? string.Empty;
        }

        /// <summary>The next selected row after the given one (0 = from the start), or -1.</summary>
        public int GetNextSelectedRow(int lRow = 0, BoOrderType Order = BoOrderType.ot_SelectionOrder)
        {
            // The Order argument is ignored: rows always come back in ascending row number from
            // the sorted set, even for ot_SelectionOrder, whereas the client can return them in
            // the order they were selected.
            foreach (var s in selected)
                if (s > lRow) return s;
            return -1;
        }

        public bool IsRowSelected(int lRow) => selected.Contains(lRow);

        public void SelectRow(int lRow, bool bSelect, bool bMultiSelect)
        {
            CheckRow(lRow);
            if (!bMultiSelect) selected.Clear();
            if (bSelect) selected.Add(lRow);
            else selected.Remove(lRow);
            if (bSelect) ClientNumbers.Selected(this, lRow);
        }

        public void ClearSelections() => selected.Clear();

        private CellPosition focus;

        public void SetCellFocus(int lRow, int ColumnIndex)
        {
            focus = new CellPosition(lRow, ColumnIndex);
            Form.ActiveItem = Item.UniqueID;
        }

        internal int FocusRow => focus?.rowIndex ?? 0;

        public CellPosition GetCellFocus()
        {
            if (focus == null) throw new ComException("Matrix - No cell has the focus");
            return focus;
        }

        /// <summary>
        /// Does nothing in this stub, unlike the client, which resizes the matrix columns to fit
        /// their contents.
        /// </summary>
        public void AutoResizeColumns()
        {
        }

        /// <summary>The matrix in XML: Matrix/ColumnsInfo/ColumnInfo(UniqueID) and Matrix/Rows/Row/Columns/Column(ID, Value);
        /// a date shows as the client shows it, in the company's date format.</summary>
        public string SerializeAsXML(BoMatrixXmlSelect XmlSelect)
        {
            var cols = Columns.All.Where(c => XmlSelect == BoMatrixXmlSelect.mxs_All || c.Visible).ToList();
            var dates = new HashSet<string>(cols.Where(c => c.DataBind.DataBound && !c.DataBind.ToDataTable && (string.IsNullOrEmpty(c.DataBind.TableName)
                ? Form.DataSources.UserDataSources.Find(c.DataBind.Alias)?.DataType == BoDataType.dt_DATE
                : Db.Dates(c.DataBind.TableName).Contains(c.DataBind.Alias))).Select(c => c.UniqueID));
            return new XElement("Matrix", new XElement("UniqueID", Item.UniqueID),
                new XElement("ColumnsInfo", cols.Select(c => new XElement("ColumnInfo", new XElement("UniqueID", c.UniqueID), new XElement("Title", c.TitleObject.Caption)))),
                new XElement("Rows", rows.Select(r => new XElement("Row", new XElement("Columns",
                    cols.Select(c => new XElement("Column", new XElement("ID", c.UniqueID), new XElement("Value", dates.Contains(c.UniqueID) ? Values.ShownDate(r[c.UniqueID]) : r[c.UniqueID]))))))))
                .ToString(SaveOptions.DisableFormatting);
        }

        internal Dictionary<string, string> NewRow()
        {
            var row = new Dictionary<string, string>();
            foreach (var c in Columns.All) row[c.UniqueID] = c.EmptyValue;
            return row;
        }

        internal string CellValue(string col, int row) => rows[row - 1].TryGetValue(col, out var v) ? v : string.Empty;

        internal void SetCellValue(string col, int row, string value) => rows[row - 1][col] = value ?? string.Empty;

        internal void CheckRow(int lRow)
        {
            if (lRow < 1 || lRow > rows.Count)
                throw new ComException("Matrix - Row out of range: " + lRow + " (" + Item.UniqueID + ", " + rows.Count + " rows)");
        }

        private int SourceRowCount()
        {
            var bound = Columns.All.Where(c => c.DataBind.DataBound).Select(c => c.DataBind).ToList();
            foreach (var b in bound.Where(b => b.ToDataTable))
            {
                var dt = Form.DataSources.DataTables.Find(b.TableName);
                if (dt != null) return dt.Rows.Count;
            }
            foreach (var b in bound.Where(b => !string.IsNullOrEmpty(b.TableName)))
            {
                var db = Form.DataSources.DBDataSources.Find(b.TableName);
                if (db != null) return db.Size;
            }
            return rows.Count;
        }

        private IEnumerable<DBDataSource> BoundDbSources() =>
            Columns.All.Where(c => c.DataBind.DataBound && !c.DataBind.ToDataTable && !string.IsNullOrEmpty(c.DataBind.TableName))
                .Select(c => Form.DataSources.DBDataSources.Find(c.DataBind.TableName)).Where(d => d != null).Distinct();

        private IEnumerable<DataTable> BoundDataTables() =>
            Columns.All.Where(c => c.DataBind.DataBound && c.DataBind.ToDataTable)
                .Select(c => Form.DataSources.DataTables.Find(c.DataBind.TableName)).Where(d => d != null).Distinct();
    }

    public partial interface IColumnSetting
    {
        BoColumnSumType SumType { get; set; }
        string SumValue { get; set; }
    }

    /// <summary>The footer of a matrix or grid column: how it sums, and the sum.</summary>
    public partial class ColumnSetting : IColumnSetting
    {
        private readonly Func<IEnumerable<string>> values;
        private string manual = string.Empty;

        internal ColumnSetting(Func<IEnumerable<string>> values)
        {
            this.values = values;
        }

        public BoColumnSumType SumType { get; set; } = BoColumnSumType.bst_None;

        /// <summary>The sum: the column's values added up when automatic, what was set when manual.</summary>
        public string SumValue
        {
            get
            {
                if (SumType == BoColumnSumType.bst_Auto)
                    return values().Sum(v => Values.ParseDouble(v)).ToString("0.######", System.Globalization.CultureInfo.InvariantCulture);
                return SumType == BoColumnSumType.bst_Manual ? manual : string.Empty;
            }
            set => manual = value ?? string.Empty;
        }
    }

    public partial class CellPosition
    {
        internal CellPosition(int row, int columnIndex)
        {
            rowIndex = row;
            ColumnIndex = columnIndex;
        }

        public int rowIndex { get; }
        public int ColumnIndex { get; }
    }

    public partial class Columns : IEnumerable
    {
        private readonly Matrix matrix;
        private readonly List<Column> columns = new List<Column>();

        internal Columns(Matrix matrix)
        {
            this.matrix = matrix;
        }

        public int Count => columns.Count;

        public Column Add(string UniqueID, BoFormItemTypes Type)
        {
            if (Find(UniqueID) != null) throw new ComException("Column - Already exists: " + UniqueID);
            var col = new Column(matrix, UniqueID, Type);
            columns.Add(col);
            foreach (var row in matrix.rows) row[UniqueID] = col.EmptyValue;
            return col;
        }

        public Column Item(object Index)
        {
            if (Index is int i)
            {
                if (i < 0 || i >= columns.Count) throw new ComException("Column - Invalid index: " + i + " (" + matrix.Item.UniqueID + ")");
                return columns[i];
            }
            var col = Find(Convert.ToString(Index));
            if (col == null) throw new ComException("Column - Invalid column: " + Index + " (" + matrix.Item.UniqueID + ")");
            return col;
        }

        public void Remove(object Index) => columns.Remove(Item(Index));

        public IEnumerator GetEnumerator() => columns.ToList().GetEnumerator();

        internal Column Find(string uid) => columns.FirstOrDefault(c => c.UniqueID == uid);

        internal IEnumerable<Column> All => columns;
    }

    /// <summary>A matrix column: its type, binding and the settings of its cells.</summary>
    public partial class Column
    {
        private readonly Matrix matrix;

        internal Column(Matrix matrix, string uid, BoFormItemTypes type)
        {
            this.matrix = matrix;
            UniqueID = uid;
            Type = type;
            DataBind = new DataBind(matrix.Form);
            TitleObject = new ColumnTitle();
            Cells = new Cells(this);
            if (type == BoFormItemTypes.it_LINKED_BUTTON)
                ExtendedObject = new LinkedButton(matrix.Item);
        }

        internal Matrix Matrix => matrix;
        public string UniqueID { get; }
        public BoFormItemTypes Type { get; }
        public DataBind DataBind { get; }
        public ColumnTitle TitleObject { get; }
        public Cells Cells { get; }
        public ValidValues ValidValues { get; } = new ValidValues();
        // dynamic, as the client's interop types give a VARIANT to the add-on (it assigns it without a cast).
        public dynamic ExtendedObject { get; }
        public string Description { get; set; } = string.Empty;
        public bool Editable { get; set; } = true;
        public bool Visible { get; set; } = true;
        public int Width { get; set; } = 60;
        public bool DisplayDesc { get; set; }
        public bool RightJustified { get; set; }
        public BoExpandType ExpandType { get; set; } = BoExpandType.et_ValueOnly;
        public string ChooseFromListUID { get; set; } = string.Empty;
        public string ChooseFromListAlias { get; set; } = string.Empty;
        public string ValOn { get; set; } = "Y";
        public string ValOff { get; set; } = "N";
        public string Title
        {
            get => TitleObject.Caption;
            set => TitleObject.Caption = value;
        }

        /// <summary>The column's sum in the matrix footer.</summary>
        public ColumnSetting ColumnSetting => columnSetting ?? (columnSetting = new ColumnSetting(() =>
            Enumerable.Range(1, matrix.RowCount).Select(r => matrix.CellValue(UniqueID, r))));

        private ColumnSetting columnSetting;
        public bool AffectsFormMode { get; set; } = true;

        internal string EmptyValue => Type == BoFormItemTypes.it_CHECK_BOX ? ValOff : string.Empty;

        /// <summary>The control of the cell at a row, showing and changing the cell's value.</summary>
        internal object CellControl(int row)
        {
            var item = matrix.Item;
            Func<string> get = () => row == 0 ? string.Empty : matrix.CellValue(UniqueID, row);
            Action<string> set = v => { if (row != 0) { matrix.SetCellValue(UniqueID, row, v); ClientNumbers.Typed(matrix, row, v); } };
            switch (Type)
            {
                case BoFormItemTypes.it_COMBO_BOX:
                    var combo = new ComboBox(item) { ValidValues = ValidValues, ExpandType = ExpandType };
                    combo.ShowCell(get, set, DataBind);
                    return combo;
                case BoFormItemTypes.it_CHECK_BOX:
                    var check = new CheckBox(item) { ValOn = ValOn, ValOff = ValOff };
                    check.ShowCell(get, set, DataBind);
                    return check;
                case BoFormItemTypes.it_PICTURE:
                    return new PictureBox(item);
            }
            var edit = new EditText(item) { ChooseFromListUID = ChooseFromListUID, ChooseFromListAlias = ChooseFromListAlias, CellClick = t => UserActions.ClickCell(item, UniqueID, row, t) };
            edit.ShowCell(get, set, DataBind);
            return edit;
        }
    }

    public partial class ColumnTitle
    {
        public string Caption { get; set; } = string.Empty;
        public bool Sortable { get; set; }

        /// <summary>Clicks the column title: a sortable column sorts (a double click sorts descending).</summary>
        public void Click(BoCellClickType ClickType = BoCellClickType.ct_Regular, int Modifiers = 0)
        {
            if (Sortable) Sort(ClickType == BoCellClickType.ct_Double ? BoGridSortType.gst_Descending : BoGridSortType.gst_Ascending);
        }

        public void Sort(BoGridSortType SortType)
        {
            // Only records the sort order, so neither the matrix rows nor the grid's data table
            // get reordered, unlike the client, which sorts the rows by the column.
            SortedBy = SortType;
        }

        internal BoGridSortType? SortedBy { get; private set; }
    }

    public partial class RowHeaders
    {
        private readonly Dictionary<int, string> texts = new Dictionary<int, string>();

        public ColumnTitle TitleObject { get; } = new ColumnTitle();
        public int Width { get; set; }

        public void SetText(int Row, string Text) => texts[Row] = Text ?? string.Empty;
    }

    public partial class Cells
    {
        private readonly Column column;

        internal Cells(Column column)
        {
            this.column = column;
        }

        public int Count => column.Matrix.RowCount;

        public Cell Item(int Index)
        {
            column.Matrix.CheckRow(Index);
            return new Cell(column, Index);
        }
    }

    public partial interface ICell
    {
        dynamic Specific { get; }
        void Click(BoCellClickType ClickType = BoCellClickType.ct_Regular, int Modifiers = 0);
    }

    public partial class Cell : ICell
    {
        private readonly Column column;
        private readonly int row;

        internal Cell(Column column, int row)
        {
            this.column = column;
            this.row = row;
        }

        public dynamic Specific => column.CellControl(row);

        public string Value => column.Matrix.CellValue(column.UniqueID, row);

        /// <summary>Clicks the cell: click events before and after, and the row is selected.</summary>
        public void Click(BoCellClickType ClickType = BoCellClickType.ct_Regular, int Modifiers = 0)
        {
            UserActions.ClickCell(column.Matrix.Item, column.UniqueID, row, ClickType);
        }
    }

    /// <summary>Cell settings of a matrix or grid: editability, colours and font styles by row and column.</summary>
    public partial class CommonSetting
    {
        private readonly Func<int> columnCount;
        private readonly Dictionary<(int, int), bool> editable = new Dictionary<(int, int), bool>();
        private readonly Dictionary<(int, int), int> backColor = new Dictionary<(int, int), int>();
        private readonly Dictionary<(int, int), int> fontColor = new Dictionary<(int, int), int>();
        private readonly Dictionary<(int, int), BoFontStyle> fontStyle = new Dictionary<(int, int), BoFontStyle>();

        internal CommonSetting(Func<int> columnCount)
        {
            this.columnCount = columnCount;
        }

        public bool EnableArrowKey { get; set; }
        public int FixedColumnsCount { get; set; }

        public void SetCellEditable(int Row, int Column, bool newVal) => editable[(Row, Column)] = newVal;
        public bool GetCellEditable(int Row, int Column) => !editable.TryGetValue((Row, Column), out var e) || e;

        public void SetRowEditable(int Row, bool newVal)
        {
            for (int c = 1; c <= columnCount(); c++) editable[(Row, c)] = newVal;
        }

        public void SetCellBackColor(int Row, int Column, int newVal) => backColor[(Row, Column)] = newVal;
        public int GetCellBackColor(int Row, int Column) => backColor.TryGetValue((Row, Column), out var c) ? c : -1;

        public void SetRowBackColor(int Row, int newVal)
        {
            for (int c = 1; c <= columnCount(); c++) backColor[(Row, c)] = newVal;
        }

        public void SetCellFontColor(int Row, int Column, int newVal) => fontColor[(Row, Column)] = newVal;
        public int GetCellFontColor(int Row, int Column) => fontColor.TryGetValue((Row, Column), out var c) ? c : -1;

        public void SetRowFontColor(int Row, int newVal)
        {
            for (int c = 1; c <= columnCount(); c++) fontColor[(Row, c)] = newVal;
        }

        public void SetCellFontStyle(int Row, int Column, BoFontStyle newVal) => fontStyle[(Row, Column)] = newVal;

        public void SetRowFontStyle(int Row, BoFontStyle newVal)
        {
            for (int c = 1; c <= columnCount(); c++) fontStyle[(Row, c)] = newVal;
        }

        /// <summary>Applies cell settings in XML: CommonSetting/Rows/Row[@rowNum]/Cells/Cell[@colNum, @editable, @backColor, @fontColor].</summary>
        public void UpdateFromXML(string XmlData)
        {
            var root = XElement.Parse(XmlData);
            foreach (var row in root.Descendants("Row"))
            {
                int r = (int?)row.Attribute("rowNum") ?? 0;
                foreach (var cell in row.Descendants("Cell"))
                {
                    int c = (int?)cell.Attribute("colNum") ?? 0;
                    var e = (string)cell.Attribute("editable");
                    if (e != null) editable[(r, c)] = e == "1" || e.Equals("true", StringComparison.OrdinalIgnoreCase);
                    var bc = (int?)cell.Attribute("backColor");
                    if (bc != null) backColor[(r, c)] = bc.Value;
                    var fc = (int?)cell.Attribute("fontColor");
                    if (fc != null) fontColor[(r, c)] = fc.Value;
                }
            }
        }
    }
}
