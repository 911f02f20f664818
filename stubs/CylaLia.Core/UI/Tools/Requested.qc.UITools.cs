// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;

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
