// Replacement of the maker's framework (CylaLia.Core), requested by the Gantt part: the text of an
// SQL IN list made from values (each quoted, quotes doubled).
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.Core.DI.Database
{
    public partial class QueryManager
    {
        /// <summary>The values as an IN list: 'a','b' (numbers unquoted).</summary>
        public static SqlInStatement GenerateSqlInStatment<T>(IEnumerable<T> values)
        {
            return new SqlInStatement(string.Join(",", values.Select(v =>
                v is int || v is long || v is short || v is decimal || v is double
                    ? System.Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)
                    : "'" + System.Convert.ToString(v).Replace("'", "''") + "'")))
            { Items = values.Cast<object>().ToArray() };
        }
    }

    /// <summary>The text of an SQL IN list.</summary>
    public partial class SqlInStatement
    {
        public SqlInStatement(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }

        /// <summary>The values themselves, which a query run by the framework passes as parameters.</summary>
        public object[] Items { get; internal set; } = new object[0];

        public override string ToString()
        {
            return Value;
        }
    }
}
