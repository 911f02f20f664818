// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// user fields the company added to a system table (CUFD), which the pick selectors show as extra columns.
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.UDO.Model;

namespace CylaLia.Core.DI.Tools
{
    public static class UDFTools
    {
        /// <summary>
        /// The user fields of the system table (e.g. OSRN, OBTN) in their order, less those named in
        /// excluded (names without the U_ prefix).
        /// </summary>
        public static List<ICustomField> GetUDFFromSystemTable(string token, string table, IEnumerable<string> excluded = null)
        {
            var skip = new HashSet<string>(excluded ?? Enumerable.Empty<string>());
            var fields = new List<ICustomField>();
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT \"AliasID\", \"Descr\" FROM \"CUFD\" WHERE \"TableID\" = @p0 ORDER BY \"FieldID\"", table);
                while (!rs.EoF)
                {
                    string name = System.Convert.ToString(rs.Fields.Item(0).Value);
                    if (!skip.Contains(name))
                        fields.Add(new TableCustomField { TableName = table, Name = name, Description = System.Convert.ToString(rs.Fields.Item(1).Value) });
                    rs.MoveNext();
                }
            }
            return fields;
        }
    }
}
