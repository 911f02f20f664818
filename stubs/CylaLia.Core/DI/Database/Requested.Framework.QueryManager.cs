// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// named parameters of a query (@Name in the SQL); an IN list (SqlInStatement) is written in as it is.
// GetPreparedSQL gives the SQL text with the values written in as SQL literals (for the client's
// grids and data tables, which take SQL text only); Execute passes them as real parameters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace CylaLia.Core.DI.Database
{
    public partial class QueryManager
    {
        private readonly List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();

        /// <summary>Sets the value of the parameter @name of CommandText.</summary>
        public void AddParameter(string name, object value)
        {
            name = name.TrimStart('@');
            parameters.RemoveAll(p => p.Key == name);
            parameters.Add(new KeyValuePair<string, object>(name, value));
        }

        /// <summary>CommandText with each parameter written in as an SQL literal (an IN list as its items).</summary>
        public string GetPreparedSQL()
        {
            return Substitute(CommandText, p => ToSqlLiteral(p.Value));
        }

        /// <summary>Runs CommandText with the parameters added (IN lists written in, other values as parameters).</summary>
        internal CTRecordset ExecuteWithParameters(string token)
        {
            var names = new List<string>();
            var values = new List<object>();
            string sql = Substitute(CommandText, p =>
            {
                if (p.Value is SqlInStatement inList) return inList.Value;
                string name = "p_" + p.Key;
                if (!names.Contains(name))
                {
                    names.Add(name);
                    values.Add(p.Value is Enum ? p.Value.ToString() : p.Value);
                }
                return "@" + name;
            });
            var rs = new CTRecordset(token);
            rs.Execute(sql, names.ToArray(), values.ToArray());
            return rs;
        }

        private string Substitute(string sql, Func<KeyValuePair<string, object>, string> replacement)
        {
            if (string.IsNullOrEmpty(sql) || parameters.Count == 0) return sql;
            var byName = parameters.ToDictionary(p => p.Key, StringComparer.OrdinalIgnoreCase);
            // Outside quoted text only: '...' literals and "..." names stay as they are.
            return Regex.Replace(sql, @"'(?:[^']|'')*'|""(?:[^""]|"""")*""|@(\w+)", m =>
            {
                if (!m.Groups[1].Success) return m.Value;
                return byName.TryGetValue(m.Groups[1].Value, out var p) ? replacement(p) : m.Value;
            });
        }

        internal static string ToSqlLiteral(object value)
        {
            switch (value)
            {
                case null:
                    return "NULL";
                case SqlInStatement inList:
                    return inList.Value;
                case string s:
                    return "'" + s.Replace("'", "''") + "'";
                case DateTime d:
                    return "'" + d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
                case bool b:
                    return b ? "TRUE" : "FALSE";
                case Enum e:
                    return "'" + e.ToString().Replace("'", "''") + "'";
                case IFormattable f when IsNumeric(value.GetType()):
                    return f.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return "'" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
            }
        }

        private static bool IsNumeric(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16:
                case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
                case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
                    return !type.IsEnum;
                default:
                    return false;
            }
        }
    }

    public static partial class QueryManagerExtensions
    {
        /// <summary>An IN list of the values (see QueryManager.GenerateSqlInStatment).</summary>
        public static SqlInStatement GenerateSqlInStatment<T>(this IEnumerable<T> values)
        {
            return QueryManager.GenerateSqlInStatment(values);
        }
    }
}
