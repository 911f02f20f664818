// Stand-in for the ERP's DI API (SAPbobsCOM): the log table of a UDO that keeps a log (CanLog with a
// LogTableName). The table "@LOGNAME" has the columns of the UDO's header table; each change of a
// record through the UDO's general service (add, update, close, cancel) writes the header row as it
// then is, numbered by LogInst (1 for the add, then one more for each change); the header row's
// LogInst holds the number of its latest instance.
using System.Collections.Generic;
using System.Linq;
using Npgsql;

namespace SAPbobsCOM
{
    internal static class LogTables
    {
        /// <summary>Makes the log table, or adds to it the header table's columns it lacks.</summary>
        internal static void Sync(NpgsqlCommandFactory f, string headerTable, string logTable, string keyColumn)
        {
            string header = "@" + headerTable.TrimStart('@');
            string log = "@" + logTable.TrimStart('@');
            if (!Sql.TableExists(f, header))
            {
                return;
            }
            if (!Sql.TableExists(f, log))
            {
                f.Execute("CREATE TABLE " + Sql.Q(log) + " (LIKE " + Sql.Q(header) + ")");
                f.Execute("ALTER TABLE " + Sql.Q(log) + " ADD PRIMARY KEY (" + Sql.Q(keyColumn) + ", \"LogInst\")");
                return;
            }
            var present = new HashSet<string>(Columns(f, log).Select(c => c.Key));
            foreach (var column in Columns(f, header).Where(c => !present.Contains(c.Key)))
            {
                Sql.AlterColumns(f, log, () => f.Execute("ALTER TABLE " + Sql.Q(log) + " ADD COLUMN " + Sql.Q(column.Key) + " " + column.Value));
            }
        }

        /// <summary>For a user field added to a UDO's header table: the same column in its log table.</summary>
        internal static void SyncFor(NpgsqlCommandFactory f, string headerTable)
        {
            foreach (var r in Sql.Rows(f, "SELECT \"LogTable\", \"TYPE\" FROM \"OUDO\" WHERE \"TableName\" = @p0 AND \"CanLog\" = 'Y' AND \"LogTable\" <> ''",
                headerTable.TrimStart('@')))
            {
                Sync(f, headerTable, Sql.Str(r["LogTable"]), Sql.Str(r["TYPE"]) == "3" ? "DocEntry" : "Code");
            }
        }

        /// <summary>Writes the record's row as it now is as its next instance, if the UDO keeps a log.</summary>
        internal static void Write(NpgsqlCommandFactory f, UdoInfo udo, object key)
        {
            string logTable;
            if (!udo.Flags.TryGetValue("CanLog", out var canLog) || canLog != "Y"
                || !udo.Flags.TryGetValue("LogTable", out logTable) || string.IsNullOrEmpty(logTable))
            {
                return;
            }
            Sync(f, udo.Table, logTable, udo.Key);
            string header = Sql.Q("@" + udo.Table);
            string log = Sql.Q("@" + logTable.TrimStart('@'));
            f.Execute("UPDATE " + header + " SET \"LogInst\" = (SELECT COALESCE(MAX(\"LogInst\"), 0) + 1 FROM " + log + " WHERE " + Sql.Q(udo.Key) + " = @p0) WHERE "
                + Sql.Q(udo.Key) + " = @p0", key);
            string columns = string.Join(", ", Columns(f, "@" + udo.Table).Select(c => Sql.Q(c.Key)));
            f.Execute("INSERT INTO " + log + " (" + columns + ") SELECT " + columns + " FROM " + header
                + " WHERE " + Sql.Q(udo.Key) + " = @p0", key);
        }

        private static List<KeyValuePair<string, string>> Columns(NpgsqlCommandFactory f, string table)
        {
            return Sql.Rows(f, "SELECT a.attname AS name, format_type(a.atttypid, a.atttypmod) AS type FROM pg_attribute a "
                + "WHERE a.attrelid = to_regclass(@p0) AND a.attnum > 0 AND NOT a.attisdropped ORDER BY a.attnum", Sql.Q(table))
                .Select(r => new KeyValuePair<string, string>(Sql.Str(r["name"]), Sql.Str(r["type"]))).ToList();
        }
    }
}
