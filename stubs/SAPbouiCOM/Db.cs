// Stand-in for the ERP client's UI API (SAPbouiCOM): how the stand-in client reads the company database
// (data tables, DB data sources, choose-from-lists), through the DI stand-in's connection.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SAPbouiCOM
{
    internal sealed class DbColumn
    {
        internal string Name;
        internal BoFieldsType Type;
        internal int Size;
    }

    internal sealed class DbResult
    {
        internal List<DbColumn> Columns = new List<DbColumn>();
        internal List<object[]> Rows = new List<object[]>();
    }

    internal static partial class Db
    {
        /// <summary>Runs SQL as the add-on wrote it.</summary>
        internal static DbResult Run(string sql) => Query(sql);

        /// <summary>The columns of a table.</summary>
        internal static List<DbColumn> Columns(string table)
        {
            return Query("SELECT * FROM " + Quote(table) + " WHERE 1 = 0").Columns;
        }

        /// <summary>What the client gives a new record of the table: each user field its default value, an empty number 0.</summary>
        internal static Dictionary<string, string> NewRecord(string table)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var columns = Query("SELECT column_name, column_default, data_type FROM information_schema.columns WHERE table_schema = current_schema() AND table_name = @p0", table);
            foreach (var row in columns.Rows)
            {
                var name = (string)row[0];
                if (!name.StartsWith("U_")) continue;
                var dflt = System.Text.RegularExpressions.Regex.Match(row[1] as string ?? string.Empty, @"^'((?:[^']|'')*)'|^(-?[0-9.]+)$");
                if (dflt.Success) values[name] = dflt.Groups[1].Success ? dflt.Groups[1].Value.Replace("''", "'") : dflt.Groups[2].Value;
                else if ((string)row[2] == "numeric" || (string)row[2] == "double precision" || (string)row[2] == "bigint" || (string)row[2] == "integer") values[name] = "0";
            }
            return values;
        }

        /// <summary>The records of a table that meet the conditions, in key order; the values go as parameters.</summary>
        internal static DbResult Select(string table, Conditions conditions, string orderBy = null)
        {
            var args = new List<object>();
            var where = Where(conditions, args, Dates(table));
            var sql = "SELECT * FROM " + Quote(table) + (where.Length > 0 ? " WHERE " + where : string.Empty);
            if (!string.IsNullOrEmpty(orderBy)) sql += " ORDER BY " + Quote(orderBy);
            return Query(sql, args.ToArray());
        }

        internal static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        /// <summary>The date fields of a table, which conditions compare as dates.</summary>
        internal static HashSet<string> Dates(string table) =>
            new HashSet<string>(Columns(table).Where(c => c.Type == BoFieldsType.ft_Date).Select(c => c.Name), StringComparer.OrdinalIgnoreCase);

        /// <summary>The SQL of conditions as the client's list of conditions reads them: brackets, relationships, operations;
        /// a date field (of those named) is compared as a date with a date value (as the client gives dates, 20261216).</summary>
        internal static string Where(Conditions conditions, List<object> args, ICollection<string> dates = null)
        {
            if (conditions == null || conditions.Count == 0) return string.Empty;
            var sb = new StringBuilder();
            for (int i = 0; i < conditions.Count; i++)
            {
                var c = conditions.Item(i);
                sb.Append(new string('(', Math.Max(0, c.BracketOpenNum)));
                sb.Append(Test(c, args, dates != null && dates.Contains(c.Alias) && IsDate(c.CondVal) && (string.IsNullOrEmpty(c.CondEndVal) || IsDate(c.CondEndVal))));
                sb.Append(new string(')', Math.Max(0, c.BracketCloseNum)));
                if (i < conditions.Count - 1)
                    sb.Append(c.Relationship == BoConditionRelationship.cr_OR ? " OR " : " AND ");
            }
            return sb.ToString();
        }

        private static bool IsDate(string value) =>
            DateTime.TryParseExact(value ?? string.Empty, new[] { "yyyyMMdd", "yyyy-MM-dd" }, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out _);

        private static string Test(Condition c, List<object> args, bool date)
        {
            string field = Quote(c.Alias);
            string P(string v)
            {
                args.Add(v ?? string.Empty);
                return "@p" + (args.Count - 1);
            }
            string D(string v) => date ? "CAST(" + P(v) + " AS DATE)" : P(v);
            string other = c.CompareFields ? Quote(c.ComparedAlias) : null;
            string text = "CAST(" + field + " AS VARCHAR)";
            string value = date ? "CAST(" + field + " AS DATE)" : text;
            switch (c.Operation)
            {
                case BoConditionOperation.co_EQUAL: return value + " = " + (other ?? D(c.CondVal));
                case BoConditionOperation.co_NOT_EQUAL: return "(" + value + " <> " + (other ?? D(c.CondVal)) + " OR " + field + " IS NULL)";
                case BoConditionOperation.co_GRATER_THAN: return Compare(field, ">", c, P, other, date);
                case BoConditionOperation.co_LESS_THAN: return Compare(field, "<", c, P, other, date);
                case BoConditionOperation.co_GRATER_EQUAL:
                case BoConditionOperation.co_NOT_LESS_THAN: return Compare(field, ">=", c, P, other, date);
                case BoConditionOperation.co_LESS_EQUAL:
                case BoConditionOperation.co_NOT_GRATER_THAN: return Compare(field, "<=", c, P, other, date);
                case BoConditionOperation.co_CONTAIN: return text + " LIKE '%' || " + P(c.CondVal) + " || '%'";
                case BoConditionOperation.co_NOT_CONTAIN: return text + " NOT LIKE '%' || " + P(c.CondVal) + " || '%'";
                case BoConditionOperation.co_START: return text + " LIKE " + P(c.CondVal) + " || '%'";
                case BoConditionOperation.co_END: return text + " LIKE '%' || " + P(c.CondVal);
                case BoConditionOperation.co_BETWEEN: return "(" + Compare(field, ">=", c, P, null, date) + " AND " + Compare(field, "<=", new Condition { CondVal = c.CondEndVal }, P, null, date) + ")";
                case BoConditionOperation.co_NOT_BETWEEN: return "NOT (" + Compare(field, ">=", c, P, null, date) + " AND " + Compare(field, "<=", new Condition { CondVal = c.CondEndVal }, P, null, date) + ")";
                case BoConditionOperation.co_IS_NULL: return "(" + field + " IS NULL OR " + text + " = '')";
                case BoConditionOperation.co_NOT_NULL: return "(" + field + " IS NOT NULL AND " + text + " <> '')";
            }
            return "1 = 1";
        }

        /// <summary>An ordering comparison: as dates on a date field, numeric when the value is a number, else as text.</summary>
        private static string Compare(string field, string op, Condition c, Func<string, string> p, string other, bool date)
        {
            if (other != null) return field + " " + op + " " + other;
            var v = c.CondVal ?? string.Empty;
            if (date) return "CAST(" + field + " AS DATE) " + op + " CAST(" + p(v) + " AS DATE)";
            if (double.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _))
                return "CAST(" + field + " AS DOUBLE PRECISION) " + op + " CAST(" + p(v) + " AS DOUBLE PRECISION)";
            return "CAST(" + field + " AS VARCHAR) " + op + " " + p(v);
        }
    }
}

// Stand-in for the ERP client's UI API (SAPbouiCOM): as the client does, a combo box or matrix combo column
// bound to a user field of a table offers the field's valid values (CUFD/UFD1) when the form gives it none;
// a grid combo column, those of the user field of its name in the tables of the form's DB data sources.
namespace SAPbouiCOM
{
    internal static partial class Db
    {
        internal static void LoadFieldValidValues(ComboBox combo)
        {
            var bind = combo.DataBind;
            // A client screen's series combo lists the series of its object.
            if (bind.DataBound && bind.Alias == "Series" && ClientScreens.Of(combo.Item.Form) is ClientScreen screen && combo.ValidValues.Count == 0)
                foreach (var row in Query("SELECT \"Series\", \"SeriesName\" FROM \"NNM1\" WHERE \"ObjectCode\" = @p0 ORDER BY 1", screen.ObjectType).Rows)
                    combo.ValidValues.Add(System.Convert.ToString(row[0]), System.Convert.ToString(row[1]));
            // A client screen's combo of a setup table lists its records, then the client's "Define New" entry.
            if (ClientScreens.Of(combo.Item.Form) is ClientScreen own && own.DefineNew.TryGetValue(combo.Item.UniqueID, out var setup) && combo.ValidValues.Count == 0)
            {
                foreach (var row in Query("SELECT \"Code\", \"Name\" FROM " + Quote(setup.Table) + " ORDER BY 1").Rows)
                    combo.ValidValues.Add(System.Convert.ToString(row[0]), System.Convert.ToString(row[1]));
                combo.ValidValues.Add("-9", "Define New");
            }
            if (combo.ValidValues.Count == 0)
                AddFieldValidValues(bind, combo.ValidValues);
        }

        /// <summary>The values a matrix column's cells offer: its own, else (a combo column) those of the user field it is bound to.</summary>
        internal static ValidValues Offered(Column column)
        {
            if (column.ValidValues.Count > 0 || column.Type != BoFormItemTypes.it_COMBO_BOX)
                return column.ValidValues;
            var values = new ValidValues();
            AddFieldValidValues(column.DataBind, values);
            return values;
        }

        /// <summary>The values a grid combo column's cells offer: its own, else those of the user field of its name in the
        /// tables of the form's DB data sources (a grid's data table column comes from the field of its name in them).</summary>
        internal static ValidValues Offered(ComboBoxColumn column)
        {
            if (column.ValidValues.Count > 0)
                return column.ValidValues;
            var values = new ValidValues();
            foreach (var source in column.grid.Item.Form.DataSources.DBDataSources.All)
                AddFieldValidValues(source.TableName, column.UniqueID, values);
            return values;
        }

        private static void AddFieldValidValues(DataBind bind, ValidValues values)
        {
            if (bind.DataBound && !string.IsNullOrEmpty(bind.TableName))
                AddFieldValidValues(bind.TableName, bind.Alias, values);
        }

        private static void AddFieldValidValues(string table, string alias, ValidValues values)
        {
            if (alias == null || !alias.StartsWith("U_"))
                return;
            var result = Query("SELECT T1.\"FldValue\", T1.\"Descr\" FROM \"CUFD\" T0 JOIN \"UFD1\" T1 ON T1.\"TableID\" = T0.\"TableID\" AND T1.\"FieldID\" = T0.\"FieldID\" " +
                "WHERE T0.\"TableID\" = @p0 AND T0.\"AliasID\" = @p1 ORDER BY T1.\"IndexID\"", table, alias.Substring(2));
            foreach (var row in result.Rows)
                if (values.Find(System.Convert.ToString(row[0]), BoSearchKey.psk_ByValue) == null)
                    values.Add(System.Convert.ToString(row[0]), System.Convert.ToString(row[1]));
        }
    }
}
