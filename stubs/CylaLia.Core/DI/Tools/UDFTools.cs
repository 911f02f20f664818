// Replacement of the maker's framework (CylaLia.Core), written from its callers: the user fields that
// the company added to a system table (the client's CUFD records), less the ones the caller excludes.
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.UDO.Model;

namespace CylaLia.Core.DI.Tools
{
    public static class UDFTools
    {
        /// <summary>
        /// The user fields of the system table given (e.g. "OSRN"), in field order: name without
        /// the U_ prefix and description; those named in <paramref name="excluded"/> are left out.
        /// </summary>
        public static List<ICustomField> GetUDFFromSystemTable(string token, string tableName, List<string> excluded = null)
        {
            var result = new List<ICustomField>();
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT \"AliasID\", \"Descr\" FROM \"CUFD\" WHERE \"TableID\" = @p0 ORDER BY \"FieldID\"", tableName);
                while (!rs.EoF)
                {
                    string name = Convert.ToString(rs.Fields.Item("AliasID").Value);
                    if (excluded == null || !excluded.Contains(name))
                    {
                        result.Add(new TableCustomField { TableName = tableName, Name = name, Description = Convert.ToString(rs.Fields.Item("Descr").Value) });
                    }
                    rs.MoveNext();
                }
            }
            return result;
        }
    }
}
