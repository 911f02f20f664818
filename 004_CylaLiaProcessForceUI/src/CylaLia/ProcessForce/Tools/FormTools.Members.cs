using SAPbouiCOM;
using System.Collections.Generic;
using System;
using System.Globalization;

namespace CylaLia.ProcessForce.Tools
{
    partial class FormTools
    {
        /// <summary>Opens the choose-from-list of the form's edit text of the UID given, as its picker button does.</summary>
        public static void ClickPicker(Form form, string itemUid)
        {
            ((EditText)form.Items.Item(itemUid).Specific).ClickPicker();
        }
    }
}

namespace CylaLia.ProcessForce.Tools
{
    // Written from its callers (the routing screen marks itself changed by ticking its hidden check box).
    partial class FormTools
    {
        /// <summary>Clicks the check box as a user does (it ticks or unticks, with the events of a click).</summary>
        public static void ClickOnCheckBox(Form form, string itemUid)
        {
            form.Items.Item(itemUid).Click(BoCellClickType.ct_Regular);
        }
    }
}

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

namespace CylaLia.ProcessForce.Tools
{
    partial class FormTools
    {
        // The saved grid filter rules (GFL1.FilterRule, numbered as FilterCondition) by the values they need:
        // one value, a from and a to value, or none.
        private static readonly List<int> onlyValue = new List<int>
        {
            (int)FilterCondition.co_EQUAL, (int)FilterCondition.co_NOT_EQUAL, (int)FilterCondition.co_GRATER_THAN,
            (int)FilterCondition.co_NOT_LESS_THAN, (int)FilterCondition.co_LESS_THAN, (int)FilterCondition.co_NOT_GRATER_THAN,
            (int)FilterCondition.co_CONTAIN, (int)FilterCondition.co_NOT_CONTAIN, (int)FilterCondition.co_START, (int)FilterCondition.co_END
        };

        private static readonly List<int> bothValues = new List<int> { (int)FilterCondition.co_BETWEEN, (int)FilterCondition.co_NOT_BETWEEN };

        private static readonly List<int> noValue = new List<int> { (int)FilterCondition.co_IS_NULL, (int)FilterCondition.co_NOT_NULL };

        /// <summary>
        /// The saved filter value (text) as a value of the grid column's type (GridColumn is 1-based),
        /// so it compares with the cells; an empty value stays as it is.
        /// </summary>
        private static dynamic GetDynamicValueFromQueryValue(DataTable dataTable, int dataColumn, ref dynamic value)
        {
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            if (string.IsNullOrEmpty(text))
                return value;
            switch (dataTable.Columns.Item(dataColumn - 1).Type)
            {
                case BoFieldsType.ft_Integer:
                case BoFieldsType.ft_ShortNumber:
                    value = Convert.ToInt32(text, CultureInfo.InvariantCulture);
                    break;
                case BoFieldsType.ft_Float:
                case BoFieldsType.ft_Quantity:
                case BoFieldsType.ft_Price:
                case BoFieldsType.ft_Rate:
                case BoFieldsType.ft_Measure:
                case BoFieldsType.ft_Sum:
                case BoFieldsType.ft_Percent:
                    value = Convert.ToDouble(text, CultureInfo.InvariantCulture);
                    break;
                case BoFieldsType.ft_Date:
                    value = Convert.ToDateTime(text, CultureInfo.InvariantCulture);
                    break;
                default:
                    value = text;
                    break;
            }
            return value;
        }
    }
}
