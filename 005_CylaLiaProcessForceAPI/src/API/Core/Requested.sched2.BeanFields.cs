using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Core
{
    internal static partial class BeanFields
    {
        /// <summary>
        /// Marks the user fields of the table that hold a time of day (CUFD TypeID 'N' with EditType
        /// 'T', as the order schedule results screen tests them).
        /// </summary>
        internal static void MarkTimeUserFields(FieldDictionary dictionary, string tableName, string token)
        {
            var qm = new QueryManager();
            qm.SimpleTableName = "CUFD";
            qm.SetSimpleResultFields(new string[] { "AliasID" });
            qm.SetSimpleWhereFields(new string[] { "TableID", "TypeID", "EditType" });
            using (CTRecordset rs = qm.ExecuteSimpleParameters(token, "@" + tableName, "N", "T"))
            {
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    string name = "U_" + rs.Fields.Item("AliasID").Value;
                    if (dictionary.ContainsKey(name))
                    {
                        dictionary[name].IsTime = true;
                    }
                    rs.MoveNext();
                }
            }
        }
    }
}
