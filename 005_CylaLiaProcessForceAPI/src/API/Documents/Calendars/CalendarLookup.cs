using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Documents.Calendars
{
    /// <summary>
    /// Finds the code of the calendar that belongs to a resource or an employee (the calendars are
    /// master data keyed by Code; the owner is a field of the header).
    /// </summary>
    internal static class CalendarLookup
    {
        public static string FindCode(string token, string tableName, string ownerField, object owner)
        {
            var qm = new QueryManager();
            qm.SimpleTableName = "@" + tableName;
            qm.SetSimpleResultFields(new string[] { "Code" });
            qm.SetSimpleWhereFields(new string[] { ownerField });
            using (CTRecordset rs = qm.ExecuteSimpleParameters(token, owner))
            {
                return rs.RecordCount == 0 ? null : System.Convert.ToString(rs.Fields.Item("Code").Value);
            }
        }
    }
}
