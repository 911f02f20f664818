using System.Collections.Generic;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.Tools
{
    partial class FormTools
    {
        /// <summary>
        /// Sorts a grid or matrix by the column whose title was double-clicked, when that column is one
        /// of those the screen lets sort, in the direction kept by the caller, and flips that direction
        /// for the next double-click.
        /// </summary>
        public static void SortMatriOrGrid(Form form, string itemUid, string colUid, List<string> sortSupportedColumns, ref BoGridSortType sortType)
        {
            if (!sortSupportedColumns.Contains(colUid))
            {
                return;
            }
            object specific = form.Items.Item(itemUid).Specific;
            ColumnTitle title = specific is Grid grid ? grid.Columns.Item(colUid).TitleObject : ((Matrix)specific).Columns.Item(colUid).TitleObject;
            title.Sort(sortType);
            sortType = sortType == BoGridSortType.gst_Ascending ? BoGridSortType.gst_Descending : BoGridSortType.gst_Ascending;
        }
    }
}
