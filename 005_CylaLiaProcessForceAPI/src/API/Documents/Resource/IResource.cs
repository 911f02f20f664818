/*
 * Declares the resource master record and its four kinds of lines: properties, linked tools,
 * attachments and planning information. Each is a child collection that enumerates as lines of its
 * own type. The header holds time and rate pairs for queue, setup, run and stock, along with cycle
 * and count settings, posting fields, numbered info fields, two warehouse and bin pairs, and an
 * optional SQL warning.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.Resource
{
    /// <summary>Resource master data (UDO DORBEFEN_ORSC, table DORBEFEN_ORSC and its lines).</summary>
    public partial interface IResource : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_RscCode { get; set; }
        string U_RscName { get; set; }
        string U_RscGrpCode { get; set; }
        /// <summary>
        /// Each stage pairs a numeric time with a text rate: U_QueueTime with U_QueueRate, and
        /// likewise for setup, run and stock.
        /// </summary>
        double U_QueueTime { get; set; }
        double U_SetupTime { get; set; }
        double U_RunTime { get; set; }
        double U_StockTime { get; set; }
        string U_QueueRate { get; set; }
        string U_SetupRate { get; set; }
        string U_RunRate { get; set; }
        string U_StockRate { get; set; }
        YesNoType U_HasCycles { get; set; }
        double U_CycleCap { get; set; }
        int U_ResourceCount { get; set; }
        string U_Remarks { get; set; }
        string U_ResActCode { get; set; }
        string U_VendorCode { get; set; }
        string U_ItemCode { get; set; }
        string U_Project { get; set; }
        string U_OcrCode { get; set; }
        string U_OcrCode2 { get; set; }
        string U_OcrCode3 { get; set; }
        string U_OcrCode4 { get; set; }
        string U_OcrCode5 { get; set; }
        string U_Info1 { get; set; }
        string U_Info2 { get; set; }
        string U_Info3 { get; set; }
        string U_Info4 { get; set; }
        string U_Info5 { get; set; }
        string U_Info6 { get; set; }
        string U_Info7 { get; set; }
        string U_Info8 { get; set; }
        string U_LInfo1 { get; set; }
        string U_LInfo2 { get; set; }
        string U_LInfo3 { get; set; }
        string U_LInfo4 { get; set; }
        string U_LInfo5 { get; set; }
        string U_LInfo6 { get; set; }
        string U_LInfo7 { get; set; }
        string U_LInfo8 { get; set; }
        string U_Wrnng { get; set; }
        string U_WhsCode { get; set; }
        /// <summary>
        /// Each bin goes with the warehouse before it: U_BinAbs with U_WhsCode, and U_RBinAbs with
        /// U_RWhsCode. Both are ints, so an unset bin cannot be null.
        /// </summary>
        int U_BinAbs { get; set; }
        string U_RWhsCode { get; set; }
        int U_RBinAbs { get; set; }
        string U_GSort { get; set; }
        YesNoType U_Infinite { get; set; }
        string U_WarningField { get; set; }
        /// <summary>
        /// A YesNoType switch beside its query text. U_IsSqlQueryEnabled and U_SqlQuery on planning
        /// lines follow the same pattern.
        /// </summary>
        YesNoType U_IsWarnSqlEnabled { get; set; }
        string U_WarningSqlQuery { get; set; }
        int U_AvailbleResources { get; set; }
        string DS_RscGrpTableCode { get; set; }
        string DS_RscGrpName { get; set; }
        string DS_RscCalTableCode { get; set; }
        string DS_ItemName { get; set; }
        string DS_VendorName { get; set; }
        IResourceProperties Properties { get; }
        IResourceLinkedTools LinkedTools { get; }
        IResourceAttachments Attachments { get; }
        IResourcePlanningInformation PlanningInformation { get; }
    }

    public partial interface IResourceProperties : IUDOChildBean, IEnumerable<IResourceProperties>
    {
        string U_RscCode { get; set; }
        string U_PrpCode { get; set; }
        /// <summary>
        /// A property value can be a range, from U_PrpConValue to U_PrpConValueTo, both doubles.
        /// </summary>
        double U_PrpConValue { get; set; }
        double U_PrpConValueTo { get; set; }
        string U_UnitOfMeasure { get; set; }
        string U_WordCode { get; set; }
        string U_Remarks { get; set; }
    }

    /// <summary>
    /// Not declared partial, unlike the property and planning interfaces. A line holds only the
    /// linked tool's code.
    /// </summary>
    public interface IResourceLinkedTools : IUDOChildBean, IEnumerable<IResourceLinkedTools>
    {
        string U_LinkToolCode { get; set; }
    }

    public interface IResourceAttachments : IUDOChildBean, IEnumerable<IResourceAttachments>
    {
        string U_FullPath { get; set; }
        string U_Path { get; set; }
        string U_FileName { get; set; }
        /// <summary>
        /// A plain DateTime rather than a nullable one like the other dates here, so an attachment
        /// line always carries some date value.
        /// </summary>
        System.DateTime U_AttDate { get; set; }
    }

    public partial interface IResourcePlanningInformation : IUDOChildBean, IEnumerable<IResourcePlanningInformation>
    {
        string U_PlanningInfo { get; set; }
        string U_Field { get; set; }
        string U_SqlVariable { get; set; }
        YesNoType U_IsSqlQueryEnabled { get; set; }
        string U_SqlQuery { get; set; }
    }
}
