using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.Resource
{
    /// <summary>
    /// Resource master data. Beside its own fields the form shows the resource group's key and name,
    /// the resource's calendar, the item's and the vendor's names (DS_ values, looked up after a load).
    /// </summary>
    [UDOObject(ObjectTypes.Resource, ObjectTypes.IdResource, ObjectTypes.ResourceDocument, ObjectTypes.otResource, ObjectTypes.oResource, ObjectTypes.MD_Resource, ObjectTypes.ProductionResource, ObjectTypes.oCT_Resource, ObjectTypes.fsResource_AR)]
    public partial class Resource : QualityControlUDOBean, IResource
    {
        private readonly ResourceProperties properties;
        private readonly ResourceLinkedTools linkedTools;
        private readonly ResourceAttachments attachments;
        private readonly ResourcePlanningInformation planningInformation;

        public Resource(string token) : base(token)
        {
            properties = RegisterChild(new ResourceProperties(this), "Properties");
            linkedTools = RegisterChild(new ResourceLinkedTools(this), "LinkedTools");
            attachments = RegisterChild(new ResourceAttachments(this), "Attachments");
            planningInformation = RegisterChild(new ResourcePlanningInformation(this), "PlanningInformation");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_Resource"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ORSC"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_RscCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RscName { get { return Get<string>(); } set { Set(value); } }
        public string U_RscGrpCode { get { return Get<string>(); } set { Set(value); } }
        public double U_QueueTime { get { return Get<double>(); } set { Set(value); } }
        public double U_SetupTime { get { return Get<double>(); } set { Set(value); } }
        public double U_RunTime { get { return Get<double>(); } set { Set(value); } }
        public double U_StockTime { get { return Get<double>(); } set { Set(value); } }
        public string U_QueueRate { get { return Get<string>(); } set { Set(value); } }
        public string U_SetupRate { get { return Get<string>(); } set { Set(value); } }
        public string U_RunRate { get { return Get<string>(); } set { Set(value); } }
        public string U_StockRate { get { return Get<string>(); } set { Set(value); } }
        public YesNoType U_HasCycles { get { return Get<YesNoType>(); } set { Set(value); } }
        public double U_CycleCap { get { return Get<double>(); } set { Set(value); } }
        public int U_ResourceCount { get { return Get<int>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_ResActCode { get { return Get<string>(); } set { Set(value); } }
        public string U_VendorCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Project { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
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
        public string U_Wrnng { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public int U_BinAbs { get { return Get<int>(); } set { Set(value); } }
        public string U_RWhsCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RBinAbs { get { return Get<int>(); } set { Set(value); } }
        public string U_GSort { get { return Get<string>(); } set { Set(value); } }
        public YesNoType U_Infinite { get { return Get<YesNoType>(); } set { Set(value); } }
        public string U_WarningField { get { return Get<string>(); } set { Set(value); } }
        public YesNoType U_IsWarnSqlEnabled { get { return Get<YesNoType>(); } set { Set(value); } }
        public string U_WarningSqlQuery { get { return Get<string>(); } set { Set(value); } }
        public int U_AvailbleResources { get { return Get<int>(); } set { Set(value); } }
        public string DS_RscGrpTableCode { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_RscGrpName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_RscCalTableCode { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_ItemName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_VendorName { get { return GetFormValue(); } set { SetFormValue(value); } }

        public IResourceProperties Properties { get { return properties; } }
        public IResourceLinkedTools LinkedTools { get { return linkedTools; } }
        public IResourceAttachments Attachments { get { return attachments; } }
        public IResourcePlanningInformation PlanningInformation { get { return planningInformation; } }

        private static readonly IDictionary<string, string> formDataSources = new Dictionary<string, string>
        {
            { "DS_RscGrpName", "GrpNameDS" },
            { "DS_RscCalTableCode", "ORCL_DbCod" },
        };

        protected override IDictionary<string, string> FormDataSources
        {
            get { return formDataSources; }
        }

        protected override void LookUpFormValues()
        {
            LookUp("@DORBEFEN_ORGR", "U_RscGrpCode", U_RscGrpCode, new Dictionary<string, string> { { "Code", "DS_RscGrpTableCode" }, { "U_RscGrpName", "DS_RscGrpName" } });
            LookUp("@DORBEFEN_ORCL", "U_ResourceCode", U_RscCode, new Dictionary<string, string> { { "Code", "DS_RscCalTableCode" } });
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

        public string U_PlanningInfo { get { return Get<string>(); } set { Set(value); } }
        public string U_Field { get { return Get<string>(); } set { Set(value); } }
        public string U_SqlVariable { get { return Get<string>(); } set { Set(value); } }
        public YesNoType U_IsSqlQueryEnabled { get { return Get<YesNoType>(); } set { Set(value); } }
        public string U_SqlQuery { get { return Get<string>(); } set { Set(value); } }
    }
}
