// Replacement of the maker's framework (CylaLia.Core), written from its callers: simple queries
// (one table, result fields, equality conditions) built here with their values as parameters; a value
// that is an IN list (SqlInStatement) makes its field's condition an IN.
using System;
using System.Globalization;
using System.Linq;
using CylaLia.Core.Connection;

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
