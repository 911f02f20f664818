// Replacement of the maker's framework (CylaLia.Core), written from its callers: steps on a form that
// the screens share (the item group screen sets its group name, a user data source, through it; the
// bill of materials screen locks the bin cell of the lines issued manually).

using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.Connection;

namespace CylaLia.Core.UI.Tools
{
    public static partial class FormTools
    {
        /// <summary>Sets the value of the form's user data source of the UID given.</summary>
        public static void SetUDSValue(Form form, string userDataSourceUid, string value)
        {
            form.DataSources.UserDataSources.Item(userDataSourceUid).Value = value;
        }

        /// <summary>
        /// Sets cell properties of the matrix: by row (1-based), by column index (as in Columns.Item),
        /// the property name ("editable", "backColor", "fontColor") and its value.
        /// </summary>
        public static void SetPropertiesForMatrixCells(Matrix matrix, Dictionary<int, Dictionary<int, List<Tuple<string, object>>>> properties)
        {
            CommonSetting setting = matrix.CommonSetting;
            foreach (var row in properties)
                foreach (var column in row.Value)
                    foreach (var property in column.Value)
                    {
                        switch (property.Item1.ToLowerInvariant())
                        {
                            case "editable":
                                setting.SetCellEditable(row.Key, column.Key, Convert.ToBoolean(property.Item2));
                                break;
                            case "backcolor":
                                setting.SetCellBackColor(row.Key, column.Key, Convert.ToInt32(property.Item2));
                                break;
                            case "fontcolor":
                                setting.SetCellFontColor(row.Key, column.Key, Convert.ToInt32(property.Item2));
                                break;
                        }
                    }
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers: positions and sizes
// that the screens lay out in code, given for the client's standard font (height 10, or the font
// height the caller names), scaled to the client's font as the form definitions are
// (ScalerCreatedForm).
namespace CylaLia.Core.UI.Tools
{
    public static partial class FormTools
    {
        /// <summary>An item's position or size given for the font height fontSize, for the client's font.</summary>
        public static int UpdateByFontSize(int value, int fontSize = 10)
        {
            return (int)Math.Round(value * (double)ConnectionHolder.Application.FontHeight / fontSize);
        }

        /// <summary>A form's size given for the client's standard font, for the client's font.</summary>
        public static int UpdateFormByFontSize(int value)
        {
            return UpdateByFontSize(value);
        }
    }
}
