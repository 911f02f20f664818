// Stand-in for the ERP's DI API (SAPbobsCOM): registration of user-defined objects (UDOs). Add
// records the UDO in OUDO, its child tables in UDO1 and its find columns in UDO2 (the client's
// system tables), where the general service and the add-on's queries read it; a UDO that keeps a
// log gets its log table (LogTables.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace SAPbobsCOM
{
    public partial class UserObjectsMD
    {
        private readonly Company company;

        internal UserObjectsMD(Company company)
        {
            this.company = company;
            ChildTables = new UserObjectMD_ChildTables();
            FindColumns = new UserObjectMD_FindColumns();
        }

        public string Code { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        /// <summary>The header table, without the leading @.</summary>
        public string TableName { get; set; } = string.Empty;
        public string LogTableName { get; set; } = string.Empty;
        public string ArchiveTableName { get; set; } = string.Empty;
        public BoUDOObjType ObjectType { get; set; } = BoUDOObjType.boud_MasterData;
        public BoYesNoEnum ManageSeries { get; set; } = BoYesNoEnum.tNO;
        public BoYesNoEnum CanDelete { get; set; } = BoYesNoEnum.tNO;
        public BoYesNoEnum CanClose { get; set; } = BoYesNoEnum.tNO;
        public BoYesNoEnum CanCancel { get; set; } = BoYesNoEnum.tNO;
        public BoYesNoEnum CanFind { get; set; } = BoYesNoEnum.tNO;
        public BoYesNoEnum CanYearTransfer { get; set; } = BoYesNoEnum.tNO;
        /// <summary>
        /// This flag is only stored in OUDO; adding the object creates no default form here,
        /// whereas the client generates one for a UDO that asks for it.
        /// </summary>
        public BoYesNoEnum CanCreateDefaultForm { get; set; } = BoYesNoEnum.tNO;
        public BoYesNoEnum CanLog { get; set; } = BoYesNoEnum.tNO;
        public BoYesNoEnum CanArchive { get; set; } = BoYesNoEnum.tNO;
        public UserObjectMD_ChildTables ChildTables { get; }
        public UserObjectMD_FindColumns FindColumns { get; }

        public bool GetByKey(string Code)
        {
            var rows = company.Step(f => Sql.Rows(f, "SELECT * FROM \"OUDO\" WHERE \"Code\" = @p0", Code));
            if (rows.Count == 0)
            {
                company.SetError(-2028, "No matching records found (user-defined object " + Code + ")");
                return false;
            }
            var r = rows[0];
            this.Code = Code;
            Name = Sql.Str(r["Name"]);
            TableName = Sql.Str(r["TableName"]);
            LogTableName = Sql.Str(r["LogTable"]);
            ArchiveTableName = Sql.Str(r["ArchvTable"]);
            ObjectType = Sql.Str(r["TYPE"]) == "3" ? BoUDOObjType.boud_Document : BoUDOObjType.boud_MasterData;
            ManageSeries = Sql.YesNo(r["MngSeries"]);
            CanDelete = Sql.YesNo(r["CanDelete"]);
            CanClose = Sql.YesNo(r["CanClose"]);
            CanCancel = Sql.YesNo(r["CanCancel"]);
            CanFind = Sql.YesNo(r["CanFind"]);
            CanYearTransfer = Sql.YesNo(r["CanYrTrnsf"]);
            CanCreateDefaultForm = Sql.YesNo(r["CanDefForm"]);
            CanLog = Sql.YesNo(r["CanLog"]);
            CanArchive = Sql.YesNo(r["CanArchive"]);
            ChildTables.Load(company.Step(f => Sql.Rows(f,
                "SELECT \"TableName\" FROM \"UDO1\" WHERE \"Code\" = @p0 ORDER BY \"SonNum\"", Code)));
            FindColumns.Load(company.Step(f => Sql.Rows(f,
                "SELECT \"ColAlias\" AS \"ColumnAlias\", \"ColumDesc\" AS \"ColumnDescription\" FROM \"UDO2\" WHERE \"Code\" = @p0 ORDER BY \"ColumnNum\"", Code)));
            return true;
        }

        private static readonly string[] Columns =
        {
            "Code", "Name", "TableName", "LogTable", "ArchvTable", "TYPE", "MngSeries", "CanDelete", "CanClose", "CanCancel", "CanFind",
            "CanYrTrnsf", "CanDefForm", "CanLog", "CanArchive",
        };

        private object[] Values()
        {
            return new object[]
            {
                Code, string.IsNullOrEmpty(Name) ? Code : Name, TableName, LogTableName ?? string.Empty, ArchiveTableName ?? string.Empty,
                ObjectType == BoUDOObjType.boud_Document ? "3" : "1", Sql.YesNo(ManageSeries), Sql.YesNo(CanDelete), Sql.YesNo(CanClose),
                Sql.YesNo(CanCancel), Sql.YesNo(CanFind), Sql.YesNo(CanYearTransfer), Sql.YesNo(CanCreateDefaultForm), Sql.YesNo(CanLog),
                Sql.YesNo(CanArchive),
            };
        }

        /// <summary>Records the UDO; its header and child tables must exist as user tables of the
        /// matching types.</summary>
        public int Add()
        {
            return company.Run(f =>
            {
                if (string.IsNullOrEmpty(Code) || string.IsNullOrEmpty(TableName))
                {
                    throw new DiException(-5002, "A user-defined object needs a code and a table");
                }
                if (f.Scalar("SELECT 1 FROM \"OUDO\" WHERE \"Code\" = @p0", Code) != null)
                {
                    throw new DiException(-2035, "This entry already exists in the following tables: UDO (OUDO) " + Code);
                }
                CheckTable(f, TableName, ObjectType == BoUDOObjType.boud_Document ? BoUTBTableType.bott_Document : BoUTBTableType.bott_MasterData);
                foreach (var t in ChildTableNames())
                {
                    CheckTable(f, t, ObjectType == BoUDOObjType.boud_Document ? BoUTBTableType.bott_DocumentLines : BoUTBTableType.bott_MasterDataLines);
                }
                f.Execute("INSERT INTO \"OUDO\" (" + string.Join(", ", Columns.Select(Sql.Q)) + ") VALUES ("
                    + string.Join(", ", Columns.Select((c, i) => "@p" + i)) + ")", Values());
                SaveLines(f);
                f.Execute("UPDATE \"OUTB\" SET \"UsedInObj\" = @p1 WHERE \"TableName\" = @p0", TableName, Code);
                if (ObjectType == BoUDOObjType.boud_Document)
                {
                    // A document object gets the numbering series "Primary", its default.
                    int series = DiRecord.NextKey(f, "NNM1", "Series");
                    f.Execute("INSERT INTO \"NNM1\" (\"Series\", \"SeriesName\", \"ObjectCode\") VALUES (@p0, 'Primary', @p1)", series, Code);
                    f.Execute("INSERT INTO \"ONNM\" (\"ObjectCode\", \"DfltSeries\") VALUES (@p0, @p1) ON CONFLICT DO NOTHING", Code, series);
                }
                SyncLog(f);
            });
        }

        private void SyncLog(NpgsqlCommandFactory f)
        {
            if (CanLog == BoYesNoEnum.tYES && !string.IsNullOrEmpty(LogTableName))
            {
                LogTables.Sync(f, TableName, LogTableName, ObjectType == BoUDOObjType.boud_Document ? "DocEntry" : "Code");
            }
        }

        private IEnumerable<string> ChildTableNames()
        {
            return ChildTables.Rows.Select(r => r.TryGetValue("TableName", out var t) ? t as string : null).Where(t => !string.IsNullOrEmpty(t));
        }

        private static void CheckTable(NpgsqlCommandFactory f, string table, BoUTBTableType type)
        {
            object t = f.Scalar("SELECT \"ObjectType\" FROM \"OUTB\" WHERE \"TableName\" = @p0", table);
            if (t == null)
            {
                throw new DiException(-2028, "User table not found: " + table);
            }
            if (Sql.Int(t) != (int)type)
            {
                throw new DiException(-5002, "User table " + table + " is not of type " + type);
            }
        }

        private void SaveLines(NpgsqlCommandFactory f)
        {
            f.Execute("DELETE FROM \"UDO1\" WHERE \"Code\" = @p0", Code);
            f.Execute("DELETE FROM \"UDO2\" WHERE \"Code\" = @p0", Code);
                        int son = 1;
            foreach (var r in ChildTables.Rows)
            {
                string table = r.TryGetValue("TableName", out var t) ? t as string : null;
                if (string.IsNullOrEmpty(table))
                {
                    continue;
                }
                f.Execute("INSERT INTO \"UDO1\" (\"Code\", \"SonNum\", \"TableName\", \"ObjName\") VALUES (@p0, @p1, @p2, @p2)", Code, son++, table);
            }
            int n = 1;
            foreach (var r in FindColumns.Rows)
            {
                string alias = r.TryGetValue("ColumnAlias", out var a) ? a as string : null;
                if (string.IsNullOrEmpty(alias))
                {
                    continue;
                }
                f.Execute("INSERT INTO \"UDO2\" (\"Code\", \"ColumnNum\", \"ColAlias\", \"ColumDesc\") VALUES (@p0, @p1, @p2, @p3)",
                    Code, n++, alias, r.TryGetValue("ColumnDescription", out var d) ? d as string ?? string.Empty : string.Empty);
            }
        }

        public int Update()
        {
            return company.Run(f =>
            {
                if (f.Scalar("SELECT 1 FROM \"OUDO\" WHERE \"Code\" = @p0", Code) == null)
                {
                    throw new DiException(-2028, "No matching records found (user-defined object " + Code + ")");
                }
                foreach (var t in ChildTableNames())
                {
                    CheckTable(f, t, ObjectType == BoUDOObjType.boud_Document ? BoUTBTableType.bott_DocumentLines : BoUTBTableType.bott_MasterDataLines);
                }
                var values = Values();
                f.Execute("UPDATE \"OUDO\" SET " + string.Join(", ", Columns.Skip(1).Select((c, i) => Sql.Q(c) + " = @p" + (i + 1)))
                    + " WHERE \"Code\" = @p0", values);
                SaveLines(f);
                SyncLog(f);
            });
        }

        public int Remove()
        {
            return company.Run(f =>
            {
                if (f.Scalar("SELECT 1 FROM \"OUDO\" WHERE \"Code\" = @p0", Code) == null)
                {
                    throw new DiException(-2028, "No matching records found (user-defined object " + Code + ")");
                }
                f.Execute("UPDATE \"OUTB\" SET \"UsedInObj\" = NULL WHERE \"UsedInObj\" = @p0", Code);
                f.Execute("DELETE FROM \"UDO1\" WHERE \"Code\" = @p0", Code);
                f.Execute("DELETE FROM \"UDO2\" WHERE \"Code\" = @p0", Code);
                                f.Execute("DELETE FROM \"OUDO\" WHERE \"Code\" = @p0", Code);
            });
        }
    }

    public partial class UserObjectMD_ChildTables : DiLines
    {
        /// <summary>The child table, without the leading @.</summary>
        public string TableName { get { return Get("TableName", string.Empty); } set { Set("TableName", value); } }
    }

    public partial class UserObjectMD_FindColumns : DiLines
    {
        public string ColumnAlias { get { return Get("ColumnAlias", string.Empty); } set { Set("ColumnAlias", value); } }
        public string ColumnDescription { get { return Get("ColumnDescription", string.Empty); } set { Set("ColumnDescription", value); } }
    }


}
