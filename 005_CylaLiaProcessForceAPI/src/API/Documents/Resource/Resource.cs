/*
 * Maps the resource master data object onto its header table, four child line tables and some
 * values kept on the form only. The constructor creates the properties, linked tools, attachments
 * and planning information collections with this object as master. Header fields go through
 * Get/Set, while DS_ names and bin codes go through GetFormValue/SetFormValue. LookUpFormValues
 * fills the DS_ names from the group, calendar, item and vendor tables. Planning lines and the
 * warning build their "@table.field" variable through one shared static helper, and GetByRscCode
 * and CorrectResourceGroup turn a resource code or group name into a key before using it.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Documents.Calendars;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Documents.Resource
{
    /// <summary>
    /// Resource master data. Beside its own fields the form shows the resource group's key and name,
    /// the resource's calendar, the item's and the vendor's names (DS_ values, looked up after a load).
    /// </summary>
    [UDOObject(ObjectTypes.Resource, ObjectTypes.IdResource, ObjectTypes.ResourceDocument, ObjectTypes.otResource, ObjectTypes.oResource, ObjectTypes.MD_Resource, ObjectTypes.ProductionResource, ObjectTypes.oCT_Resource, ObjectTypes.fsResource_AR)]
    public partial class Resource : QualityControlUDOBean, IResource
    {
        /// <summary>
        /// These readonly fields are set only in the constructor, and the interface properties
        /// further down return these same instances rather than new ones.
        /// </summary>
        private readonly ResourceProperties properties;
        private readonly ResourceLinkedTools linkedTools;
        private readonly ResourceAttachments attachments;
        private readonly ResourcePlanningInformation planningInformation;

        public Resource(string token) : base(token)
        {
            // Each collection gets this header object as its master and is registered under a
            // name; the four names match the public property names that expose them.
            properties = RegisterChild(new ResourceProperties(this), "Properties");
            linkedTools = RegisterChild(new ResourceLinkedTools(this), "LinkedTools");
            attachments = RegisterChild(new ResourceAttachments(this), "Attachments");
            planningInformation = RegisterChild(new ResourcePlanningInformation(this), "PlanningInformation");
        }

        /// <summary>
        /// UDOCode names the user-defined object and TableName its header table. GetByRscCode
        /// passes TableName to the code lookup, and the migrator queries the same table with an "@"
        /// prefix.
        /// </summary>
        public override string UDOCode
        {
            get { return "DORBEFEN_Resource"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ORSC"; }
        }

        /// <summary>
        /// Code is the row key that GetByKey takes. U_RscCode is a separate resource code:
        /// GetByRscCode turns it into Code, and the calendar lookup matches on it.
        /// </summary>
        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_RscCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RscName { get { return Get<string>(); } set { Set(value); } }
        public string U_RscGrpCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Times are doubles and rate codes are strings; IRoutingOperationResources declares the
        /// same eight field names with the same types.
        /// </summary>
        public double U_QueueTime { get { return Get<double>(); } set { Set(value); } }
        public double U_SetupTime { get { return Get<double>(); } set { Set(value); } }
        public double U_RunTime { get { return Get<double>(); } set { Set(value); } }
        public double U_StockTime { get { return Get<double>(); } set { Set(value); } }
        public string U_QueueRate { get { return Get<string>(); } set { Set(value); } }
        public string U_SetupRate { get { return Get<string>(); } set { Set(value); } }
        public string U_RunRate { get { return Get<string>(); } set { Set(value); } }
        public string U_StockRate { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// U_HasCycles is typed YesNoType here, while the routing resource line declares a field of
        /// the same name as a string.
        /// </summary>
        public YesNoType U_HasCycles { get { return Get<YesNoType>(); } set { Set(value); } }
        public double U_CycleCap { get { return Get<double>(); } set { Set(value); } }
        public int U_ResourceCount { get { return Get<int>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_ResActCode { get { return Get<string>(); } set { Set(value); } }
        public string U_VendorCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Project { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// U_Project and U_OcrCode through U_OcrCode5 appear with the same names and string type on
        /// routing resource lines.
        /// </summary>
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// The migrator reads U_Info1..U_Info8 and U_LInfo1..U_LInfo8 but never writes or clears
        /// them, so they keep their values after a migration.
        /// </summary>
        public string U_Info1 { get { return Get<string>(); } set { Set(value); } }
        public string U_Info2 { get { return Get<string>(); } set { Set(value); } }
        public string U_Info3 { get { return Get<string>(); } set { Set(value); } }
        public string U_Info4 { get { return Get<string>(); } set { Set(value); } }
        public string U_Info5 { get { return Get<string>(); } set { Set(value); } }
        public string U_Info6 { get { return Get<string>(); } set { Set(value); } }
        public string U_Info7 { get { return Get<string>(); } set { Set(value); } }
        public string U_Info8 { get { return Get<string>(); } set { Set(value); } }
        public string U_LInfo1 { get { return Get<string>(); } set { Set(value); } }
        public string U_LInfo2 { get { return Get<string>(); } set { Set(value); } }
        public string U_LInfo3 { get { return Get<string>(); } set { Set(value); } }
        public string U_LInfo4 { get { return Get<string>(); } set { Set(value); } }
        public string U_LInfo5 { get { return Get<string>(); } set { Set(value); } }
        public string U_LInfo6 { get { return Get<string>(); } set { Set(value); } }
        public string U_LInfo7 { get { return Get<string>(); } set { Set(value); } }
        public string U_LInfo8 { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// The migrator only reads U_Wrnng. When it is non-empty, the migrator fills either
        /// U_WarningSqlQuery or the pair U_WarningTable and U_WarningField from it.
        /// </summary>
        public string U_Wrnng { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Each warehouse has a bin stored as an int (U_BinAbs, U_RBinAbs); the matching bin codes
        /// are the form-only BinCode and RBinCode further down.
        /// </summary>
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public int U_BinAbs { get { return Get<int>(); } set { Set(value); } }
        public string U_RWhsCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RBinAbs { get { return Get<int>(); } set { Set(value); } }
        public string U_GSort { get { return Get<string>(); } set { Set(value); } }
        public YesNoType U_Infinite { get { return Get<YesNoType>(); } set { Set(value); } }
        /// <summary>
        /// U_WarningField is trimmed when it is turned into U_WarningSqlVariable. When
        /// U_IsWarnSqlEnabled is Yes, the migrator leaves it empty and puts the text into
        /// U_WarningSqlQuery instead.
        /// </summary>
        public string U_WarningField { get { return Get<string>(); } set { Set(value); } }
        public YesNoType U_IsWarnSqlEnabled { get { return Get<YesNoType>(); } set { Set(value); } }
        public string U_WarningSqlQuery { get { return Get<string>(); } set { Set(value); } }
        public int U_AvailbleResources { get { return Get<int>(); } set { Set(value); } }
        /// <summary>
        /// LookUpFormValues fills all five DS_ values from other tables; they are form values, not
        /// header fields.
        /// </summary>
        public string DS_RscGrpTableCode { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_RscGrpName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_RscCalTableCode { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_ItemName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_VendorName { get { return GetFormValue(); } set { SetFormValue(value); } }

        public IResourceProperties Properties { get { return properties; } }
        public IResourceLinkedTools LinkedTools { get { return linkedTools; } }
        public IResourceAttachments Attachments { get { return attachments; } }
        public IResourcePlanningInformation PlanningInformation { get { return planningInformation; } }

        /// <summary>
        /// Pairs a form-value property with a form data source; only two of the five DS_ values are
        /// listed. GrpNameDS is also the user data source that CorrectResourceGroup reads. Because
        /// the dictionary is static, every Resource shares this one instance.
        /// </summary>
        private static readonly IDictionary<string, string> formDataSources = new Dictionary<string, string>
        {
            { "DS_RscGrpName", "GrpNameDS" },
            { "DS_RscCalTableCode", "ORCL_DbCod" },
        };

        protected override IDictionary<string, string> FormDataSources
        {
            get { return formDataSources; }
        }

        /// <summary>
        /// Each LookUp call takes a table, the column to match, the current header value to match
        /// on, and a map from that table's columns to the DS_ properties they fill. Each call
        /// matches on a header field only, so no call depends on another's result.
        /// </summary>
        protected override void LookUpFormValues()
        {
            // The group table is matched on U_RscGrpCode, not on its Code, and both Code and name
            // are taken. For example, a resource with U_RscGrpCode "G1" gets that group row's Code
            // and U_RscGrpName.
            LookUp("@DORBEFEN_ORGR", "U_RscGrpCode", U_RscGrpCode, new Dictionary<string, string> { { "Code", "DS_RscGrpTableCode" }, { "U_RscGrpName", "DS_RscGrpName" } });
            // The calendar row is found by matching this resource's U_RscCode against the calendar
            // table's U_ResourceCode, and only that row's Code is taken.
            LookUp("@DORBEFEN_ORCL", "U_ResourceCode", U_RscCode, new Dictionary<string, string> { { "Code", "DS_RscCalTableCode" } });
            // Item and vendor names come from OITM by ItemCode and from OCRD by CardCode, keyed on
            // U_ItemCode and U_VendorCode.
            LookUp("OITM", "ItemCode", U_ItemCode, new Dictionary<string, string> { { "ItemName", "DS_ItemName" } });
            LookUp("OCRD", "CardCode", U_VendorCode, new Dictionary<string, string> { { "CardName", "DS_VendorName" } });
        }
    }

    public partial class ResourceProperties : ChildBeans<IResourceProperties>, IResourceProperties
    {
        public ResourceProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_RSC1"; }
        }

        public string U_RscCode { get { return Get<string>(); } set { Set(value); } }
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// The value pair, unit, word code and remarks match the fields of both routing property
        /// line types; U_PrpConType, declared beside them there, sits in the second
        /// ResourceProperties part here.
        /// </summary>
        public double U_PrpConValue { get { return Get<double>(); } set { Set(value); } }
        public double U_PrpConValueTo { get { return Get<double>(); } set { Set(value); } }
        public string U_UnitOfMeasure { get { return Get<string>(); } set { Set(value); } }
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }

    public class ResourceLinkedTools : ChildBeans<IResourceLinkedTools>, IResourceLinkedTools
    {
        public ResourceLinkedTools(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_RSC2"; }
        }

        public string U_LinkToolCode { get { return Get<string>(); } set { Set(value); } }
    }

    public class ResourceAttachments : ChildBeans<IResourceAttachments>, IResourceAttachments
    {
        public ResourceAttachments(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_RSC9"; }
        }

        /// <summary>
        /// The three path strings are independent: nothing in this class derives one from the
        /// others.
        /// </summary>
        public string U_FullPath { get { return Get<string>(); } set { Set(value); } }
        public string U_Path { get { return Get<string>(); } set { Set(value); } }
        public string U_FileName { get { return Get<string>(); } set { Set(value); } }
        public System.DateTime U_AttDate { get { return Get<System.DateTime>(); } set { Set(value); } }
    }

    public partial class ResourcePlanningInformation : ChildBeans<IResourcePlanningInformation>, IResourcePlanningInformation
    {
        public ResourcePlanningInformation(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_RSC3"; }
        }

        /// <summary>
        /// U_PlanningInfo is the line's caption; the migrator puts the old label or "Info n" there.
        /// U_SqlVariable is derived, and SetSqlVariable is the only code here that writes it from
        /// U_Table and U_Field, so set those two first.
        /// </summary>
        public string U_PlanningInfo { get { return Get<string>(); } set { Set(value); } }
        public string U_Field { get { return Get<string>(); } set { Set(value); } }
        public string U_SqlVariable { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// For a query line, the migrator puts the text in U_SqlQuery and leaves U_Table NORMAL, so
        /// SetSqlVariable yields an empty U_SqlVariable on that line.
        /// </summary>
        public YesNoType U_IsSqlQueryEnabled { get { return Get<YesNoType>(); } set { Set(value); } }
        public string U_SqlQuery { get { return Get<string>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.Resource
{
    public partial interface IResource
    {
        ResourcePlanningInformationTableType U_WarningTable { get; set; }

        /// <summary>Sets the warning's SQL variable from its table and field.</summary>
        void SetWarningSqlVariable();
    }

    public partial class Resource
    {
        /// <summary>
        /// U_WarningTable and U_WarningSqlVariable are the warning's counterparts of a planning
        /// line's U_Table and U_SqlVariable.
        /// </summary>
        public ResourcePlanningInformationTableType U_WarningTable { get { return Get<ResourcePlanningInformationTableType>(); } set { Set(value); } }
        public string U_WarningSqlVariable { get { return Get<string>(); } set { Set(value); } }

        /// <summary>
        /// Uses the same helper as the planning lines, so the warning and every line share one
        /// format. It reads U_WarningTable and U_WarningField at call time, so set both before
        /// calling.
        /// </summary>
        public void SetWarningSqlVariable()
        {
            U_WarningSqlVariable = ResourcePlanningInformation.GetSqlVariable(U_WarningTable, U_WarningField);
        }
    }

    public partial interface IResourcePlanningInformation
    {
        ResourcePlanningInformationTableType U_Table { get; set; }

        /// <summary>Sets the current line's SQL variable from its table and field.</summary>
        void SetSqlVariable();
    }

    public partial class ResourcePlanningInformation
    {
        public ResourcePlanningInformationTableType U_Table { get { return Get<ResourcePlanningInformationTableType>(); } set { Set(value); } }

        public void SetSqlVariable()
        {
            U_SqlVariable = GetSqlVariable(U_Table, U_Field);
        }

        /// <summary>
        /// "@table.field" (e.g. "@OMOR.U_Color", "@Dyn.#OprStart"), the form the planning information
        /// screen stores and the chart reads; empty when no table is chosen.
        /// </summary>
        internal static string GetSqlVariable(ResourcePlanningInformationTableType table, string field)
        {
            // The table part is the enum's stored code. NORMAL and its alias RESOURCE_STORAGE both
            // carry an empty code, so for them the next check returns an empty result whatever the
            // field is.
            string code = (string)API.Core.FieldValueConverter.ToDatabase(table);
            if (string.IsNullOrEmpty(code))
            {
                return string.Empty;
            }
            // The field is trimmed and a null field counts as empty, so MANUFACTURINGORDER with a
            // null field gives "@OMOR.".
            return string.Format("@{0}.{1}", code, (field ?? string.Empty).Trim());
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.Resource
{
    public partial interface IResource
    {
        ResourceType U_RscType { get; set; }

        /// <summary>Reads the resource with the resource code given; false when there is none.</summary>
        bool GetByRscCode(string rscCode);
    }

    public partial class Resource
    {
        public ResourceType U_RscType { get { return Get<ResourceType>(); } set { Set(value); } }

        /// <summary>
        /// Resolves the resource code to the row's Code, then loads by key. An empty or unmatched
        /// code returns false without calling GetByKey, and a non-zero GetByKey result also gives
        /// false.
        /// </summary>
        public bool GetByRscCode(string rscCode)
        {
            // The lookup uses this object's own Token and header table, matching the U_RscCode
            // column against rscCode.
            string code = CalendarLookup.FindCode(Token, TableName, "U_RscCode", rscCode);
            if (string.IsNullOrEmpty(code))
            {
                return false;
            }
            return GetByKey(code) == 0;
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.Resource
{
    public partial class Resource
    {
        /// <summary>
        /// The group follows the group name shown on the form (GrpNameDS, which the user may edit or clear
        /// after the group's choose-from-list filled it): no name, no group; a name of a group, that group.
        /// </summary>
        public void CorrectResourceGroup(SAPbouiCOM.Form form)
        {
            // ValueEx is trimmed, so a name made only of spaces counts as cleared.
            string name = form.DataSources.UserDataSources.Item("GrpNameDS").ValueEx.Trim();
            // A cleared name clears the stored group code too, and the method returns before
            // running any query.
            if (name.Length == 0)
            {
                U_RscGrpCode = string.Empty;
                return;
            }
            string code = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_ORGR", "U_RscGrpCode", "U_RscGrpName", name);
            // If no group has this name, no code comes back, and U_RscGrpCode keeps its previous
            // value rather than being cleared.
            if (!string.IsNullOrEmpty(code))
            {
                U_RscGrpCode = code;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.Resource
{
    // What the resource screen's choose-from-list handler sets besides the stored fields: the picked
    // bins' codes (kept with the object, not saved), the group's name (the name the form shows), and on
    // a property line its condition type and the property's and word's names (shown, not saved).
    public partial class Resource
    {
        public string BinCode { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string RBinCode { get { return GetFormValue(); } set { SetFormValue(value); } }

        /// <summary>The resource group's name shown on the form (DS_RscGrpName).</summary>
        public string ResourceGroupName { get { return DS_RscGrpName; } set { DS_RscGrpName = value; } }
    }

    public partial interface IResourceProperties
    {
        ConditionType U_PrpConType { get; set; }
        string PropertyName { get; set; }
        string WordName { get; set; }
    }

    public partial class ResourceProperties
    {
        /// <summary>
        /// Lists the two name properties as display fields; they are still read and written through
        /// Get/Set, like the stored fields next to them.
        /// </summary>
        protected override IEnumerable<string> DisplayFields
        {
            get { return new[] { "PropertyName", "WordName" }; }
        }

        public ConditionType U_PrpConType { get { return Get<ConditionType>(); } set { Set(value); } }
        public string PropertyName { get { return Get<string>(); } set { Set(value); } }
        public string WordName { get { return Get<string>(); } set { Set(value); } }
    }
}
