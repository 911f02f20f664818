// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
using SAPbouiCOM;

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
