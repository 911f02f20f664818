// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
using System.Collections.Generic;
using SAPbouiCOM;

namespace CylaLia.Core.UI.Tools
{
    public static partial class DataTableDbDataSourceTools
    {
        /// <summary>As the list form, with at most one numbered column (none when the name is empty).</summary>
        public static void CopyDataTableToDBDataSource(this DataTable dataTable, DBDataSource dbDataSource, List<string> columnNames, string numberedColumn)
        {
            CopyDataTableToDBDataSource(dataTable, dbDataSource, columnNames, string.IsNullOrEmpty(numberedColumn) ? null : new List<string> { numberedColumn });
        }
    }
}
