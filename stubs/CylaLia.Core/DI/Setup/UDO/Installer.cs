// Replacement of the maker's framework (CylaLia.Core), written from its callers: puts the setup's
// objects into the company through the DI API's metadata objects (user tables, fields, keys, user
// objects, permissions, query categories, queries, formatted searches, alerts, report types),
// checking first what is there already.
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.Core.DI.Setup.UDO
{
    internal partial class Installer
    {
        private readonly string token;
        private readonly SetupLog log;

        internal Installer(string token, SetupLog log)
        {
            this.token = token;
            this.log = log;
        }

        private Company Company
        {
            get { return ConnectionHolder.GetCompany(token); }
        }

        private dynamic Create(string objectType)
        {
            return Company.GetBusinessObject((BoObjectTypes)Value("BoObjectTypes", objectType));
        }

        /// <summary>A member of one of the DI API's enumerations, looked up by name.</summary>
        private static object Value(string enumName, string member)
        {
            Type type = typeof(Company).Assembly.GetType("SAPbobsCOM." + enumName);
            if (type == null || !Enum.IsDefined(type, member))
                throw new NotSupportedException("The DI API here has no " + enumName + "." + member + ".");
            return Enum.Parse(type, member);
        }

        private void Check(int code, string what)
        {
            if (code != 0)
                throw new InvalidOperationException(what + ": " + Company.GetLastErrorDescription());
        }

        private bool Exists(string sql, params object[] values)
        {
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
            {
                rs.DoQuery(sql, values);
                return rs.RecordCount > 0;
            }
        }

        internal bool TableExists(string tableName)
        {
            dynamic md = Create("oUserTables");
            return md.GetByKey(tableName);
        }

        private bool FieldExists(string tableId, string name)
        {
            return Exists("SELECT 1 FROM \"CUFD\" WHERE \"TableID\" = @p0 AND \"AliasID\" = @p1", tableId, name);
        }

        private bool UdoExists(string code)
        {
            dynamic udo = Create("oUserObjectsMD");
            return udo.GetByKey(code);
        }

        // ---- tables, fields, keys, user objects ----

        private sealed class TableStep
        {
            internal UDOManager Manager;
            internal IUDOTable Table;
            internal bool Created;
            internal bool FieldsAdded;
        }

        internal void InstallTables(List<UDOManager> managers, double current, double required)
        {
            var steps = new List<TableStep>();
            foreach (UDOManager manager in managers)
            {
                string name = manager.GetType().Name;
                try
                {
                    IUDOTable table = manager.BuildTable();
                    manager.BuildChildTables();
                    if (table == null || string.IsNullOrEmpty(table.TableName))
                        throw new InvalidOperationException("the class names no table.");
                    var step = new TableStep { Manager = manager, Table = table };
                    if (!TableExists(table.TableName))
                    {
                        dynamic md = Create("oUserTables");
                        md.TableName = table.TableName;
                        md.TableDescription = Limit(table.TableDescription ?? table.TableName, 30);
                        md.TableType = table.TableType;
                        Check(md.Add(), "table " + table.TableName);
                        step.Created = true;
                        log.Added.Add("table " + table.TableName);
                    }
                    foreach (IUDOField field in table.UDOFields)
                        step.FieldsAdded |= InstallField("@" + table.TableName, field);
                    // Every lines table gets the line number (U_LineNum) that the add-on's queries and
                    // objects read to tell a line; no table class declares it.
                    bool lines = table.TableType == BoUTBTableType.bott_DocumentLines || table.TableType == BoUTBTableType.bott_MasterDataLines;
                    if (lines && !table.UDOFields.Any(f => f.Name == "LineNum"))
                        step.FieldsAdded |= InstallField("@" + table.TableName, new UDOTableField().SetName("LineNum").SetDescription("Line Number").SetType(BoFieldTypes.db_Numeric).SetEditSize(11));
                    steps.Add(step);
                }
                catch (Exception e)
                {
                    log.Errors.Add("table " + name + ": " + e.Message);
                }
            }

            foreach (TableStep step in steps)
            {
                Run(step, "keys", () =>
                {
                    object state = step.Created ? null : step.Manager.BeforeUpdateTableKeys(current, required);
                    bool added = false;
                    foreach (IUDOTableKey key in step.Table.Keys)
                        added |= InstallKey(step.Table.TableName, key);
                    if (added && !step.Created)
                        step.Manager.AfterUpdateTableKeys(current, required, state);
                });
            }

            var byClass = steps.GroupBy(s => s.Manager.GetType().Name).ToDictionary(g => g.Key, g => g.ToList());
            foreach (TableStep step in steps)
            {
                Run(step, "user object", () =>
                {
                    IUDOTable table = step.Table;
                    bool header = table.TableType == BoUTBTableType.bott_MasterData || table.TableType == BoUTBTableType.bott_Document;
                    if (header && !string.IsNullOrEmpty(table.RegisteredUDOCode))
                    {
                        if (!UdoExists(table.RegisteredUDOCode))
                        {
                            InstallUdo(table, ChildTables(step, byClass));
                        }
                        else if (!step.Created)
                        {
                            object state = step.Manager.BeforeUpdateUdo(current, required);
                            step.Manager.AfterUpdateUDO(current, required, state);
                        }
                    }
                    if (step.Created)
                        step.Manager.AfterInstall(current, required, table);
                    else if (step.FieldsAdded)
                        step.Manager.AfterUpdateTable(current, required, table);
                });
                if (step.Table.Authorizations != null)
                    Run(step, "authorizations", () => InstallAuthorizationUdo(step.Table.Authorizations));
            }
        }

        private void Run(TableStep step, string what, Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                log.Errors.Add("table " + step.Table.TableName + " (" + what + "): " + e.Message);
            }
        }

        private List<string> ChildTables(TableStep step, Dictionary<string, List<TableStep>> byClass)
        {
            var children = new List<string>();
            foreach (string className in step.Manager.ChildTablesClasses)
            {
                List<TableStep> candidates;
                // A child may be named by its full name (namespace and class) or by its class name.
                string shortName = className.Substring(className.LastIndexOf('.') + 1);
                if (!byClass.TryGetValue(shortName, out candidates))
                {
                    // A name that no class of the add-on bears any more (its table was dropped by an upgrade) is passed over.
                    if (!step.Manager.GetType().Assembly.GetTypes().Any(t => t.Name == shortName))
                        continue;
                    throw new InvalidOperationException("child table class " + className + " is not installed.");
                }
                TableStep child = candidates.FirstOrDefault(c => c.Manager.GetType().FullName == className)
                    ?? candidates.FirstOrDefault(c => c.Manager.GetType().Namespace == step.Manager.GetType().Namespace)
                    ?? candidates[0];
                children.Add(child.Table.TableName);
            }
            return children;
        }

        private void InstallUdo(IUDOTable table, List<string> children)
        {
            dynamic udo = Create("oUserObjectsMD");
            udo.Code = table.RegisteredUDOCode;
            udo.Name = Limit(table.RegisteredUDOName ?? table.TableName, 100);
            udo.TableName = table.TableName;
            udo.ObjectType = table.TableType == BoUTBTableType.bott_Document ? BoUDOObjType.boud_Document : BoUDOObjType.boud_MasterData;
            udo.CanLog = table.CanLog;
            udo.CanFind = table.CanFind;
            udo.CanArchive = table.CanArchive;
            udo.CanCancel = table.CanCancel;
            udo.CanDelete = table.CanDelete;
            udo.CanClose = table.CanClose;
            udo.CanCreateDefaultForm = table.CanCreateDefaultForm;
            udo.CanYearTransfer = table.CanYearTransfer;
            udo.ManageSeries = table.ManageSeries;
            if (table.CanLog == BoYesNoEnum.tYES && !string.IsNullOrEmpty(table.ArchiveTableName))
                udo.LogTableName = table.ArchiveTableName;
            if (table.CanArchive == BoYesNoEnum.tYES && !string.IsNullOrEmpty(table.ArchiveTableName))
                udo.ArchiveTableName = table.ArchiveTableName;
            for (int i = 0; i < children.Count; i++)
            {
                if (i > 0)
                    udo.ChildTables.Add();
                udo.ChildTables.TableName = children[i];
            }
            bool first = true;
            foreach (IUDOFindColumn column in table.UDOFindColumns)
            {
                if (!first)
                    udo.FindColumns.Add();
                udo.FindColumns.ColumnAlias = column.ColumnAlias;
                udo.FindColumns.ColumnDescription = column.ColumnDescription;
                first = false;
            }
            Check(udo.Add(), "user object " + table.RegisteredUDOCode);
            log.Added.Add("user object " + table.RegisteredUDOCode);
        }

        /// <summary>Adds the user field to the table (tableId as the company names it: "@NAME" for user tables) unless it is there.</summary>
        internal bool InstallField(string tableId, IUDOField field)
        {
            if (FieldExists(tableId, field.Name))
                return false;
            dynamic md = Create("oUserFields");
            md.TableName = tableId;
            md.Name = field.Name;
            md.Description = Limit(field.Description ?? field.Name, 80);
            md.Type = field.Type;
            md.SubType = field.SubType;
            if (field.EditSize > 0)
                md.EditSize = field.EditSize;
            if (!string.IsNullOrEmpty(field.LinkedTable))
                md.LinkedTable = field.LinkedTable;
            bool first = true;
            foreach (KeyValuePair<string, string> value in field.ValidValuesMD ?? new Dictionary<string, string>())
            {
                if (!first)
                    md.ValidValues.Add();
                md.ValidValues.Value = value.Key;
                md.ValidValues.Description = value.Value ?? value.Key;
                first = false;
            }
            if (!string.IsNullOrEmpty(field.DefaultValue))
                md.DefaultValue = field.DefaultValue;
            Check(md.Add(), "field " + tableId + ".U_" + field.Name);
            log.Added.Add("field " + tableId + ".U_" + field.Name);
            return true;
        }

        private bool InstallKey(string tableName, IUDOTableKey key)
        {
            dynamic md = Create("oUserKeys");
            md.TableName = tableName;
            md.KeyName = key.KeyName;
            md.Unique = key.Unique;
            for (int i = 0; i < key.Columns.Length; i++)
            {
                if (i > 0)
                    md.Elements.Add();
                md.Elements.ColumnAlias = key.Columns[i];
            }
            int code = md.Add();
            if (code != 0)
            {
                string error = Company.GetLastErrorDescription();
                if (error.IndexOf("exist", StringComparison.OrdinalIgnoreCase) >= 0)
                    return false;
                throw new InvalidOperationException("key " + key.KeyName + " on " + tableName + ": " + error);
            }
            log.Added.Add("key " + tableName + "." + key.KeyName);
            return true;
        }

        // ---- permissions ----

        internal void InstallAuthorizations(AuthorizationInfo info)
        {
            InstallPermission(info.PermissionID, info.Name, null, info.Option, null);
            foreach (DocumentAuthorizationInfo entry in info.DocumentAuthorizations)
            {
                try
                {
                    InstallPermission(entry.PermissionID, entry.Name, entry.ParentID, entry.Option, entry.FormTypes);
                }
                catch (Exception e)
                {
                    log.Errors.Add("permission " + entry.PermissionID + ": " + e.Message);
                }
            }
        }

        private void InstallAuthorizationUdo(AuthorizationUDO authorization)
        {
            InstallPermission(authorization.PermissionID, authorization.Name, null, authorization.Option, null);
            foreach (DocumentAuthorizationInfo entry in authorization.DocumentAuthorizations)
            {
                string parent = entry.ParentID;
                // An entry that names no parent (or only the forms it governs) hangs under the group.
                if (string.IsNullOrEmpty(parent) || parent == entry.PermissionID)
                    parent = authorization.PermissionID;
                InstallPermission(entry.PermissionID, entry.Name, parent, entry.Option, entry.FormTypes);
            }
        }

        private void InstallPermission(string id, string name, string parentId, BoUPTOptions option, string[] formTypes)
        {
            if (string.IsNullOrEmpty(id))
                return;
            dynamic tree = Create("oUserPermissionTree");
            if (tree.GetByKey(id))
                return;
            tree.PermissionID = id;
            tree.Name = Limit(name ?? id, 100);
            tree.Options = option;
            if (!string.IsNullOrEmpty(parentId) && parentId != id)
                tree.ParentID = parentId;
            bool first = true;
            foreach (string formType in formTypes ?? new string[0])
            {
                if (!first)
                    tree.UserPermissionForms.Add();
                tree.UserPermissionForms.FormType = formType;
                first = false;
            }
            Check(tree.Add(), "permission " + id);
            log.Added.Add("permission " + id);
        }

        // ---- simple dictionaries, query categories, queries, formatted searches, alerts, reports ----

        internal void InstallDictionary(SimpleDictionary dictionary)
        {
            if (!TableExists(dictionary.TableName))
            {
                dynamic md = Create("oUserTables");
                md.TableName = dictionary.TableName;
                md.TableDescription = Limit(dictionary.TableDescription ?? dictionary.TableName, 30);
                md.TableType = BoUTBTableType.bott_MasterData;
                Check(md.Add(), "table " + dictionary.TableName);
                log.Added.Add("table " + dictionary.TableName);
            }
            foreach (IUDOField field in dictionary.ExtraFields)
                InstallField("@" + dictionary.TableName, field);
            if (!string.IsNullOrEmpty(dictionary.UdoCode) && !UdoExists(dictionary.UdoCode))
            {
                var table = new UDOTable(new List<IUDOField>(), new List<IUDOFindColumn>
                {
                    new UDOFindColumn("Code", dictionary.CodeDescription ?? "Code"),
                    new UDOFindColumn("Name", dictionary.NameDescription ?? "Name"),
                }, dictionary.TableName, dictionary.TableDescription, BoUTBTableType.bott_MasterData)
                {
                    RegisteredUDOCode = dictionary.UdoCode,
                    RegisteredUDOName = dictionary.UdoDescription ?? dictionary.UdoCode,
                    CanFind = BoYesNoEnum.tYES,
                    CanDelete = BoYesNoEnum.tYES,
                };
                InstallUdo(table, new List<string>());
            }
        }

        private int CategoryCode(string name)
        {
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
            {
                rs.DoQuery("SELECT \"CategoryId\" FROM \"OQCN\" WHERE \"CatName\" = @p0", name);
                return rs.RecordCount == 0 ? -1 : Convert.ToInt32(rs.Fields.Item(0).Value);
            }
        }

        internal void InstallQueryCategory(string name)
        {
            if (CategoryCode(name) >= 0)
                return;
            dynamic category = Create("oQueryCategories");
            category.Name = name;
            Check(category.Add(), "query category " + name);
            log.Added.Add("query category " + name);
        }

        private bool QueryExists(int category, string description)
        {
            return Exists("SELECT 1 FROM \"OUQR\" WHERE \"QCategory\" = @p0 AND \"QName\" = @p1", category, description);
        }

        internal void InstallQuery(Query query)
        {
            InstallQueryCategory(query.QueryCategory);
            int category = CategoryCode(query.QueryCategory);
            if (QueryExists(category, query.QueryDescription))
                return;
            dynamic md = Create("oUserQueries");
            md.QueryCategory = category;
            md.QueryDescription = query.QueryDescription;
            md.Query = query.QueryString;
            Check(md.Add(), "query " + query.QueryDescription);
            log.Added.Add("query " + query.QueryDescription);
        }

        private int QueryId(string category, string description)
        {
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
            {
                rs.DoQuery("SELECT T0.\"IntrnalKey\" FROM \"OUQR\" T0 INNER JOIN \"OQCN\" T1 ON T0.\"QCategory\" = T1.\"CategoryId\" WHERE T1.\"CatName\" = @p0 AND T0.\"QName\" = @p1",
                    category, description);
                if (rs.RecordCount == 0)
                    throw new InvalidOperationException("the query \"" + description + "\" of category \"" + category + "\" is not installed.");
                return Convert.ToInt32(rs.Fields.Item(0).Value);
            }
        }

        internal void InstallFormattedSearch(FormattedSearch search)
        {
            if (Exists("SELECT 1 FROM \"CSHS\" WHERE \"FormID\" = @p0 AND \"ItemID\" = @p1 AND \"ColID\" = @p2",
                    search.FormID, search.ItemID, search.ColID))
                return;
            dynamic md = Create("oFormattedSearches");
            md.FormID = search.FormID;
            md.ItemID = search.ItemID;
            md.ColumnID = search.ColID;
            md.Action = search.ActionType;
            if (search.ActionType == BoFormattedSearchActionEnum.bofsaQuery)
                md.QueryID = QueryId(search.QueryCategoryName, search.QueryName);
            md.Refresh = search.Refresh;
            md.ForceRefresh = search.ForceRefresh;
            md.ByField = search.ByField;
            if (!string.IsNullOrEmpty(search.FieldID))
                md.FieldID = search.FieldID;
            Check(md.Add(), "formatted search " + search.FormID + "/" + search.ItemID);
            log.Added.Add("formatted search " + search.FormID + "/" + search.ItemID + "/" + search.ColID);
        }

        internal void InstallAlert(Alert alert)
        {
            if (Exists("SELECT 1 FROM \"OALT\" WHERE \"Name\" = @p0", alert.AlertName))
                return;
            dynamic service = Company.GetCompanyService().GetBusinessService((ServiceTypes)Value("ServiceTypes", "AlertManagementService"));
            dynamic md = service.GetDataInterface((dynamic)Value("AlertManagementServiceDataInterfaces", "atsdiAlertManagement"));
            md.Name = alert.AlertName;
            md.Active = alert.Active ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
            md.Priority = alert.Priority;
            md.QueryID = QueryId(alert.CategoryName, alert.QueryName);
            md.Param = alert.Param ?? string.Empty;
            md.DayOfExecution = alert.DayOfExecution;
            md.FrequencyInterval = alert.FrequencyInterval;
            md.FrequencyType = alert.FrequencyType;
            md.ExecutionTime = alert.ExecutionTime;
            md.SaveHistory = alert.SaveHistory;
            service.AddAlertManagement(md);
            log.Added.Add("alert " + alert.AlertName);
        }

        internal void InstallReport(ReportLayoutInfo report)
        {
            if (Exists("SELECT 1 FROM \"RTYP\" WHERE \"NAME\" = @p0", report.ReportTypeName))
                return;
            dynamic service = Company.GetCompanyService().GetBusinessService((ServiceTypes)Value("ServiceTypes", "ReportTypesService"));
            dynamic type = service.GetDataInterface((dynamic)Value("ReportTypesServiceDataInterfaces", "rtsReportType"));
            type.TypeName = report.ReportTypeName;
            type.AddonName = "Process Force";
            type.MenuID = report.MenuUID;
            service.AddReportType(type);
            log.Added.Add("report type " + report.ReportTypeName);
        }

        private static string Limit(string text, int length)
        {
            return text != null && text.Length > length ? text.Substring(0, length) : text;
        }
    }
}
