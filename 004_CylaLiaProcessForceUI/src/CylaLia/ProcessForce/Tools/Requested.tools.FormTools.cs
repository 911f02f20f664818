using System;
using System.Collections.Generic;
using System.Globalization;
using SAPbouiCOM;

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
