// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Look-ups in master-data tables: the key (Code) of the row whose field holds a value, and one field of
// the row whose key field holds a value. Values go in as parameters.

using System;
using System.Globalization;
using CylaLia.Core.DI.Database;

namespace CylaLia.Core.DI.Tools
{
    public static partial class MasterDataHelper
    {
        /// <summary>The Code of the first row of the table whose field equals the value; empty when none does.</summary>
        public static string GetMasterDataCode(string token, string table, string field, string value)
        {
            return GetMasterDataSingleValue(token, table, "Code", field, value);
        }

        /// <summary>The result field of the first row of the table whose where field equals the value; empty when none does.</summary>
        public static string GetMasterDataSingleValue(string token, string table, string resultField, string whereField, string whereValue)
        {
            var manager = new QueryManager { SimpleTableName = table };
            manager.SetSimpleResultFields(resultField);
            manager.SetSimpleWhereFields(whereField);
            using (CTRecordset recordset = manager.ExecuteSimpleParameters(token, whereValue))
            {
                if (recordset.RecordCount == 0)
                    return string.Empty;
                return Convert.ToString(recordset.Fields.Item(0).Value, CultureInfo.InvariantCulture);
            }
        }
    }
}
