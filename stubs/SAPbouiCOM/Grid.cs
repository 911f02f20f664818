// Stand-in for the ERP client's UI API (SAPbouiCOM): the grid (a data table shown in rows and typed columns).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SAPbouiCOM
{
    /// <summary>A grid: shows a data table of the form; rows are numbered from 0 like the data table's.</summary>
    public partial class Grid
    {
        private DataTable dataTable;

        internal Grid(Item item)
        {
            Item = item;
            Columns = new GridColumns(this);
            Rows = new GridRows(this);
            CommonSetting = new CommonSetting(() => Columns.Count);
            RowHeaders = new RowHeaders();
            SelectionMode = BoMatrixSelect.ms_None;
        }

        public Item Item { get; }
        public GridColumns Columns { get; }
        public GridRows Rows { get; }
        public CommonSetting CommonSetting { get; }
        public RowHeaders RowHeaders { get; }
        public BoMatrixSelect SelectionMode { get; set; }
        /// <summary>
        /// CollapseLevel is only stored in this stub and the rows are never grouped, whereas the
        /// client groups the grid's rows by that many leading columns.
        /// </summary>
        public int CollapseLevel { get; set; }

        /// <summary>The data table shown; setting it rebuilds the columns from the table's columns.</summary>
        public DataTable DataTable
        {
            get => dataTable;
            set
            {
                dataTable = value;
                Columns.Rebuild();
            }
        }

        private CellPosition focus;

        public void SetCellFocus(int rowIndex, int ColumnIndex)
        {
            focus = new CellPosition(rowIndex, ColumnIndex);
            Item.Form.ActiveItem = Item.UniqueID;
        }

        public CellPosition GetCellFocus()
        {
            if (focus == null) throw new ComException("Grid - No cell has the focus");
            return focus;
        }

        /// <summary>The data table row of a grid row (rows are not grouped, so they are the same).</summary>
        public int GetDataTableRowIndex(int RowIndex) => RowIndex;

        /// <summary>
        /// Does nothing in this stub, unlike the client, which resizes the grid's columns to fit
        /// their contents.
        /// </summary>
        public void AutoResizeColumns()
        {
        }

        /// <summary>Refreshes the columns after the data table changed (a new query).</summary>
        internal void Sync()
        {
            if (dataTable != null && Columns.Count != dataTable.Columns.Count) Columns.Rebuild();
        }
    }

    public partial class GridColumns : IEnumerable
    {
        private readonly Grid grid;
        private readonly List<GridColumn> columns = new List<GridColumn>();
        private GridColumn rowsHeader;

        internal GridColumns(Grid grid)
        {
            this.grid = grid;
        }

        public int Count
        {
            get
            {
                lock (ClientCalls.Lock)
                {
                    Sync();
                    return columns.Count;
                }
            }
        }

        public GridColumn Item(object Index)
        {
            lock (ClientCalls.Lock) return ItemOf(Index);
        }

        private GridColumn ItemOf(object Index)
        {
            Sync();
            if (Index is int i)
            {
                if (i < 0 || i >= columns.Count) throw new ComException("Grid column - Invalid index: " + i + " (" + grid.Item.UniqueID + ")");
                return columns[i];
            }
            var col = columns.FirstOrDefault(c => c.UniqueID == Convert.ToString(Index));
            // The row header column is the grid's own, not one of the data table's.
            if (col == null && Convert.ToString(Index) == "RowsHeader") return rowsHeader ?? (rowsHeader = new EditTextColumn(grid, "RowsHeader"));
            if (col == null) throw new ComException("Grid column - Invalid column: " + Index + " (" + grid.Item.UniqueID + ")");
            return col;
        }

        public IEnumerator GetEnumerator()
        {
            lock (ClientCalls.Lock)
            {
                Sync();
                return columns.ToList().GetEnumerator();
            }
        }

        internal IEnumerable<GridColumn> All
        {
            get
            {
                lock (ClientCalls.Lock)
                {
                    Sync();
                    return columns.ToList();
                }
            }
        }

        private void Sync()
        {
            lock (ClientCalls.Lock) SyncColumns();
        }

        private void SyncColumns()
        {
            var dt = grid.DataTable;
            if (dt == null) return;
            var names = dt.columns.Select(c => c.Name).ToList();
            if (!names.SequenceEqual(columns.Select(c => c.UniqueID))) Rebuild();
        }

        /// <summary>One column per data table column, keeping the type and settings of those that stay.</summary>
        internal void Rebuild()
        {
            lock (ClientCalls.Lock) RebuildColumns();
        }

        private void RebuildColumns()
        {
            var old = columns.ToDictionary(c => c.UniqueID);
            columns.Clear();
            if (grid.DataTable == null) return;
            foreach (var dc in grid.DataTable.columns)
                columns.Add(old.TryGetValue(dc.Name, out var keep) ? keep : new EditTextColumn(grid, dc.Name));
        }

        /// <summary>Replaces a column by one of another type (setting GridColumn.Type).</summary>
        internal GridColumn Retype(GridColumn col, BoGridColumnType type)
        {
            GridColumn made;
            switch (type)
            {
                case BoGridColumnType.gct_ComboBox: made = new ComboBoxColumn(grid, col.UniqueID); break;
                case BoGridColumnType.gct_CheckBox: made = new CheckBoxColumn(grid, col.UniqueID); break;
                default: made = new EditTextColumn(grid, col.UniqueID); break;
            }
            made.CopySettings(col);
            lock (ClientCalls.Lock)
            {
                int i = columns.IndexOf(col);
                if (i >= 0) columns[i] = made;
            }
            return made;
        }
    }

    public partial class GridColumn
    {
        internal readonly Grid grid;
        private BoGridColumnType type;

        internal GridColumn(Grid grid, string uid, BoGridColumnType type)
        {
            this.grid = grid;
            UniqueID = uid;
            this.type = type;
            TitleObject = new ColumnTitle { Caption = uid };
        }

        public string UniqueID { get; }
        public ColumnTitle TitleObject { get; private set; }
        public bool Editable { get; set; } = true;
        public bool Visible { get; set; } = true;
        public int Width { get; set; } = 60;
        public string Description { get; set; } = string.Empty;
        public bool RightJustified { get; set; }
        public bool AffectsFormMode { get; set; } = true;

        /// <summary>The column's type; setting another type makes the column (got again from Columns) of that kind.</summary>
        public BoGridColumnType Type
        {
            get => type;
            set
            {
                if (value == type) return;
                grid.Columns.Retype(this, value);
            }
        }

        internal void CopySettings(GridColumn from)
        {
            TitleObject = from.TitleObject;
            Editable = from.Editable;
            Visible = from.Visible;
            Width = from.Width;
            Description = from.Description;
            RightJustified = from.RightJustified;
        }

        /// <summary>Clicks a cell of the column: click events before and after; the row gets selected.</summary>
        public void Click(int RowIndex = 0, bool DoubleClick = false, int Modifiers = 0)
        {
            UserActions.ClickCell(grid.Item, UniqueID, RowIndex, DoubleClick ? BoCellClickType.ct_Double : BoCellClickType.ct_Regular);
        }

        internal string Text(int row) => Values.ToText((object)grid.DataTable.GetValue(UniqueID, row));

        internal void SetText(int row, string value) => grid.DataTable.SetValue(UniqueID, row, value);
    }

    public partial class EditTextColumn : GridColumn
    {
        internal EditTextColumn(Grid grid, string uid) : base(grid, uid, BoGridColumnType.gct_EditText)
        {
        }

        public string LinkedObjectType { get; set; } = string.Empty;
        public string ChooseFromListUID { get; set; } = string.Empty;
        public string ChooseFromListAlias { get; set; } = string.Empty;
        public ColumnSetting ColumnSetting => columnSetting ?? (columnSetting = new ColumnSetting(() =>
            Enumerable.Range(0, grid.Rows.Count).Select(Text)));

        private ColumnSetting columnSetting;

        /// <summary>Presses the golden arrow of a cell: link pressed before and after.</summary>
        public void PressLink(int RowIndex)
        {
            UserActions.ClickCell(grid.Item, UniqueID, RowIndex, BoCellClickType.ct_Linked);
        }
    }

    public partial class ComboBoxColumn : GridColumn
    {
        internal ComboBoxColumn(Grid grid, string uid) : base(grid, uid, BoGridColumnType.gct_ComboBox)
        {
        }

        public ValidValues ValidValues { get; } = new ValidValues();
        public BoComboDisplayType DisplayType { get; set; } = BoComboDisplayType.cdt_Value;
        public BoExpandType ExpandType { get; set; }
    }

    /// <summary>A grid column of buttons (named by the add-on's files; no member is called).</summary>
    public partial class ButtonColumn : GridColumn
    {
        internal ButtonColumn(Grid grid, string uid) : base(grid, uid, BoGridColumnType.gct_EditText)
        {
        }
    }

    public partial class CheckBoxColumn : GridColumn
    {
        internal CheckBoxColumn(Grid grid, string uid) : base(grid, uid, BoGridColumnType.gct_CheckBox)
        {
        }
    }

    /// <summary>The rows of a grid and the rows the user selected.</summary>
    public partial class GridRows : Rows
    {
        private readonly Grid grid;

        internal GridRows(Grid grid)
        {
            this.grid = grid;
            SelectedRows = new SelectedRows(grid);
        }

        public int Count => grid.DataTable == null ? 0 : grid.DataTable.Rows.Count;
        public SelectedRows SelectedRows { get; }

        /// <summary>
        /// Every row counts as a leaf here because rows are never grouped; in a grouped grid in the
        /// client, a group header row is not a leaf.
        /// </summary>
        public bool IsLeaf(int RowIndex) => true;
        public bool IsSelected(int RowIndex) => SelectedRows.Contains(RowIndex);

        /// <summary>
        /// ExpandAll and CollapseAll do nothing in this stub, unlike the client, which opens or
        /// closes the row groups of a grouped grid.
        /// </summary>
        public void ExpandAll()
        {
        }

        public void CollapseAll()
        {
        }
    }

    public partial class SelectedRows
    {
        private readonly Grid grid;
        private readonly List<int> rows = new List<int>();

        internal SelectedRows(Grid grid)
        {
            this.grid = grid;
        }

        public int Count => rows.Count;

        /// <summary>The grid row of the i-th selection, in selection order or row order.</summary>
        public int Item(object Index, BoOrderType OrderType = BoOrderType.ot_SelectionOrder)
        {
            int i = Convert.ToInt32(Index);
            var list = OrderType == BoOrderType.ot_RowOrder ? rows.OrderBy(r => r).ToList() : rows;
            if (i < 0 || i >= list.Count) throw new ComException("Selected rows - Invalid index: " + i);
            return list[i];
        }

        public void Add(int RowIndex)
        {
            if (!rows.Contains(RowIndex)) rows.Add(RowIndex);
        }

        public void Remove(int RowIndex) => rows.Remove(RowIndex);

        public void Clear() => rows.Clear();

        internal bool Contains(int row) => rows.Contains(row);
    }
}
