// Stand-in for the ERP's DI API (SAPbobsCOM): the forms of the HANA dialect in the add-on's SQL
// that PostgreSQL has no function or view for. Recordset.DoQuery runs the SQL as written, but with
// SELECT TOP n moved to a LIMIT n at the end of its SELECT (statement or subquery), the types
// NVARCHAR/NCHAR/NCLOB (outside quotes) read as VARCHAR/CHAR/TEXT, a sequence's
// "NAME".NEXTVAL / CURRVAL as nextval('"NAME"') / currval('"NAME"'), and an anonymous SQLScript
// block DO BEGIN ... END as PostgreSQL's DO $$ BEGIN ... END $$ (its statements run as PL/pgSQL).
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace SAPbobsCOM
{
    internal static class Dialect
    {
        private static readonly Regex Top = new Regex(@"\bSELECT\s+(DISTINCT\s+)?TOP\s+(\d+)\s+", RegexOptions.IgnoreCase);

        private static readonly Regex NationalTypes = new Regex(@"\b(NVARCHAR|NCHAR|NCLOB)\b", RegexOptions.IgnoreCase);

        private static readonly Regex SequenceValue = new Regex("(\"[^\"]+\")\\.(NEXTVAL|CURRVAL)\\b", RegexOptions.IgnoreCase);

        private static readonly Regex Block = new Regex(@"^\s*DO\s+BEGIN\b(.*)\bEND\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        internal static string Translate(string sql)
        {
            Match block = Block.Match(sql);
            if (block.Success)
            {
                sql = "DO $sqlscript$ BEGIN" + block.Groups[1].Value + "END $sqlscript$";
            }
            if (SequenceValue.IsMatch(sql))
            {
                sql = SequenceValue.Replace(sql, m => InLiteral(sql, m.Index) ? m.Value
                    : m.Groups[2].Value.ToLowerInvariant() + "('" + m.Groups[1].Value.Replace("'", "''") + "')");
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
