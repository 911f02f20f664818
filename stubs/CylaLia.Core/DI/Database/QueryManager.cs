// Replacement of the maker's framework (CylaLia.Core), written from its callers: simple queries
// (one table, result fields, equality conditions) built here with their values as parameters; a value
// that is an IN list (SqlInStatement) makes its field's condition an IN.

using System;
using System.Globalization;
using System.Linq;
using CylaLia.Core.Connection;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace CylaLia.Core.DI.Database
{
    public partial class QueryManager
    {
        private string[] resultFields = new string[0];
        private string[] whereFields = new string[0];

        public string SimpleTableName { get; set; }

        /// <summary>The SQL that Execute runs.</summary>
        public string CommandText { get; set; }

        public CTRecordset Execute(string token = "")
        {
            if (parameters.Count > 0)
                return ExecuteWithParameters(token);
            var rs = new CTRecordset(token);
            rs.DoQuery(CommandText);
            return rs;
        }

        public void SetSimpleResultFields(params string[] fields)
        {
            resultFields = fields ?? new string[0];
        }

        public void SetSimpleWhereFields(params string[] fields)
        {
            whereFields = fields ?? new string[0];
        }

        /// <summary>Reads the result fields of the rows whose where fields equal the values given (values beyond the
        /// where fields, which callers pass to a query without where fields, are not used); a value made by
        /// GenerateSqlInStatment is an IN list (an empty one matches nothing).</summary>
        public CTRecordset ExecuteSimpleParameters(string token, params object[] values)
        {
            values = values ?? new object[0];
            if (values.Length < whereFields.Length)
                throw new ArgumentException("Expected " + whereFields.Length + " values for the where fields, got " + values.Length + ".");
            values = values.Take(whereFields.Length).ToArray();
            string select = resultFields.Length == 0 ? "*" : string.Join(", ", resultFields.Select(Quote));
            string sql = "SELECT " + select + " FROM " + Quote(SimpleTableName);
            // An IN list's values are passed as parameters after the where fields' own (@pN, @pN+1, ...).
            var args = values.Select(v => v is SqlInStatement ? null : Normalize(v)).ToList();
            if (whereFields.Length > 0)
                sql += " WHERE " + string.Join(" AND ", whereFields.Select((f, i) => values[i] is SqlInStatement list
                    ? Quote(f) + " IN (" + (list.Items.Length == 0 ? "NULL"
                        : string.Join(", ", list.Items.Select(v => { args.Add(Normalize(v)); return "@p" + (args.Count - 1); }))) + ")"
                    : Quote(f) + " = @p" + i));
            var rs = new CTRecordset(token);
            rs.DoQuery(sql, args.ToArray());
            return rs;
        }

        public static CTRecordset CreateRecordset(string token = "")
        {
            return new CTRecordset(token);
        }

        public static SAPRecordset CreateSAPRecordset(string token)
        {
            return new SAPRecordset(token);
        }

        public static T ExecuteSimpleQuery<T>(string token, string table, string resultField)
        {
            return ExecuteSimpleQuery<T>(token, table, resultField, new string[0], new object[0]);
        }

        public static T ExecuteSimpleQuery<T>(string token, string table, string resultField, string whereField, object whereValue)
        {
            return ExecuteSimpleQuery<T>(token, table, resultField, new[] { whereField }, new[] { whereValue });
        }

        /// <summary>The result field of the first row found, or the type's default when none is.</summary>
        public static T ExecuteSimpleQuery<T>(string token, string table, string resultField, string[] whereFields, params object[] whereValues)
        {
            var qm = new QueryManager { SimpleTableName = table };
            qm.SetSimpleResultFields(resultField);
            qm.SetSimpleWhereFields(whereFields);
            using (CTRecordset rs = qm.ExecuteSimpleParameters(token, whereValues))
            {
                if (rs.RecordCount == 0)
                    return default(T);
                return ConvertValue<T>(rs.Fields.Item(0).Value);
            }
        }

        internal static T ConvertValue<T>(object value)
        {
            if (value == null)
                return default(T);
            if (value is T t)
                return t;
            Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (target == typeof(string))
                return (T)(object)Convert.ToString(value, CultureInfo.InvariantCulture);
            return (T)Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        private static object Normalize(object value)
        {
            return value is Enum ? value.ToString() : value;
        }

        internal static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// named parameters of a query (@Name in the SQL); an IN list (SqlInStatement) is written in as it is.
// GetPreparedSQL gives the SQL text with the values written in as SQL literals (for the client's
// grids and data tables, which take SQL text only); Execute passes them as real parameters.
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

// Replacement of the maker's framework (CylaLia.Core), used by the Gantt part: the text of an
// SQL IN list made from values (each quoted, quotes doubled).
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

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the result
// fields of a simple query set as a property, under the framework's own spelling
// (queryManager.SimpleReultFields = new[] { ... }), as SimpleWhereFields sets the where fields.
namespace CylaLia.Core.DI.Database
{
    public partial class QueryManager
    {
        public string[] SimpleReultFields
        {
            get { return resultFields; }
            set { SetSimpleResultFields(value); }
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers: the one-value query
// with the where values given one by one, as the receipt shortage details' link handler gives them.
namespace CylaLia.Core.DI.Database
{
    public partial class QueryManager
    {
        public static T ExecuteSimpleQuery<T>(string token, string table, string resultField, string[] whereFields, object whereValue, params object[] moreWhereValues)
        {
            var values = new object[1 + (moreWhereValues == null ? 0 : moreWhereValues.Length)];
            values[0] = whereValue;
            if (moreWhereValues != null)
                moreWhereValues.CopyTo(values, 1);
            return ExecuteSimpleQuery<T>(token, table, resultField, whereFields, values);
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers: a query manager is
// used in a using block (the MO handler's sales order pickers); its end lets go of the parameters.
namespace CylaLia.Core.DI.Database
{
    public partial class QueryManager : IDisposable
    {
        public void Dispose()
        {
            parameters.Clear();
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// a query manager reused for several runs of its CommandText drops the parameters of the last run.
namespace CylaLia.Core.DI.Database
{
    public partial class QueryManager
    {
        /// <summary>Removes the parameters added so far.</summary>
        public void ClearParameters()
        {
            parameters.Clear();
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// the simple query under the parameter names some screens call it with (HANASchema: the token,
// query: the table, columnName: the result field, whereCondition: the field compared, parameters:
// its value).
namespace CylaLia.Core.DI.Database
{
    public partial class QueryManager
    {
        public static T ExecuteSimpleQuery<T>(string HANASchema, string query, string columnName, string whereCondition, string parameters)
        {
            return ExecuteSimpleQuery<T>(HANASchema, query, columnName, new[] { whereCondition }, new object[] { parameters });
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// the simple query run on the add-on's own connection (no token), as callers name it
// (ExecuteSimpleParameters(), ExecuteSimpleParameters(parameters: new object[] { ... })).
namespace CylaLia.Core.DI.Database
{
    public partial class QueryManager
    {
        public CTRecordset ExecuteSimpleParameters(params object[] parameters)
        {
            return ExecuteSimpleParameters(string.Empty, parameters);
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// the where fields of a simple query set as a property (queryManager.SimpleWhereFields = new[] { ... }).
namespace CylaLia.Core.DI.Database
{
    public partial class QueryManager
    {
        public string[] SimpleWhereFields
        {
            get { return whereFields; }
            set { SetSimpleWhereFields(value); }
        }
    }
}
