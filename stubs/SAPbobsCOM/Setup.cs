// Stand-in for the ERP's DI API (SAPbobsCOM): the objects an add-on's setup writes besides user
// tables and fields: the user permission tree (OUPT/UPT1), query categories (OQCN), user queries
// (OUQR), formatted searches (CSHS), alerts (OALT, through the alert management service) and
// report types (RTYP, through the report types service).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace SAPbobsCOM
{
    public partial class UserPermissionTree : DiRecord
    {
        private readonly UserPermissionForms forms = new UserPermissionForms();

        internal UserPermissionTree(Company company) : base(company)
        {
        }

        internal override string HeaderTable { get { return "OUPT"; } }
        internal override string KeyColumn { get { return "PermId"; } }
        internal override IEnumerable<DiRowLines> LineSets { get { yield return forms; } }

        public bool GetByKey(string PermissionID)
        {
            return Load(PermissionID);
        }

        public string PermissionID { get { return G("PermId", string.Empty); } set { S("PermId", value); } }
        public string Name { get { return G("Name", string.Empty); } set { S("Name", value); } }
        public string ParentID { get { return G("FatherId", string.Empty); } set { S("FatherId", value); } }

        public BoUPTOptions Options
        {
            get { return (BoUPTOptions)int.Parse(G("Options", "0"), CultureInfo.InvariantCulture); }
            set { S("Options", ((int)value).ToString(CultureInfo.InvariantCulture)); }
        }

        public UserPermissionForms UserPermissionForms { get { return forms; } }

        internal override object BeforeAdd(NpgsqlCommandFactory f)
        {
            string parent = G("FatherId", string.Empty);
            int level = 1;
            if (parent.Length > 0)
            {
                object parentLevel = f.Scalar("SELECT \"Levels\" FROM \"OUPT\" WHERE \"PermId\" = @p0", parent);
                if (parentLevel == null)
                {
                    throw new DiException(-2028, "Parent permission not found: " + parent);
                }
                level = Sql.Int(parentLevel) + 1;
            }
            // The add-on's SQL finds a permission by its ID in AbsId.
            S("AbsId", PermissionID);
            S("Levels", level);
            return PermissionID;
        }
    }

    public partial class UserPermissionForms : KeyedLines
    {
        internal override string Table { get { return "UPT1"; } }
        internal override string KeyColumn { get { return "PermId"; } }
        internal override string OrderColumn { get { return "LineNum"; } }

        public string FormType { get { return G("FormType", string.Empty); } set { S("FormType", value); } }
    }

    public partial class QueryCategories : DiRecord
    {
        internal QueryCategories(Company company) : base(company)
        {
        }

        internal override string HeaderTable { get { return "OQCN"; } }
        internal override string KeyColumn { get { return "CategoryId"; } }

        public bool GetByKey(int Code)
        {
            return Load(Code);
        }

        public int Code { get { return G("CategoryId", 0); } }
        public string Name { get { return G("CatName", string.Empty); } set { S("CatName", value); } }
        public string Permissions { get { return G("PermMask", string.Empty); } set { S("PermMask", value); } }

        internal override object BeforeAdd(NpgsqlCommandFactory f)
        {
            if (f.Scalar("SELECT 1 FROM \"OQCN\" WHERE \"CatName\" = @p0", Name) != null)
            {
                throw new DiException(-2035, "This entry already exists in the following tables: Query Categories (OQCN) " + Name);
            }
            int key = NextKey(f, HeaderTable, KeyColumn);
            S(KeyColumn, key);
            return key;
        }
    }

    public partial class UserQueries : DiRecord
    {
        internal UserQueries(Company company) : base(company)
        {
        }

        internal override string HeaderTable { get { return "OUQR"; } }
        internal override string KeyColumn { get { return "IntrnalKey"; } }

        public bool GetByKey(int InternalKey, int QueryCategory)
        {
            return Load(InternalKey) && G("QCategory", 0) == QueryCategory;
        }

        public int QueryCategory { get { return G("QCategory", 0); } set { S("QCategory", value); } }
        public string QueryDescription { get { return G("QName", string.Empty); } set { S("QName", value); } }
        public string Query { get { return G("QString", string.Empty); } set { S("QString", value); } }

        internal override object BeforeAdd(NpgsqlCommandFactory f)
        {
            if (f.Scalar("SELECT 1 FROM \"OQCN\" WHERE \"CategoryId\" = @p0", QueryCategory) == null)
            {
                throw new DiException(-2028, "Query category not found: " + QueryCategory);
            }
            int key = NextKey(f, HeaderTable, KeyColumn);
            S(KeyColumn, key);
            return key;
        }
    }

    public partial class FormattedSearches : DiRecord
    {
        internal FormattedSearches(Company company) : base(company)
        {
        }

        internal override string HeaderTable { get { return "CSHS"; } }
        internal override string KeyColumn { get { return "IndexID"; } }

        public bool GetByKey(int Index)
        {
            return Load(Index);
        }

        public int Index { get { return G("IndexID", 0); } }
        public string FormID { get { return G("FormID", string.Empty); } set { S("FormID", value); } }
        public string ItemID { get { return G("ItemID", string.Empty); } set { S("ItemID", value); } }
        public string ColumnID { get { return G("ColID", string.Empty); } set { S("ColID", value); } }
        public BoFormattedSearchActionEnum Action { get { return (BoFormattedSearchActionEnum)G("ActionT", 0); } set { S("ActionT", (int)value); } }
        public int QueryID { get { return G("QueryId", 0); } set { S("QueryId", value); } }
        public BoYesNoEnum Refresh { get { return G("Refresh", BoYesNoEnum.tNO); } set { S("Refresh", value); } }
        public BoYesNoEnum ForceRefresh { get { return G("FrceRfrsh", BoYesNoEnum.tNO); } set { S("FrceRfrsh", value); } }
        public BoYesNoEnum ByField { get { return G("ByField", BoYesNoEnum.tNO); } set { S("ByField", value); } }
        public string FieldID { get { return G("FieldID", string.Empty); } set { S("FieldID", value); } }

        internal override object BeforeAdd(NpgsqlCommandFactory f)
        {
            if (f.Scalar("SELECT 1 FROM \"CSHS\" WHERE \"FormID\" = @p0 AND \"ItemID\" = @p1 AND \"ColID\" = @p2", FormID, ItemID, ColumnID) != null)
            {
                throw new DiException(-2035, "This entry already exists in the following tables: Formatted Searches (CSHS) " + FormID + "/" + ItemID + "/" + ColumnID);
            }
            if (Action == BoFormattedSearchActionEnum.bofsaQuery && f.Scalar("SELECT 1 FROM \"OUQR\" WHERE \"IntrnalKey\" = @p0", QueryID) == null)
            {
                throw new DiException(-2028, "Query not found: " + QueryID);
            }
            int key = NextKey(f, HeaderTable, KeyColumn);
            S(KeyColumn, key);
            return key;
        }
    }

    public partial class AlertManagementService
    {
        private readonly Company company;

        internal AlertManagementService(Company company)
        {
            this.company = company;
        }

        public dynamic GetDataInterface(AlertManagementServiceDataInterfaces Interface)
        {
            switch (Interface)
            {
                case AlertManagementServiceDataInterfaces.atsdiAlertManagement: return new AlertManagement();
            }
            throw new COMException("Data interface not supported by the DI stand-in: " + Interface, -5002);
        }

        /// <summary>Records the alert (OALT); its query must exist.</summary>
        public AlertManagementParams AddAlertManagement(AlertManagement AlertManagement)
        {
            try
            {
                int code = company.Step(f =>
                {
                    var a = AlertManagement;
                    if (string.IsNullOrEmpty(a.Name))
                    {
                        throw new DiException(-5002, "An alert needs a name");
                    }
                    if (f.Scalar("SELECT 1 FROM \"OUQR\" WHERE \"IntrnalKey\" = @p0", a.QueryID) == null)
                    {
                        throw new DiException(-2028, "Query not found: " + a.QueryID);
                    }
                    if (f.Scalar("SELECT 1 FROM \"OALT\" WHERE \"Name\" = @p0", a.Name) != null)
                    {
                        throw new DiException(-2035, "This entry already exists in the following tables: Alerts (OALT) " + a.Name);
                    }
                    int c = DiRecord.NextKey(f, "OALT", "Code");
                    f.Execute("INSERT INTO \"OALT\" (\"Code\", \"Name\", \"Type\", \"Priority\", \"Active\", \"QueryId\", \"Param\", \"ExecDaY\", \"FrqncyIntr\", \"FrqncyType\", \"ExecTime\", \"History\", \"UserSign\") "
                        + "VALUES (@p0, @p1, 'U', @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11)",
                        c, a.Name, ((int)a.Priority).ToString(CultureInfo.InvariantCulture), Sql.YesNo(a.Active), a.QueryID, a.Param ?? string.Empty,
                        a.DayOfExecution, a.FrequencyInterval, ((int)a.FrequencyType).ToString(CultureInfo.InvariantCulture),
                        a.ExecutionTime.Hour * 100 + a.ExecutionTime.Minute, Sql.YesNo(a.SaveHistory), company.UserSignature);
                    return c;
                });
                company.ClearError();
                return new AlertManagementParams { Code = code };
            }
            catch (DiException e)
            {
                company.SetError(e.Code, e.Message);
                throw new COMException(e.Message, e.Code);
            }
        }
    }

    public partial class AlertManagement
    {
        public string Name { get; set; } = string.Empty;
        public BoYesNoEnum Active { get; set; } = BoYesNoEnum.tYES;
        public AlertManagementPriorityEnum Priority { get; set; } = AlertManagementPriorityEnum.atp_Normal;
        public int QueryID { get; set; }
        public string Param { get; set; } = string.Empty;
        public int DayOfExecution { get; set; }
        public int FrequencyInterval { get; set; }
        public AlertManagementFrequencyType FrequencyType { get; set; } = AlertManagementFrequencyType.atfi_Days;
        public DateTime ExecutionTime { get; set; }
        public BoYesNoEnum SaveHistory { get; set; } = BoYesNoEnum.tNO;
    }

    public partial class AlertManagementParams
    {
        public int Code { get; set; }
    }

    public partial class ReportTypesService
    {
        private readonly Company company;

        internal ReportTypesService(Company company)
        {
            this.company = company;
        }

        public dynamic GetDataInterface(ReportTypesServiceDataInterfaces Interface)
        {
            switch (Interface)
            {
                case ReportTypesServiceDataInterfaces.rtsReportType: return new ReportType();
            }
            throw new COMException("Data interface not supported by the DI stand-in: " + Interface, -5002);
        }

        /// <summary>Records the report type (RTYP); returns its code.</summary>
        public ReportTypeParams AddReportType(ReportType ReportType)
        {
            try
            {
                string code = company.Step(f =>
                {
                    var t = ReportType;
                    if (string.IsNullOrEmpty(t.TypeName))
                    {
                        throw new DiException(-5002, "A report type needs a name");
                    }
                    if (f.Scalar("SELECT 1 FROM \"RTYP\" WHERE \"NAME\" = @p0 AND \"ADD_NAME\" = @p1", t.TypeName, t.AddonName ?? string.Empty) != null)
                    {
                        throw new DiException(-2035, "This entry already exists in the following tables: Report Types (RTYP) " + t.TypeName);
                    }
                    int abs = DiRecord.NextKey(f, "RTYP", "AbsEntry");
                    string c = "RT" + abs.ToString(CultureInfo.InvariantCulture);
                    f.Execute("INSERT INTO \"RTYP\" (\"AbsEntry\", \"CODE\", \"NAME\", \"ADD_NAME\", \"FRM_TYPE\", \"MNU_ID\", \"DEFLT_REP\") VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                        abs, c, t.TypeName, t.AddonName ?? string.Empty, string.Empty, t.MenuID ?? string.Empty, string.Empty);
                    return c;
                });
                company.ClearError();
                return new ReportTypeParams { TypeCode = code };
            }
            catch (DiException e)
            {
                company.SetError(e.Code, e.Message);
                throw new COMException(e.Message, e.Code);
            }
        }
    }

    public partial class ReportType
    {
        public string TypeName { get; set; } = string.Empty;
        public string AddonName { get; set; } = string.Empty;
        public string MenuID { get; set; } = string.Empty;
    }

    public partial class ReportTypeParams
    {
        public string TypeCode { get; set; } = string.Empty;
    }
}
