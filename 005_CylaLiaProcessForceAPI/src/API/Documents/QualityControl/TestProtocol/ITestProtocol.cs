/*
 * Declares what callers see of a test protocol: the header fields of DORBEFEN_OTCL and seven line
 * collections. Each collection interface both enumerates its lines and exposes the current line's
 * fields itself. Two business partner collections, one for property lines and one for item
 * property lines, are added to ITestProtocol in TestProtocol.cs. The implementation shown there is
 * TestProtocol with one child class per collection, and its U_TemplateCode setter also copies
 * lines into Properties.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol
{
    /// <summary>
    /// Quality control test protocol (UDO DORBEFEN_TestPrcl, table DORBEFEN_OTCL). The DS_ values are
    /// what the screen shows beside the protocol's own fields (names and keys of what it points at);
    /// they are not stored.
    /// </summary>
    public partial interface ITestProtocol : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_TestPrclCode { get; set; }
        string U_TestPrclName { get; set; }
        string U_GrpCode { get; set; }
        string U_ItemCode { get; set; }
        string U_RevCode { get; set; }
        string U_WhsCode { get; set; }
        string U_BinCode { get; set; }
        /// <summary>
        /// Setting this on TestProtocol does more than store it: a non-empty code that differs from
        /// the current one copies the matching template's Properties lines into Properties.
        /// </summary>
        string U_TemplateCode { get; set; }
        DateTime? U_ValidFrom { get; set; }
        DateTime? U_ValidTo { get; set; }
        string U_Project { get; set; }
        /// <summary>
        /// The int and double members are value types, so they can never read back as null, unlike
        /// the string and DateTime? members.
        /// </summary>
        double U_FrqQuantity { get; set; }
        string U_FrqPercentage { get; set; }
        string U_FrqUoM { get; set; }
        string U_FrqRemarks { get; set; }
        string U_FrqTimeBtwnTests { get; set; }
        int U_FrqAfterNoBatch { get; set; }
        string U_FrqRecInspDate { get; set; }
        DateTime? U_FrqSpecDate { get; set; }
        DateTime? U_FrqLastTestDate { get; set; }
        DateTime? U_FrqNextTestDate { get; set; }
        int U_FrqNumberOfSamples { get; set; }
        double U_FrqInputQuantityFrom { get; set; }
        double U_FrqInputQuantityTo { get; set; }
        int U_FrqAcceptanceNumber { get; set; }
        int U_FrqRejectionNumber { get; set; }
        /// <summary>
        /// Only the members typed YesNoType get the No fallback in TestProtocol. String members
        /// such as U_FrqCreatePool or U_TrsCpl come back as stored.
        /// </summary>
        YesNoType U_FrqAutoCreate { get; set; }
        string U_FrqCreatePool { get; set; }
        string U_FrqRefersTo { get; set; }
        string U_FrqParamsFromQPlan { get; set; }
        string U_FrqARObligatory { get; set; }
        YesNoType U_UseFreqRules { get; set; }
        YesNoType U_TrsPurGdsRcptPo { get; set; }
        string U_TrsPurGdsRcptPoBp { get; set; }
        YesNoType U_TrsPurApInv { get; set; }
        YesNoType U_TrsMnfPickRcpt { get; set; }
        string U_TrsMnfPickRcptBp { get; set; }
        string U_TrsMnfPickRcptEmptyBpNot4All { get; set; }
        YesNoType U_TrsMnfGdsRcpt { get; set; }
        YesNoType U_TrsMnfOrder { get; set; }
        string U_TrsOprCode { get; set; }
        YesNoType U_TsrOnly4MorWithOperation { get; set; }
        string U_TrsInvBtchReTest { get; set; }
        string U_TrsInvSnReTest { get; set; }
        string U_StockTrans { get; set; }
        string U_TrsCpl { get; set; }
        string U_TrsLinkSNsBatchesAuto { get; set; }
        string U_Instructions { get; set; }
        string DS_GroupName { get; set; }
        string DS_GroupTableCode { get; set; }
        string DS_ItemName { get; set; }
        string DS_ItemUnitOfMeasure { get; set; }
        string DS_WarehouseName { get; set; }
        string DS_TestProtocolTemplateName { get; set; }
        string DS_TestProtocolTemplateTableCode { get; set; }
        /// <summary>
        /// TestProtocol creates each collection once in its constructor, so every read of these
        /// properties returns the same object.
        /// </summary>
        ITestProtocolProperties Properties { get; }
        ITestProtocolResources Resources { get; }
        ITestProtocolItems Items { get; }
        ITestProtocolAttachments Attachments { get; }
        ITestProtocolItemProperties ItemProperties { get; }
        ITestProtocolFrequencyRules FrequencyRules { get; }
        ITestProtocolQualityPlans QualityPlans { get; }
    }

    /// <summary>The protocol's test properties (table DORBEFEN_TCL2); as a collection, the current line.</summary>
    public interface ITestProtocolProperties : IUDOChildBean, IEnumerable<ITestProtocolProperties>
    {
        /// <summary>
        /// U_LineNum, which DORBEFEN_TCL8 partner lines point at through U_BaseLineNum, is declared
        /// on the class TestProtocolProperties and not on this interface. Code holding only the
        /// interface must cast to reach it.
        /// </summary>
        int LineId { get; set; }
        int U_Sequence { get; set; }
        string U_PrpCode { get; set; }
        string U_Expression { get; set; }
        double U_RangeValueFrom { get; set; }
        double U_RangeValueTo { get; set; }
        DateTime? U_ValidFromDate { get; set; }
        DateTime? U_ValidToDate { get; set; }
        /// <summary>
        /// The one member this interface has that ITestProtocolItemProperties lacks; otherwise the
        /// two line types carry the same members.
        /// </summary>
        string U_UnitOfMeasure { get; set; }
        string U_RefCode { get; set; }
        string U_Remarks { get; set; }
        string DS_PropertyName { get; set; }
        string DS_PropertyTableCode { get; set; }
        string DS_ReferenceName { get; set; }
        string DS_ReferenceTableCode { get; set; }
        /// <summary>
        /// Dates come as strings. In the classes shown they are plain properties kept outside the
        /// line's stored fields.
        /// </summary>
        string DS_CreateDate { get; set; }
        string DS_UpdateDate { get; set; }
    }

    /// <summary>The protocol's resources (table DORBEFEN_TCL3); as a collection, the current line.</summary>
    public interface ITestProtocolResources : IUDOChildBean, IEnumerable<ITestProtocolResources>
    {
        int LineId { get; set; }
        string U_RscCode { get; set; }
        DateTime? U_ValidFrom { get; set; }
        DateTime? U_ValidTo { get; set; }
        double U_Quantity { get; set; }
        string U_Remarks { get; set; }
        string U_WhsCode { get; set; }
        string DS_ResourceName { get; set; }
        string DS_ResourceUnitOfMeasure { get; set; }
        string DS_CreateDate { get; set; }
        string DS_UpdateDate { get; set; }
    }

    /// <summary>The protocol's items (table DORBEFEN_TCL4); as a collection, the current line.</summary>
    public interface ITestProtocolItems : IUDOChildBean, IEnumerable<ITestProtocolItems>
    {
        int LineId { get; set; }
        string U_ItemCode { get; set; }
        string U_WhsCode { get; set; }
        double U_Quantity { get; set; }
        DateTime? U_ValidFrom { get; set; }
        DateTime? U_ValidTo { get; set; }
        string U_Remarks { get; set; }
        string DS_ItemName { get; set; }
        string DS_ItemUnitOfMeasure { get; set; }
        string DS_CreateDate { get; set; }
        string DS_UpdateDate { get; set; }
    }

    /// <summary>The protocol's attachments (table DORBEFEN_TCL5); as a collection, the current line.</summary>
    public interface ITestProtocolAttachments : IUDOChildBean, IEnumerable<ITestProtocolAttachments>
    {
        int LineId { get; set; }
        string U_FullPath { get; set; }
        string U_Path { get; set; }
        string U_FileName { get; set; }
        DateTime? U_AttDate { get; set; }
    }

    /// <summary>The protocol's item properties (table DORBEFEN_TCL6); as a collection, the current line.</summary>
    public interface ITestProtocolItemProperties : IUDOChildBean, IEnumerable<ITestProtocolItemProperties>
    {
        /// <summary>
        /// Its U_LineNum, the base line of DORBEFEN_TCL7 partner lines, is likewise declared only
        /// on the class TestProtocolItemProperties.
        /// </summary>
        int LineId { get; set; }
        int U_Sequence { get; set; }
        string U_PrpCode { get; set; }
        string U_Expression { get; set; }
        double U_RangeValueFrom { get; set; }
        double U_RangeValueTo { get; set; }
        DateTime? U_ValidFromDate { get; set; }
        DateTime? U_ValidToDate { get; set; }
        string U_RefCode { get; set; }
        string U_Remarks { get; set; }
        string DS_PropertyName { get; set; }
        string DS_PropertyTableCode { get; set; }
        string DS_ReferenceName { get; set; }
        string DS_ReferenceTableCode { get; set; }
        string DS_CreateDate { get; set; }
        string DS_UpdateDate { get; set; }
    }

    /// <summary>The protocol's frequency rules (table DORBEFEN_TCL9); as a collection, the current line.</summary>
    public interface ITestProtocolFrequencyRules : IUDOChildBean, IEnumerable<ITestProtocolFrequencyRules>
    {
        int LineId { get; set; }
        string U_RuleCode { get; set; }
        string U_CounterSchemeCode { get; set; }
        /// <summary>
        /// Frequency rules and quality plans share U_Active, U_UseFor and the qualification bounds.
        /// These are all typed as strings or ints, with no YesNoType among them.
        /// </summary>
        string U_Active { get; set; }
        string U_UseFor { get; set; }
        string U_BPQualCodeFrom { get; set; }
        string U_BPQualCodeTo { get; set; }
        /// <summary>
        /// Rating bounds are ints, while the qualification code bounds above are strings.
        /// </summary>
        int U_BPQualRatingFrom { get; set; }
        int U_BPQualRatingTo { get; set; }
        double U_CounterValue { get; set; }
        string U_PenaltyQcTest { get; set; }
        string U_CloseQcTests { get; set; }
        double U_PenaltyCounterVal { get; set; }
        string U_Remarks { get; set; }
        string DS_CounterSchemeName { get; set; }
        string DS_CounterType { get; set; }
        string DS_TransactionType { get; set; }
        string DS_UoMType { get; set; }
    }

    /// <summary>The protocol's quality plans (table DORBEFEN_TCL10); as a collection, the current line.</summary>
    public interface ITestProtocolQualityPlans : IUDOChildBean, IEnumerable<ITestProtocolQualityPlans>
    {
        int LineId { get; set; }
        string U_QualityPlanCode { get; set; }
        string U_Active { get; set; }
        string U_UseFor { get; set; }
        string U_BPQualCodeFrom { get; set; }
        string U_BPQualCodeTo { get; set; }
        int U_BPQualRatingFrom { get; set; }
        int U_BPQualRatingTo { get; set; }
        string U_Remarks { get; set; }
        string DS_QualityPlanName { get; set; }
    }
}
