// Stand-in for the ERP's DI API (SAPbobsCOM): the forms of the HANA dialect in the add-on's SQL
// that PostgreSQL has no function or view for. Recordset.DoQuery runs the SQL as written, but with
// SELECT TOP n moved to a LIMIT n at the end of its SELECT (statement or subquery), the types
// NVARCHAR/NCHAR/NCLOB (outside quotes) read as VARCHAR/CHAR/TEXT, a national literal N'..' as '..', a sequence's
// "NAME".NEXTVAL / CURRVAL as nextval('"NAME"') / currval('"NAME"'), an anonymous SQLScript
// block DO BEGIN ... END as PostgreSQL's DO $$ BEGIN ... END $$ (its statements run as PL/pgSQL),
// and an UPDATE of an alias that its FROM clause names (UPDATE T0 SET T0."A" = .. FROM "TAB" T0
// JOIN ..; UPDATE "TAB" T0 SET .. as UPDATE T0 SET ..), or of a table that its FROM clause names again, as an UPDATE
// of the table from a SELECT of the values over that FROM clause, row by row (on ctid), HANA's aggregate FIRST_VALUE(x ORDER BY y) (without
// OVER) as (ARRAY_AGG(x ORDER BY y))[1], and COALESCE(x, '') as COALESCE(CAST(x AS TEXT), '') (HANA reads the empty
// string as a value of x's type, so a date or number column is tested for NULL or empty that way), and HANA's local temporary
// table ("#NAME", kept for the session) as a table, since the stand-in reads through pooled connections (the company drops
// its "#" tables when it disconnects), a SQLScript procedure as a PL/pgSQL one (PlProcedure), and a
// table function (CREATE FUNCTION .. RETURNS TABLE (..) .. AS BEGIN RETURN SELECT ..; END) as an SQL function. The framework's direct record set (CylaLia.Core's CTRecordset),
// which runs the add-on's SQL on the same database, reads it the same way.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("CylaLia.Core")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Interop.SAPbouiCOM")]

namespace SAPbobsCOM
{
    internal static class Dialect
    {
        private static readonly Regex Top = new Regex(@"\bSELECT\s+(DISTINCT\s+)?TOP\s+(\d+)\s+", RegexOptions.IgnoreCase);

        private static readonly Regex NationalTypes = new Regex(@"\b(NVARCHAR|NCHAR|NCLOB)\b", RegexOptions.IgnoreCase);

        private static readonly Regex NationalLiteral = new Regex(@"(?<![A-Za-z0-9_""'])[Nn]'");

        private static readonly Regex SequenceValue = new Regex("(\"[^\"]+\")\\.(NEXTVAL|CURRVAL)\\b", RegexOptions.IgnoreCase);

        private static readonly Regex Block = new Regex(@"^\s*DO\s+BEGIN\b(.*)\bEND\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static readonly Regex FirstValue = new Regex(@"\bFIRST_VALUE\s*\(([^()]*?\bORDER\s+BY\b[^()]*)\)(?!\s*OVER\b)", RegexOptions.IgnoreCase);

        private static readonly Regex LocalTemporary = new Regex(@"\bCREATE\s+LOCAL\s+TEMPORARY\s+(COLUMN\s+|ROW\s+)?TABLE\b", RegexOptions.IgnoreCase);

        private static readonly Regex Coalesce = new Regex(@"\bCOALESCE\s*\(", RegexOptions.IgnoreCase);

        internal static string Translate(string sql)
        {
            sql = LocalTemporary.Replace(sql, m => InLiteral(sql, m.Index) ? m.Value : "CREATE TABLE");
            foreach (Match m in Coalesce.Matches(sql).Cast<Match>().Reverse())
            {
                int open = m.Index + m.Length;
                int close = EndOfSelect(sql, open);
                List<string> args = close < sql.Length && !InLiteral(sql, m.Index) ? SplitTopLevel(sql.Substring(open, close - open), ',') : null;
                if (args != null && args.Count == 2 && args[1].Trim() == "''")
                {
                    sql = sql.Substring(0, open) + "CAST(" + args[0] + " AS TEXT), ''" + sql.Substring(close);
                }
            }
            sql = FirstValue.Replace(sql, m => InLiteral(sql, m.Index) ? m.Value : "(ARRAY_AGG(" + m.Groups[1].Value + "))[1]");
            Match block = Block.Match(sql);
            if (block.Success)
            {
                sql = "DO $sqlscript$ BEGIN" + block.Groups[1].Value + "END $sqlscript$";
            }
            Match procedure = Procedure.Match(sql);
            if (procedure.Success)
            {
                sql = PlProcedure(procedure);
            }
            Match function = TableFunction.Match(sql);
            if (function.Success)
            {
                // HANA's table function as an SQL function, its :parameter as parameter.
                string body = function.Groups[4].Value;
                sql = "CREATE FUNCTION " + function.Groups[1].Value + " (" + function.Groups[2].Value + ") RETURNS TABLE (" + function.Groups[3].Value
                    + ") LANGUAGE sql AS $sqlscript$" + Regex.Replace(body, @"(?<!:):(?="")", m => InLiteral(body, m.Index) ? m.Value : string.Empty) + "$sqlscript$";
            }
            // HANA's UPDATE "TAB" T0 SET .. FROM "TAB" T0, ..: the update of the alias that its FROM clause names.
            sql = UpdateTableAlias.Replace(sql, m => InLiteral(sql, m.Index)
                || !Regex.IsMatch(sql.Substring(m.Index + m.Length), @"\bFROM\b[^;]*\s" + Regex.Escape(m.Groups[2].Value) + @"\b", RegexOptions.IgnoreCase)
                ? m.Value : "UPDATE " + m.Groups[2].Value + " SET");
            if (UpdateOfAlias.IsMatch(sql))
            {
                sql = string.Join(";", SplitStatements(sql).Select(UpdateAlias));
            }
            if (SequenceValue.IsMatch(sql))
            {
                sql = SequenceValue.Replace(sql, m => InLiteral(sql, m.Index) ? m.Value
                    : m.Groups[2].Value.ToLowerInvariant() + "('" + m.Groups[1].Value.Replace("'", "''") + "')");
            }
            if (NationalLiteral.IsMatch(sql))
            {
                // A national literal N'..' (or n'..') as a plain literal, which (as in HANA) compares with a column of any type.
                sql = NationalLiteral.Replace(sql, m => InLiteral(sql, m.Index) ? m.Value : "'");
            }
            if (NationalTypes.IsMatch(sql))
            {
                sql = NationalTypes.Replace(sql, m => InLiteral(sql, m.Index) ? m.Value
                    : m.Value.Equals("NCLOB", StringComparison.OrdinalIgnoreCase) ? "TEXT" : m.Value.Substring(1));
            }
            if (sql.IndexOf("TOP", StringComparison.OrdinalIgnoreCase) < 0)
            {
                return sql;
            }
            while (true)
            {
                Match m = NextTop(sql);
                if (m == null)
                {
                    return sql;
                }
                int end = EndOfSelect(sql, m.Index + m.Length);
                string head = sql.Substring(0, m.Index) + "SELECT " + m.Groups[1].Value;
                string body = sql.Substring(m.Index + m.Length, end - (m.Index + m.Length));
                sql = head + body.TrimEnd() + " LIMIT " + m.Groups[2].Value + (end < sql.Length ? " " : string.Empty) + sql.Substring(end);
            }
        }

        private static readonly Regex Procedure = new Regex(@"^\s*CREATE\s+PROCEDURE\s+(.+?)\s*\((.*?)\)\s*LANGUAGE\s+SQLSCRIPT\s+AS\s+BEGIN\b(.*)\bEND\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static readonly Regex TableFunction = new Regex(@"^\s*CREATE\s+FUNCTION\s+(.+?)\s*\((.*?)\)\s*RETURNS\s+TABLE\s*\((.*?)\)\s*LANGUAGE\s+SQLSCRIPT\s+AS\s+BEGIN\s+RETURN\b(.*?);?\s*END\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static readonly Regex Declaration = new Regex(@"^\s*DECLARE\s+([^;]*;)", RegexOptions.IgnoreCase);

        private static readonly Regex ResultSet = new Regex(@"\bSELECT\s+([^;]*?)\s+AS\s+(""[^""]+"")\s+FROM\s+DUMMY\s*;\s*$", RegexOptions.IgnoreCase);

        private static readonly Regex ScriptWords = new Regex(@"(?<!:):(?=[""A-Za-z_])|\bEXEC\b|\bWHILE\b(?=.*?\bDO\b)|\bDO\b|\bEND\s+WHILE\b", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>HANA's procedure CREATE PROCEDURE name (params) LANGUAGE SQLSCRIPT AS BEGIN [DECLARE ..;] .. END as a PL/pgSQL
        /// procedure: its declarations before its BEGIN, :variable as variable, EXEC as EXECUTE, WHILE .. DO .. END WHILE as
        /// WHILE .. LOOP .. END LOOP, and its result set, a closing SELECT x AS "Name" FROM DUMMY, as its INOUT parameter "Name"
        /// (which CALL returns as its one row).</summary>
        private static string PlProcedure(Match procedure)
        {
            string parameters = procedure.Groups[2].Value, body = procedure.Groups[3].Value, declarations = string.Empty;
            for (Match d = Declaration.Match(body); d.Success; d = Declaration.Match(body))
            {
                declarations += " " + d.Groups[1].Value;
                body = body.Substring(d.Length);
            }
            Match result = ResultSet.Match(body);
            if (result.Success && !InLiteral(body, result.Index))
            {
                parameters += ", INOUT " + result.Groups[2].Value + " TEXT DEFAULT NULL";
                body = body.Substring(0, result.Index) + result.Groups[2].Value + " := " + result.Groups[1].Value + ";\n";
            }
            bool inWhile = false;
            body = ScriptWords.Replace(body, m =>
            {
                if (InLiteral(body, m.Index)) return m.Value;
                string word = m.Value.ToUpperInvariant();
                if (word == ":") return string.Empty;
                if (word == "EXEC") return "EXECUTE";
                if (word == "WHILE") { inWhile = true; return m.Value; }
                if (word == "DO" && inWhile) { inWhile = false; return "LOOP"; }
                return word == "DO" ? m.Value : "END LOOP";
            });
            return "CREATE PROCEDURE " + procedure.Groups[1].Value + " (" + parameters + ") LANGUAGE plpgsql AS $sqlscript$"
                + (declarations.Length > 0 ? " DECLARE" + declarations : string.Empty) + " BEGIN" + body + "END $sqlscript$";
        }

        private static readonly Regex UpdateTableAlias = new Regex(@"\bUPDATE\s+(""[^""]+""|[A-Za-z_][A-Za-z0-9_]*)\s+(?!SET\b)([A-Za-z_][A-Za-z0-9_]*)\s+SET\b", RegexOptions.IgnoreCase);

        private static readonly Regex UpdateOfAlias = new Regex(@"\bUPDATE\s+([A-Za-z_][A-Za-z0-9_]*|""[^""]+"")\s+SET\b", RegexOptions.IgnoreCase);

        private static readonly Regex Constant = new Regex(@"^(?:'(?:[^']|'')*'|-?\d+(?:\.\d+)?|NULL)$", RegexOptions.IgnoreCase);

        private static readonly Regex UpdateHead = new Regex(@"^(\s*)UPDATE\s+([A-Za-z_][A-Za-z0-9_]*|""[^""]+"")\s+SET\s", RegexOptions.IgnoreCase);

        /// <summary>UPDATE alias SET alias."A" = x .. FROM .. "TAB" alias .. [WHERE ..] as UPDATE "TAB" AS "upd_"
        /// SET "A" = "s_"."v0" .. FROM (SELECT alias.ctid AS "ctid_", x AS "v0" .. FROM .. [WHERE ..]) "s_"
        /// WHERE "upd_".ctid = "s_"."ctid_".</summary>
        private static string UpdateAlias(string statement)
        {
            Match head = UpdateHead.Match(statement);
            if (!head.Success)
            {
                return statement;
            }
            string alias = head.Groups[2].Value;
            int set = head.Index + head.Length;
            int from = TopLevel(statement, "FROM", set);
            if (from < 0)
            {
                return statement;
            }
            int where = TopLevel(statement, "WHERE", from);
            string fromClause = statement.Substring(from + 4, (where < 0 ? statement.Length : where) - from - 4);
            // The target is an alias that the FROM clause gives a table, or a table that the FROM
            // clause names again on its own.
            string tableName = null;
            foreach (Match m in new Regex("(\"[^\"]+\"|\\b(?!(?:ON|AND|OR|NOT|JOIN|WHERE|SELECT|BY|IN|IS|WHEN|THEN|ELSE|CASE)\\b)[A-Za-z_][A-Za-z0-9_]*)\\s+(?:AS\\s+)?" + Regex.Escape(alias) + "(?![A-Za-z0-9_])", RegexOptions.IgnoreCase).Matches(fromClause))
            {
                if (Depth(fromClause, m.Index) == 0 && !InLiteral(fromClause, m.Index))
                {
                    tableName = m.Groups[1].Value;
                    break;
                }
            }
            if (tableName == null)
            {
                foreach (Match m in new Regex("(?:^|,|\\bJOIN)\\s*" + Regex.Escape(alias) + "\\s*(?:,|$|\\b(?:INNER|LEFT|RIGHT|FULL|CROSS|JOIN)\\b)", RegexOptions.IgnoreCase).Matches(fromClause))
                {
                    if (Depth(fromClause, m.Index) == 0 && !InLiteral(fromClause, m.Index))
                    {
                        tableName = alias;
                        break;
                    }
                }
            }
            if (tableName == null)
            {
                return statement;
            }
            // The values are worked out by a SELECT over the FROM clause as written (there the target
            // stands once, so unqualified names read as they do in HANA) and set row by row (on ctid).
            var qualifier = new Regex("^\\s*" + Regex.Escape(alias) + "\\s*\\.\\s*", RegexOptions.IgnoreCase);
            List<string> assignments = SplitTopLevel(statement.Substring(set, from - set), ',');
            var columns = new List<string>();
            var values = new List<string>();
            for (int i = 0; i < assignments.Count; i++)
            {
                int equals = assignments[i].IndexOf('=');
                string column = qualifier.Replace(assignments[i].Substring(0, equals), string.Empty).Trim();
                string value = assignments[i].Substring(equals + 1).Trim();
                // A constant is set as it is (a quoted literal takes the column's type there).
                if (Constant.IsMatch(value))
                {
                    columns.Add(column + " = " + value);
                    continue;
                }
                columns.Add(column + " = \"s_\".\"v" + i + "\"");
                values.Add(value + " AS \"v" + i + "\"");
            }
            string select = "SELECT " + string.Join(", ", new[] { alias + ".ctid AS \"ctid_\"" }.Concat(values)) + " FROM" + fromClause
                + (where < 0 ? string.Empty : statement.Substring(where) + "\n");
            return head.Groups[1].Value + "UPDATE " + tableName + " AS \"upd_\" SET " + string.Join(", ", columns)
                + " FROM (" + select + ") \"s_\" WHERE \"upd_\".ctid = \"s_\".\"ctid_\"";
        }

        /// <summary>The statements of the text, split at the semicolons outside quotes and parentheses.</summary>
        private static List<string> SplitStatements(string sql)
        {
            return SplitTopLevel(sql, ';');
        }

        private static List<string> SplitTopLevel(string sql, char separator)
        {
            var parts = new List<string>();
            int start = 0;
            for (int i = 0; i < sql.Length; i++)
            {
                if (sql[i] == separator && Depth(sql, i) == 0 && !InLiteral(sql, i))
                {
                    parts.Add(sql.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(sql.Substring(start));
            return parts;
        }

        /// <summary>Where the keyword first stands after <paramref name="start"/> outside quotes and parentheses, or -1.</summary>
        private static int TopLevel(string sql, string keyword, int start)
        {
            foreach (Match m in new Regex("\\b" + keyword + "\\b", RegexOptions.IgnoreCase).Matches(sql, start))
            {
                if (Depth(sql, m.Index) == 0 && !InLiteral(sql, m.Index))
                {
                    return m.Index;
                }
            }
            return -1;
        }

        /// <summary>How deep in parentheses (outside quotes) the position lies.</summary>
        private static int Depth(string sql, int index)
        {
            int depth = 0;
            char quote = '\0';
            for (int i = 0; i < index; i++)
            {
                char c = sql[i];
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0';
                }
                else if (c == '\'' || c == '"')
                {
                    quote = c;
                }
                else if (c == '(')
                {
                    depth++;
                }
                else if (c == ')')
                {
                    depth--;
                }
            }
            return depth;
        }

        /// <summary>The first SELECT TOP outside quotes and comments.</summary>
        private static Match NextTop(string sql)
        {
            foreach (Match m in Top.Matches(sql))
            {
                if (!InLiteral(sql, m.Index))
                {
                    return m;
                }
            }
            return null;
        }

        private static bool InLiteral(string sql, int index)
        {
            char quote = '\0';
            for (int i = 0; i < index; i++)
            {
                char c = sql[i];
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0';
                }
                else if (c == '\'' || c == '"')
                {
                    quote = c;
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    int nl = sql.IndexOf('\n', i);
                    if (nl < 0 || nl >= index) return true;
                    i = nl;
                }
            }
            return quote != '\0';
        }

        /// <summary>Where the SELECT that starts before <paramref name="start"/> ends: the parenthesis
        /// that closes its subquery, a semicolon, or the end of the text.</summary>
        private static int EndOfSelect(string sql, int start)
        {
            int depth = 0;
            char quote = '\0';
            for (int i = start; i < sql.Length; i++)
            {
                char c = sql[i];
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0';
                    continue;
                }
                switch (c)
                {
                    case '\'':
                    case '"':
                        quote = c;
                        break;
                    case '(':
                        depth++;
                        break;
                    case ')':
                        if (depth == 0) return i;
                        depth--;
                        break;
                    case ';':
                        if (depth == 0) return i;
                        break;
                }
            }
            return sql.Length;
        }
    }
}
