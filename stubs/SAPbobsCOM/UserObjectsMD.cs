// Stand-in for the ERP's DI API (SAPbobsCOM): registration of user-defined objects (UDOs). Add
// records the UDO in OUDO, its child tables in UDO1, find columns in UDO2 and form columns in
// UDO3 (the client's system tables), where the general service and the add-on's queries read it.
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
            FormColumns = new UserObjectMD_FormColumns();
            EnhancedFormColumns = new UserObjectMD_EnhancedFormColumns();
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
        public BoYesNoEnum CanCreateDefaultForm { get; set; } = BoYesNoEnum.tNO;
        public BoYesNoEnum CanLog { get; set; } = BoYesNoEnum.tNO;
        public BoYesNoEnum CanArchive { get; set; } = BoYesNoEnum.tNO;
        public BoYesNoEnum CanApprove { get; set; } = BoYesNoEnum.tNO;
        public BoYesNoEnum OverwriteDllfile { get; set; } = BoYesNoEnum.tNO;
        public BoYesNoEnum UseUniqueFormType { get; set; } = BoYesNoEnum.tNO;
        public BoYesNoEnum EnableEnhancedForm { get; set; } = BoYesNoEnum.tNO;
        public BoYesNoEnum RebuildEnhancedForm { get; set; } = BoYesNoEnum.tNO;
        public BoYesNoEnum MenuItem { get; set; } = BoYesNoEnum.tNO;
        public string ExtensionName { get; set; } = string.Empty;
        public string FormSRF { get; set; } = string.Empty;
        public string MenuCaption { get; set; } = string.Empty;
        public int FatherMenuID { get; set; }
        public int Position { get; set; }
        public string MenuUID { get; set; } = string.Empty;
        public UserObjectMD_ChildTables ChildTables { get; }
        public UserObjectMD_FindColumns FindColumns { get; }
        public UserObjectMD_FormColumns FormColumns { get; }
        public UserObjectMD_EnhancedFormColumns EnhancedFormColumns { get; }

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
            CanApprove = Sql.YesNo(r["CanApprov"]);
            OverwriteDllfile = Sql.YesNo(r["OvrWrtDll"]);
            UseUniqueFormType = Sql.YesNo(r["UseUniqueK"]);
            EnableEnhancedForm = Sql.YesNo(r["NewForm"]);
            MenuItem = Sql.YesNo(r["MenuItem"]);
            ExtensionName = Sql.Str(r["ExtName"]);
            MenuCaption = Sql.Str(r["MenuCapt"]);
            FatherMenuID = Sql.Int(r["FatherMenu"]);
            Position = Sql.Int(r["Position"]);
            MenuUID = Sql.Str(r["MenuUid"]);
            ChildTables.Load(company.Step(f => Sql.Rows(f,
                "SELECT \"TableName\", \"ObjName\" AS \"ObjectName\", \"LogName\" AS \"LogTableName\" FROM \"UDO1\" WHERE \"Code\" = @p0 ORDER BY \"SonNum\"", Code)));
            FindColumns.Load(company.Step(f => Sql.Rows(f,
                "SELECT \"ColAlias\" AS \"ColumnAlias\", \"ColumDesc\" AS \"ColumnDescription\" FROM \"UDO2\" WHERE \"Code\" = @p0 ORDER BY \"ColumnNum\"", Code)));
            FormColumns.Load(company.Step(f => Sql.Rows(f,
                "SELECT \"ColAlias\" AS \"FormColumnAlias\", \"ColumDesc\" AS \"FormColumnDescription\", \"Editable\", \"SonNum\" AS \"SonNumber\" FROM \"UDO3\" WHERE \"Code\" = @p0 ORDER BY \"ColumnNum\"", Code)));
            return true;
        }

        private static readonly string[] Columns =
        {
            "Code", "Name", "TableName", "LogTable", "ArchvTable", "TYPE", "MngSeries", "CanDelete", "CanClose", "CanCancel", "CanFind",
            "CanYrTrnsf", "CanDefForm", "CanLog", "CanArchive", "CanApprov", "OvrWrtDll", "UseUniqueK", "NewForm", "MenuItem", "ExtName",
            "MenuCapt", "FatherMenu", "Position", "MenuUid",
        };

        private object[] Values()
        {
            return new object[]
            {
                Code, string.IsNullOrEmpty(Name) ? Code : Name, TableName, LogTableName ?? string.Empty, ArchiveTableName ?? string.Empty,
                ObjectType == BoUDOObjType.boud_Document ? "3" : "1", Sql.YesNo(ManageSeries), Sql.YesNo(CanDelete), Sql.YesNo(CanClose),
                Sql.YesNo(CanCancel), Sql.YesNo(CanFind), Sql.YesNo(CanYearTransfer), Sql.YesNo(CanCreateDefaultForm), Sql.YesNo(CanLog),
                Sql.YesNo(CanArchive), Sql.YesNo(CanApprove), Sql.YesNo(OverwriteDllfile), Sql.YesNo(UseUniqueFormType),
                Sql.YesNo(EnableEnhancedForm), Sql.YesNo(MenuItem), ExtensionName ?? string.Empty, MenuCaption ?? string.Empty,
                FatherMenuID, Position, MenuUID ?? string.Empty,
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
            });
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
            f.Execute("DELETE FROM \"UDO3\" WHERE \"Code\" = @p0", Code);
            int son = 1;
            foreach (var r in ChildTables.Rows)
            {
                string table = r.TryGetValue("TableName", out var t) ? t as string : null;
                if (string.IsNullOrEmpty(table))
                {
                    continue;
                }
                string objName = r.TryGetValue("ObjectName", out var o) && !string.IsNullOrEmpty(o as string) ? (string)o : table;
                f.Execute("INSERT INTO \"UDO1\" (\"Code\", \"SonNum\", \"TableName\", \"ObjName\", \"LogName\") VALUES (@p0, @p1, @p2, @p3, @p4)",
                    Code, son++, table, objName, r.TryGetValue("LogTableName", out var l) ? l as string ?? string.Empty : string.Empty);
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
            n = 1;
            foreach (var r in FormColumns.Rows)
            {
                string alias = r.TryGetValue("FormColumnAlias", out var a) ? a as string : null;
                if (string.IsNullOrEmpty(alias))
                {
                    continue;
                }
                f.Execute("INSERT INTO \"UDO3\" (\"Code\", \"ColumnNum\", \"ColAlias\", \"ColumDesc\", \"Editable\", \"SonNum\") VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                    Code, n++, alias, r.TryGetValue("FormColumnDescription", out var d) ? d as string ?? string.Empty : string.Empty,
                    r.TryGetValue("Editable", out var e) && e is BoYesNoEnum y ? Sql.YesNo(y) : "N",
                    r.TryGetValue("SonNumber", out var s) && s != null ? Convert.ToInt32(s) : 0);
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
                f.Execute("DELETE FROM \"UDO3\" WHERE \"Code\" = @p0", Code);
                f.Execute("DELETE FROM \"OUDO\" WHERE \"Code\" = @p0", Code);
            });
        }
    }

    public partial class UserObjectMD_ChildTables : DiLines
    {
        /// <summary>The child table, without the leading @.</summary>
        public string TableName { get { return Get("TableName", string.Empty); } set { Set("TableName", value); } }
        public string ObjectName { get { return Get("ObjectName", string.Empty); } set { Set("ObjectName", value); } }
        public string LogTableName { get { return Get("LogTableName", string.Empty); } set { Set("LogTableName", value); } }
    }

    public partial class UserObjectMD_FindColumns : DiLines
    {
        public string ColumnAlias { get { return Get("ColumnAlias", string.Empty); } set { Set("ColumnAlias", value); } }
        public string ColumnDescription { get { return Get("ColumnDescription", string.Empty); } set { Set("ColumnDescription", value); } }
    }

    public partial class UserObjectMD_FormColumns : DiLines
    {
        public string FormColumnAlias { get { return Get("FormColumnAlias", string.Empty); } set { Set("FormColumnAlias", value); } }
        public string FormColumnDescription { get { return Get("FormColumnDescription", string.Empty); } set { Set("FormColumnDescription", value); } }
        public BoYesNoEnum Editable { get { return Get("Editable", BoYesNoEnum.tNO); } set { Set("Editable", value); } }
        public int SonNumber { get { return Get("SonNumber", 0); } set { Set("SonNumber", value); } }
    }

    public partial class UserObjectMD_EnhancedFormColumns : DiLines
    {
        public string ColumnAlias { get { return Get("ColumnAlias", string.Empty); } set { Set("ColumnAlias", value); } }
        public string ColumnDescription { get { return Get("ColumnDescription", string.Empty); } set { Set("ColumnDescription", value); } }
        public BoYesNoEnum ColumnIsUsed { get { return Get("ColumnIsUsed", BoYesNoEnum.tNO); } set { Set("ColumnIsUsed", value); } }
        public BoYesNoEnum Editable { get { return Get("Editable", BoYesNoEnum.tNO); } set { Set("Editable", value); } }
        public int ColumnNumber { get { return Get("ColumnNumber", 0); } set { Set("ColumnNumber", value); } }
        public int ChildNumber { get { return Get("ChildNumber", 0); } set { Set("ChildNumber", value); } }
    }
}
