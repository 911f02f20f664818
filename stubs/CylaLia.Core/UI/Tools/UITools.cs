// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Small helpers on the client's form items: combo boxes, grid columns.

using CylaLia.Core.Connection;
using SAPbouiCOM;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.Core.UI.Tools
{
    public static partial class UITools
    {
        /// <summary>Gives the grid column the golden arrow that opens the object (of the type given) its cell names.</summary>
        public static void AddYellowArrowToGrid(Form form, string gridUID, string columnUID, string linkedObjectType)
        {
            Grid grid = (Grid)form.Items.Item(gridUID).Specific;
            ((EditTextColumn)grid.Columns.Item(columnUID)).LinkedObjectType = linkedObjectType;
        }

        /// <summary>Shows the combo box's descriptions instead of its values.</summary>
        public static void SetExpandTypeToCombobox(this Form form, string comboBoxUID)
        {
            ((ComboBox)form.Items.Item(comboBoxUID).Specific).ExpandType = BoExpandType.et_DescriptionOnly;
        }

        /// <summary>Sets how the combo box columns of a matrix or grid show their values.</summary>
        public static void SetExpandTypeToCombobox(this Form form, string itemUID, string[] columnUIDs, BoExpandType expandType)
        {
            object specific = form.Items.Item(itemUID).Specific;
            foreach (string columnUID in columnUIDs)
            {
                if (specific is Matrix matrix) matrix.Columns.Item(columnUID).ExpandType = expandType;
                else if (specific is Grid grid) ((ComboBoxColumn)grid.Columns.Item(columnUID)).ExpandType = expandType;
            }
        }

        /// <summary>Removes every valid value of the combo box.</summary>
        public static void ClearComboBox(ComboBox comboBox)
        {
            while (comboBox.ValidValues.Count > 0)
            {
                comboBox.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
        }

        /// <summary>Removes every valid value and adds the one given back as the only one.</summary>
        public static void ClearComboBox(ComboBox comboBox, string value, string description)
        {
            ClearComboBox(comboBox);
            comboBox.ValidValues.Add(value, description);
        }

        /// <summary>Makes every combo box column of the grid show descriptions.</summary>
        public static void ShowComboBoxDescriptionForGrid(object gridSpecific)
        {
            Grid grid = (Grid)gridSpecific;
            for (int i = 0; i < grid.Columns.Count; i++)
            {
                if (grid.Columns.Item(i) is ComboBoxColumn column) column.DisplayType = BoComboDisplayType.cdt_Description;
            }
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers: the operation screen
// empties its grids' data tables before it reads the operation back from the form; the bill of materials
// screen lets the arrow keys move between the cells of its matrices.
namespace CylaLia.Core.UI.Tools
{
    public static partial class UITools
    {
        /// <summary>Removes every row of each data table of the form.</summary>
        public static void ClearDataTables(Form form)
        {
            foreach (DataTable table in form.DataSources.DataTables)
            {
                table.Rows.Clear();
            }
        }

        /// <summary>Lets the arrow keys move the focus between the cells of each matrix named.</summary>
        public static void SetKeyMoveToMatrix(Form form, params string[] matrixUIDs)
        {
            foreach (string matrixUID in matrixUIDs)
            {
                ((Matrix)form.Items.Item(matrixUID).Specific).CommonSetting.EnableArrowKey = true;
            }
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
namespace CylaLia.Core.UI.Tools
{
    public static partial class UITools
    {
        /// <summary>Empties the combo box and leaves it the one value given, with no description.</summary>
        public static void ClearComboBox(ComboBox comboBox, string value)
        {
            ClearComboBox(comboBox, value, string.Empty);
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
namespace CylaLia.Core.UI.Tools
{
    public static partial class UITools
    {
        /// <summary>Gives the grid column a golden arrow to the object type named.</summary>
        public static void AddYellowArrowToGrid(Grid grid, string columnUID, string linkedObjectType)
        {
            ((EditTextColumn)grid.Columns.Item(columnUID)).LinkedObjectType = linkedObjectType;
        }

        /// <summary>Double-clicks the matrix cell (rows counted from 1), with the events the client raises for it.</summary>
        public static void DoubleClickOnCell(Form form, string matrixUID, string columnUID, int row)
        {
            Matrix matrix = (Matrix)form.Items.Item(matrixUID).Specific;
            matrix.Columns.Item(columnUID).Cells.Item(row).Click(BoCellClickType.ct_Double);
        }

        /// <summary>The first selected row of the matrix (counted from 1), or -1 when no row is selected.</summary>
        public static int GetSelectedRow(Form form, string matrixUID)
        {
            Matrix matrix = (Matrix)form.Items.Item(matrixUID).Specific;
            return matrix.GetNextSelectedRow(0, BoOrderType.ot_RowOrder);
        }

        /// <summary>The selected rows of the matrix (counted from 1), in row order.</summary>
        public static int[] GetSelectedRowsFromMatrix(Matrix matrix)
        {
            var rows = new System.Collections.Generic.List<int>();
            for (int row = matrix.GetNextSelectedRow(0, BoOrderType.ot_RowOrder); row > 0; row = matrix.GetNextSelectedRow(row, BoOrderType.ot_RowOrder))
            {
                rows.Add(row);
            }
            return rows.ToArray();
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
namespace CylaLia.Core.UI.Tools
{
    public static partial class UITools
    {
        /// <summary>
        /// The values (trimmed) of the fields of the form's data source of the table, at its current
        /// record, in the order given; the complaint screen finds the first empty one of its
        /// mandatory fields in them.
        /// </summary>
        public static List<string> GetDBDataSourcesValue(Form form, string tableName, string[] fields)
        {
            DBDataSource source = form.DataSources.DBDataSources.Item(tableName);
            return fields.Select(f => (source.GetValue(f, source.Offset) ?? string.Empty).Trim()).ToList();
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo (the additional
// batch details screen reads its returns data table's columns through it).
namespace CylaLia.Core.UI.Tools
{
    public static partial class UITools
    {
        /// <summary>The name as a form's UID may be written: letters, digits and underscores only.</summary>
        public static string MakeNameCompatible(string name)
        {
            return new string((name ?? string.Empty).Where(c => char.IsLetterOrDigit(c) || c == '_').ToArray());
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
namespace CylaLia.Core.UI.Tools
{
    public static partial class UITools
    {
        /// <summary>The number of rows of the form's matrix given (its caller tests a clicked row against it:
        /// a row past it, as the new empty row, has no line behind it).</summary>
        public static int GetMatrixColCount(Form form, string matrixUid)
        {
            return ((Matrix)form.Items.Item(matrixUid).Specific).RowCount;
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// moves the items named to the left position given (the add-on's controls on a client screen that
// the client has narrowed).
namespace CylaLia.Core.UI.Tools
{
    public static partial class UITools
    {
        public static void SetControlsLeftPosition(Items items, List<string> itemIds, int left)
        {
            foreach (string itemId in itemIds)
            {
                items.Item(itemId).Left = left;
            }
        }
    }
}
