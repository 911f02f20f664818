// Stand-in for the ERP's DI API (SAPbobsCOM): the metadata objects for user tables, user fields
// (with valid values), user keys and user-defined objects (UDOs). Add creates the real table,
// column or index in PostgreSQL and records it in the client's system tables (OUTB, CUFD/UFD1,
// OUKD/UKD1, OUDO/UDO1/UDO2/UDO3), where GetByKey and the add-on's own queries find it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SAPbobsCOM
{
    /// <summary>
    /// Backs the metadata objects with PostgreSQL. The Sql helpers quote identifiers, map Y/N and
    /// nullable values, test whether a table or column exists, read rows into case-insensitive
    /// dictionaries, and drop and re-create a table's lower-case view around a column change. Each
    /// object's Add, Update and Remove runs as one Company.Run call and throws a DiException with
    /// an error code on bad or duplicate input, while GetByKey reads through Company.Step and
    /// reports a miss with SetError and false. UserFieldsMD and UserKeysMD keep the field or key ID
    /// that GetByKey or Add sets, and their Remove, and the field's Update, fail while it is still
    /// -1.
    /// </summary>
    internal static class Sql
    {
        internal static string Q(string identifier)
        {
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }

        internal static string YesNo(BoYesNoEnum v)
        {
            return v == BoYesNoEnum.tYES ? "Y" : "N";
        }

        internal static BoYesNoEnum YesNo(object v)
        {
            return (v as string) == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
        }

        internal static string Str(object v)
        {
            return v == null || v is DBNull ? string.Empty : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        internal static int Int(object v)
        {
            return v == null || v is DBNull ? 0 : Convert.ToInt32(v);
        }

        internal static bool TableExists(NpgsqlCommandFactory f, string table)
        {
            return f.Scalar("SELECT 1 FROM information_schema.tables WHERE table_schema = current_schema() AND table_name = @p0", table) != null;
        }

        internal static bool ColumnExists(NpgsqlCommandFactory f, string table, string column)
        {
            return f.Scalar("SELECT 1 FROM information_schema.columns WHERE table_schema = current_schema() AND table_name = @p0 AND column_name = @p1", table, column) != null;
        }

        /// <summary>Changes a table's columns; a lower-case view of the table (see schema.sql) is
        /// made again around the change, so that it shows the table's columns as they are.</summary>
        internal static void AlterColumns(NpgsqlCommandFactory f, string table, Action alter)
        {
            string view = table.ToLowerInvariant();
            bool hasView = view != table && f.Scalar("SELECT 1 FROM information_schema.views WHERE table_schema = current_schema() AND table_name = @p0", view) != null;
            if (hasView)
            {
                f.Execute("DROP VIEW " + Q(view));
            }
            alter();
            if (hasView)
            {
                f.Execute("CREATE VIEW " + Q(view) + " AS SELECT * FROM " + Q(table));
            }
        }

        internal static List<Dictionary<string, object>> Rows(NpgsqlCommandFactory f, string sql, params object[] values)
        {
            var list = new List<Dictionary<string, object>>();
            using (var cmd = f.Create(sql, values))
            using (var r = cmd.ExecuteReader())
            {
                while (r.Read())
                {
                    var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < r.FieldCount; i++)
                    {
                        row[r.GetName(i)] = r.IsDBNull(i) ? null : r.GetValue(i);
                    }
                    list.Add(row);
                }
            }
            return list;
        }
    }

    public partial class UserTablesMD
    {
        private readonly Company company;
        private bool loaded;

        internal UserTablesMD(Company company)
        {
            this.company = company;
        }

        public string TableName { get; set; } = string.Empty;
        public string TableDescription { get; set; } = string.Empty;
        public BoUTBTableType TableType { get; set; } = BoUTBTableType.bott_NoObject;

        public bool GetByKey(string TableName)
        {
            var rows = company.Step(f => Sql.Rows(f, "SELECT * FROM \"OUTB\" WHERE \"TableName\" = @p0", TableName));
            if (rows.Count == 0)
            {
                company.SetError(-2028, "No matching records found (user table " + TableName + ")");
                return false;
            }
            this.TableName = Sql.Str(rows[0]["TableName"]);
            TableDescription = Sql.Str(rows[0]["Descr"]);
            TableType = (BoUTBTableType)Sql.Int(rows[0]["ObjectType"]);
            loaded = true;
            return true;
        }

        /// <summary>Creates "@TableName" with the ERP's standard columns of its table type.</summary>
        public int Add()
        {
            return company.Run(f =>
            {
                if (string.IsNullOrEmpty(TableName) || TableName.Length > 19 || TableName.StartsWith("@"))
                {
                    throw new DiException(-5002, "Invalid user table name: " + TableName);
                }
                if (f.Scalar("SELECT 1 FROM \"OUTB\" WHERE \"TableName\" = @p0", TableName) != null)
                {
                    throw new DiException(-2035, "This entry already exists in the following tables: User Tables (OUTB) " + TableName);
                }
                string table = Sql.Q("@" + TableName);
                if (TableType == BoUTBTableType.bott_NoObjectAutoIncrement || TableType == BoUTBTableType.bott_MasterData)
                {
                    // The codes of an auto-increment table, the DocEntry of a master data table, come
                    // from the table's sequence "@NAME_S", also for rows that SQL inserts.
                    f.Execute("CREATE SEQUENCE IF NOT EXISTS " + Sql.Q("@" + TableName + "_S"));
                }
                if (!Sql.TableExists(f, "@" + TableName))
                {
                    f.Execute("CREATE TABLE " + table + " (" + StandardColumns(TableType, TableName) + ")");
                }
                f.Execute("INSERT INTO \"OUTB\" (\"TableName\", \"Descr\", \"ObjectType\") VALUES (@p0, @p1, @p2)",
                    TableName, TableDescription ?? string.Empty, (int)TableType);
            });
        }

        internal static string StandardColumns(BoUTBTableType type, string tableName)
        {
            const string log = "\"Object\" varchar(50), \"LogInst\" integer";
            const string stamps = "\"UserSign\" integer, \"Transfered\" char(1) DEFAULT 'N', \"CreateDate\" timestamp, \"CreateTime\" smallint, \"UpdateDate\" timestamp, \"UpdateTime\" smallint, \"DataSource\" char(1)";
            switch (type)
            {
                case BoUTBTableType.bott_MasterData:
                    return "\"Code\" varchar(50) NOT NULL PRIMARY KEY, \"Name\" varchar(100), \"DocEntry\" integer NOT NULL DEFAULT nextval('" + Sql.Q("@" + tableName + "_S").Replace("'", "''") + "'), \"Canceled\" char(1) DEFAULT 'N', "
                        + log + ", " + stamps;
                case BoUTBTableType.bott_MasterDataLines:
                    return "\"Code\" varchar(50) NOT NULL, \"LineId\" integer NOT NULL, " + log + ", PRIMARY KEY (\"Code\", \"LineId\")";
                case BoUTBTableType.bott_Document:
                    return "\"DocEntry\" integer NOT NULL PRIMARY KEY, \"DocNum\" integer, \"Period\" integer, \"Instance\" smallint, \"Series\" integer, "
                        + "\"Handwrtten\" char(1) DEFAULT 'N', \"Canceled\" char(1) DEFAULT 'N', " + log + ", " + stamps
                        + ", \"Status\" char(1) DEFAULT 'O', \"RequestStatus\" char(1), \"Creator\" varchar(8), \"Remark\" text";
                case BoUTBTableType.bott_DocumentLines:
                    return "\"DocEntry\" integer NOT NULL, \"LineId\" integer NOT NULL, \"VisOrder\" integer, " + log + ", PRIMARY KEY (\"DocEntry\", \"LineId\")";
                case BoUTBTableType.bott_NoObjectAutoIncrement:
                    return "\"Code\" varchar(50) NOT NULL PRIMARY KEY DEFAULT CAST(nextval('" + Sql.Q("@" + tableName + "_S").Replace("'", "''") + "') AS varchar(50)), \"Name\" varchar(100)";
                default:
                    return "\"Code\" varchar(50) NOT NULL PRIMARY KEY, \"Name\" varchar(100)";
            }
        }

        public int Update()
        {
            return company.Run(f =>
            {
                if (f.Execute("UPDATE \"OUTB\" SET \"Descr\" = @p1 WHERE \"TableName\" = @p0",
                    TableName, TableDescription ?? string.Empty) == 0)
                {
                    throw new DiException(-2028, "No matching records found (user table " + TableName + ")");
                }
            });
        }

        /// <summary>Drops the table and its user fields, keys and valid values.</summary>
        public int Remove()
        {
            return company.Run(f =>
            {
                if (f.Scalar("SELECT 1 FROM \"OUTB\" WHERE \"TableName\" = @p0", TableName) == null)
                {
                    throw new DiException(-2028, "No matching records found (user table " + TableName + ")");
                }
                f.Execute("DROP TABLE IF EXISTS " + Sql.Q("@" + TableName));
                f.Execute("DROP SEQUENCE IF EXISTS " + Sql.Q("@" + TableName + "_S"));
                f.Execute("DELETE FROM \"UFD1\" WHERE \"TableID\" = @p0", "@" + TableName);
                f.Execute("DELETE FROM \"CUFD\" WHERE \"TableID\" = @p0", "@" + TableName);
                f.Execute("DELETE FROM \"UKD1\" WHERE \"TableName\" = @p0", "@" + TableName);
                f.Execute("DELETE FROM \"OUKD\" WHERE \"TableName\" = @p0", "@" + TableName);
                f.Execute("DELETE FROM \"OUTB\" WHERE \"TableName\" = @p0", TableName);
            });
        }
    }

    public partial class UserFieldsMD
    {
        private readonly Company company;
        private int fieldId = -1;

        internal UserFieldsMD(Company company)
        {
            this.company = company;
            ValidValues = new ValidValuesMD();
        }

        /// <summary>"@NAME" for a user table, the plain name (OITM, OADP ...) for a client table.</summary>
        public string TableName { get; set; } = string.Empty;
        /// <summary>Without the U_ prefix.</summary>
        public string Name { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public BoFieldTypes Type { get; set; } = BoFieldTypes.db_Alpha;
        public BoFldSubTypes SubType { get; set; } = BoFldSubTypes.st_None;
        public int EditSize { get; set; } = 10;
        public int Size { get { return EditSize; } set { EditSize = value; } }
        public string DefaultValue { get; set; } = string.Empty;
        public string LinkedTable { get; set; } = string.Empty;
        public ValidValuesMD ValidValues { get; }

        public int FieldID
        {
            get { return fieldId; }
        }

        public bool GetByKey(string TableName, int FieldID)
        {
            var rows = company.Step(f => Sql.Rows(f, "SELECT * FROM \"CUFD\" WHERE \"TableID\" = @p0 AND \"FieldID\" = @p1", TableName, FieldID));
            if (rows.Count == 0)
            {
                company.SetError(-2028, "No matching records found (user field " + TableName + "." + FieldID + ")");
                return false;
            }
            var r = rows[0];
            this.TableName = TableName;
            fieldId = FieldID;
            Name = Sql.Str(r["AliasID"]);
            Description = Sql.Str(r["Descr"]);
            string typeId = Sql.Str(r["TypeID"]);
            string editType = Sql.Str(r["EditType"]).Trim();
            SubType = SubTypeOf(editType);
            Type = typeId == "M" ? BoFieldTypes.db_Memo
                : typeId == "N" ? (SubType == BoFldSubTypes.st_Time ? BoFieldTypes.db_Date : BoFieldTypes.db_Numeric)
                : typeId == "D" ? BoFieldTypes.db_Date
                : typeId == "B" ? BoFieldTypes.db_Float
                : BoFieldTypes.db_Alpha;
            EditSize = Sql.Int(r["EditSize"]);
            DefaultValue = Sql.Str(r["Dflt"]);
            LinkedTable = Sql.Str(r["RTable"]);
            ValidValues.Load(company.Step(f => Sql.Rows(f,
                "SELECT \"FldValue\" AS \"Value\", \"Descr\" AS \"Description\" FROM \"UFD1\" WHERE \"TableID\" = @p0 AND \"FieldID\" = @p1 ORDER BY \"IndexID\"",
                TableName, FieldID)));
            return true;
        }

        private static readonly Dictionary<BoFldSubTypes, string> SubTypeCodes = new Dictionary<BoFldSubTypes, string>
        {
            { BoFldSubTypes.st_None, "" }, { BoFldSubTypes.st_Address, "?" }, { BoFldSubTypes.st_Phone, "#" },
            { BoFldSubTypes.st_Time, "T" }, { BoFldSubTypes.st_Rate, "R" }, { BoFldSubTypes.st_Sum, "S" },
            { BoFldSubTypes.st_Price, "P" }, { BoFldSubTypes.st_Quantity, "Q" }, { BoFldSubTypes.st_Percentage, "%" },
            { BoFldSubTypes.st_Measurement, "M" }, { BoFldSubTypes.st_Link, "B" }, { BoFldSubTypes.st_Image, "I" },
        };

        private static BoFldSubTypes SubTypeOf(string code)
        {
            foreach (var p in SubTypeCodes)
            {
                if (p.Value == code)
                {
                    return p.Key;
                }
            }
            return BoFldSubTypes.st_None;
        }

        /// <summary>TypeID as the client records it: A alpha, M memo, N numeric (and time), D date,
        /// B float.</summary>
        private string TypeId()
        {
            switch (Type)
            {
                case BoFieldTypes.db_Memo: return "M";
                case BoFieldTypes.db_Numeric: return "N";
                case BoFieldTypes.db_Date: return SubType == BoFldSubTypes.st_Time ? "N" : "D";
                case BoFieldTypes.db_Float: return "B";
                default: return "A";
            }
        }

        private string ColumnType()
        {
            switch (Type)
            {
                case BoFieldTypes.db_Memo: return "text";
                case BoFieldTypes.db_Numeric: return EditSize > 0 && EditSize <= 9 ? "integer" : "bigint";
                case BoFieldTypes.db_Date: return SubType == BoFldSubTypes.st_Time ? "integer" : "timestamp";
                case BoFieldTypes.db_Float: return "numeric(21,6)";
                default: return "varchar(" + (EditSize > 0 ? EditSize : 10) + ")";
            }
        }

        private string DefaultLiteral(NpgsqlCommandFactory f)
        {
            if (string.IsNullOrEmpty(DefaultValue))
            {
                return null;
            }
            // The default is a constant; it is checked by casting it as a parameter, then written
            // as a quoted literal.
            f.Scalar("SELECT CAST(@p0 AS " + ColumnType() + ")", DefaultValue);
            return "'" + DefaultValue.Replace("'", "''") + "'";
        }

        private string PhysicalTable()
        {
            return TableName;
        }

        /// <summary>The other tables that get a document's user field: a field of the client's sample
        /// tables ORDR (document header) and RDR1 (document rows) belongs to every document's header or
        /// rows table; one of another document table to the draft table (ODRF, DRF1); else none.</summary>
        private static IEnumerable<string> SharingTables(string table)
        {
            var headers = DocumentTables.Header.Values.Distinct().ToList();
            if (table == "ORDR" || table == "RDR1")
            {
                return headers.Select(h => table == "ORDR" ? h : DocumentTables.Lines(h)).Where(t => t != table);
            }
            foreach (var header in headers.Where(h => h != "ODRF"))
            {
                if (table == header)
                {
                    return new[] { "ODRF" };
                }
                if (table == DocumentTables.Lines(header))
                {
                    return new[] { "DRF1" };
                }
            }
            return new string[0];
        }

        /// <summary>Adds the column "U_Name" to the table and records the field and its valid values.</summary>
        public int Add()
        {
            return company.Run(f =>
            {
                if (string.IsNullOrEmpty(Name) || Name.Length > 50 || string.IsNullOrEmpty(TableName))
                {
                    throw new DiException(-5002, "Invalid user field: " + TableName + "." + Name);
                }
                if (!Sql.TableExists(f, PhysicalTable()))
                {
                    throw new DiException(-2028, "Table not found: " + TableName);
                }
                if (f.Scalar("SELECT 1 FROM \"CUFD\" WHERE \"TableID\" = @p0 AND \"AliasID\" = @p1", TableName, Name) != null)
                {
                    throw new DiException(-2035, "This entry already exists in the following tables: User Fields (CUFD) " + TableName + ".U_" + Name);
                }
                string column = Sql.Q("U_" + Name);
                string dflt = DefaultLiteral(f);
                if (!Sql.ColumnExists(f, PhysicalTable(), "U_" + Name))
                {
                    Sql.AlterColumns(f, PhysicalTable(), () => f.Execute("ALTER TABLE " + Sql.Q(PhysicalTable()) + " ADD COLUMN " + column + " " + ColumnType()
                        + (dflt != null ? " DEFAULT " + dflt : string.Empty)));
                }
                foreach (string other in SharingTables(TableName).Where(t => !Sql.ColumnExists(f, t, "U_" + Name)))
                {
                    Sql.AlterColumns(f, other, () => f.Execute("ALTER TABLE " + Sql.Q(other) + " ADD COLUMN " + column + " " + ColumnType()
                        + (dflt != null ? " DEFAULT " + dflt : string.Empty)));
                }
                LogTables.SyncFor(f, TableName);
                int id = Sql.Int(f.Scalar("SELECT COALESCE(MAX(\"FieldID\") + 1, 0) FROM \"CUFD\" WHERE \"TableID\" = @p0", TableName));
                f.Execute("INSERT INTO \"CUFD\" (\"TableID\", \"FieldID\", \"AliasID\", \"Descr\", \"TypeID\", \"EditType\", \"SizeID\", \"EditSize\", \"Dflt\", \"RTable\") "
                    + "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p6, @p7, @p8)",
                    TableName, id, Name, Description ?? string.Empty, TypeId(), SubTypeCodes[SubType], EditSize, DefaultValue ?? string.Empty,
                    LinkedTable ?? string.Empty);
                SaveValidValues(f, id);
                fieldId = id;
            });
        }

        private void SaveValidValues(NpgsqlCommandFactory f, int id)
        {
            f.Execute("DELETE FROM \"UFD1\" WHERE \"TableID\" = @p0 AND \"FieldID\" = @p1", TableName, id);
            int index = 0;
            foreach (var row in ValidValues.Rows)
            {
                object value;
                row.TryGetValue("Value", out value);
                if (string.IsNullOrEmpty(value as string))
                {
                    continue;
                }
                object descr;
                row.TryGetValue("Description", out descr);
                f.Execute("INSERT INTO \"UFD1\" (\"TableID\", \"FieldID\", \"IndexID\", \"FldValue\", \"Descr\") VALUES (@p0, @p1, @p2, @p3, @p4)",
                    TableName, id, index++, value, descr as string ?? string.Empty);
            }
        }

        /// <summary>Writes back description, size, default, mandatory and valid values.</summary>
        public int Update()
        {
            return company.Run(f =>
            {
                if (fieldId < 0 || f.Scalar("SELECT 1 FROM \"CUFD\" WHERE \"TableID\" = @p0 AND \"FieldID\" = @p1", TableName, fieldId) == null)
                {
                    throw new DiException(-2028, "No matching records found (user field " + TableName + ".U_" + Name + ")");
                }
                string table = Sql.Q(PhysicalTable());
                string column = Sql.Q("U_" + Name);
                if (Type == BoFieldTypes.db_Alpha)
                {
                    Sql.AlterColumns(f, PhysicalTable(), () => f.Execute("ALTER TABLE " + table + " ALTER COLUMN " + column + " TYPE " + ColumnType()));
                }
                string dflt = DefaultLiteral(f);
                f.Execute("ALTER TABLE " + table + " ALTER COLUMN " + column + (dflt != null ? " SET DEFAULT " + dflt : " DROP DEFAULT"));
                f.Execute("UPDATE \"CUFD\" SET \"Descr\" = @p2, \"EditSize\" = @p3, \"SizeID\" = @p3, \"Dflt\" = @p4, \"RTable\" = @p5 "
                    + "WHERE \"TableID\" = @p0 AND \"FieldID\" = @p1",
                    TableName, fieldId, Description ?? string.Empty, EditSize, DefaultValue ?? string.Empty, LinkedTable ?? string.Empty);
                SaveValidValues(f, fieldId);
            });
        }

        /// <summary>Drops the column and its records.</summary>
        public int Remove()
        {
            return company.Run(f =>
            {
                if (fieldId < 0 || f.Scalar("SELECT 1 FROM \"CUFD\" WHERE \"TableID\" = @p0 AND \"FieldID\" = @p1", TableName, fieldId) == null)
                {
                    throw new DiException(-2028, "No matching records found (user field " + TableName + ".U_" + Name + ")");
                }
                Sql.AlterColumns(f, PhysicalTable(), () => f.Execute("ALTER TABLE " + Sql.Q(PhysicalTable()) + " DROP COLUMN IF EXISTS " + Sql.Q("U_" + Name)));
                f.Execute("DELETE FROM \"UFD1\" WHERE \"TableID\" = @p0 AND \"FieldID\" = @p1", TableName, fieldId);
                f.Execute("DELETE FROM \"CUFD\" WHERE \"TableID\" = @p0 AND \"FieldID\" = @p1", TableName, fieldId);
                fieldId = -1;
            });
        }
    }

    /// <summary>The valid values of a user field.</summary>
    public partial class ValidValuesMD : DiLines
    {
        public string Value { get { return Get("Value", string.Empty); } set { Set("Value", value); } }
        public string Description { get { return Get("Description", string.Empty); } set { Set("Description", value); } }
    }

    public partial class UserKeysMD
    {
        private readonly Company company;
        private int keyId = -1;

        internal UserKeysMD(Company company)
        {
            this.company = company;
            Elements = new UserKeysMD_Elements();
        }

        /// <summary>The user table's name, with or without the leading @.</summary>
        public string TableName { get; set; } = string.Empty;
        public string KeyName { get; set; } = string.Empty;
        public BoYesNoEnum Unique { get; set; } = BoYesNoEnum.tNO;
        public UserKeysMD_Elements Elements { get; }

        private string Table()
        {
            return TableName.StartsWith("@") ? TableName : "@" + TableName;
        }

        public bool GetByKey(string TableName, int KeyID)
        {
            this.TableName = TableName;
            var rows = company.Step(f => Sql.Rows(f, "SELECT * FROM \"OUKD\" WHERE \"TableName\" = @p0 AND \"KeyId\" = @p1", Table(), KeyID));
            if (rows.Count == 0)
            {
                company.SetError(-2028, "No matching records found (user key " + TableName + "." + KeyID + ")");
                return false;
            }
            keyId = KeyID;
            KeyName = Sql.Str(rows[0]["KeyName"]);
            Unique = Sql.YesNo(rows[0]["UniqueKey"]);
            Elements.Load(company.Step(f => Sql.Rows(f,
                "SELECT \"ColAlias\" AS \"ColumnAlias\" FROM \"UKD1\" WHERE \"TableName\" = @p0 AND \"KeyId\" = @p1 ORDER BY \"ColumnNo\"", Table(), KeyID)));
            return true;
        }

        /// <summary>Creates the (unique) index over the U_ columns named by the elements.</summary>
        public int Add()
        {
            return company.Run(f =>
            {
                var columns = Elements.Rows.Select(r => r.TryGetValue("ColumnAlias", out var c) ? c as string : null)
                    .Where(c => !string.IsNullOrEmpty(c)).ToList();
                if (string.IsNullOrEmpty(KeyName) || columns.Count == 0)
                {
                    throw new DiException(-5002, "A user key needs a name and at least one column");
                }
                if (!Sql.TableExists(f, Table()))
                {
                    throw new DiException(-2028, "Table not found: " + Table());
                }
                if (f.Scalar("SELECT 1 FROM \"OUKD\" WHERE \"TableName\" = @p0 AND \"KeyName\" = @p1", Table(), KeyName) != null)
                {
                    throw new DiException(-2035, "This entry already exists in the following tables: User Keys (OUKD) " + Table() + "." + KeyName);
                }
                var physical = columns.Select(c => Sql.Q(c.StartsWith("U_") || !Sql.ColumnExists(f, Table(), "U_" + c) ? c : "U_" + c));
                int id = Sql.Int(f.Scalar("SELECT COALESCE(MAX(\"KeyId\") + 1, 1) FROM \"OUKD\" WHERE \"TableName\" = @p0", Table()));
                string index = (Table() + "_" + KeyName);
                f.Execute("CREATE " + (Unique == BoYesNoEnum.tYES ? "UNIQUE " : string.Empty) + "INDEX " + Sql.Q(index.Length > 63 ? index.Substring(0, 63) : index)
                    + " ON " + Sql.Q(Table()) + " (" + string.Join(", ", physical) + ")");
                f.Execute("INSERT INTO \"OUKD\" (\"TableName\", \"KeyId\", \"KeyName\", \"UniqueKey\") VALUES (@p0, @p1, @p2, @p3)",
                    Table(), id, KeyName, Sql.YesNo(Unique));
                int no = 0;
                foreach (var c in columns)
                {
                    f.Execute("INSERT INTO \"UKD1\" (\"TableName\", \"KeyId\", \"ColumnNo\", \"ColAlias\") VALUES (@p0, @p1, @p2, @p3)", Table(), id, no++, c);
                }
                keyId = id;
            });
        }

        public int Remove()
        {
            return company.Run(f =>
            {
                string name = Sql.Str(f.Scalar("SELECT \"KeyName\" FROM \"OUKD\" WHERE \"TableName\" = @p0 AND \"KeyId\" = @p1", Table(), keyId));
                if (name.Length == 0)
                {
                    throw new DiException(-2028, "No matching records found (user key " + Table() + "." + keyId + ")");
                }
                string index = Table() + "_" + name;
                f.Execute("DROP INDEX IF EXISTS " + Sql.Q(index.Length > 63 ? index.Substring(0, 63) : index));
                f.Execute("DELETE FROM \"UKD1\" WHERE \"TableName\" = @p0 AND \"KeyId\" = @p1", Table(), keyId);
                f.Execute("DELETE FROM \"OUKD\" WHERE \"TableName\" = @p0 AND \"KeyId\" = @p1", Table(), keyId);
                keyId = -1;
            });
        }
    }

    public partial class UserKeysMD_Elements : DiLines
    {
        /// <summary>The field's name, as given to UserFieldsMD (without U_) or with U_.</summary>
        public string ColumnAlias { get { return Get("ColumnAlias", string.Empty); } set { Set("ColumnAlias", value); } }
    }
}
