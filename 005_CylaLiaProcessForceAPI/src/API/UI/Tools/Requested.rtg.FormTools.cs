using System.Collections.Generic;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI.Tools
{
    // Written from its callers (the routing, quality control test and test protocol screens: a
    // double click on a column title of their matrix or grid).
    public static partial class FormTools
    {
        /// <summary>
        /// Sorts the matrix or grid by the column when it is one of the columns that may be sorted,
        /// in the order given; the next click sorts the other way.
        /// </summary>
        public static void SortMatriOrGrid(Form form, string itemUid, string columnUid, List<string> sortSupportedColumns, ref BoGridSortType sortType)
        {
            if (!sortSupportedColumns.Contains(columnUid))
            {
                return;
            }
            Item item = form.Items.Item(itemUid);
            if (item.Type == BoFormItemTypes.it_GRID)
            {
                ((SAPbouiCOM.Grid)item.Specific).Columns.Item(columnUid).TitleObject.Sort(sortType);
            }
            else
            {
                ((Matrix)item.Specific).Columns.Item(columnUid).TitleObject.Sort(sortType);
            }
            sortType = sortType == BoGridSortType.gst_Ascending ? BoGridSortType.gst_Descending : BoGridSortType.gst_Ascending;
        }
    }
}
