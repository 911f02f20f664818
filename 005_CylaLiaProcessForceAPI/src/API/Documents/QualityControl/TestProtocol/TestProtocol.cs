/*
 * Implements the test protocol bean over header table DORBEFEN_OTCL. It has seven line collections
 * in DORBEFEN_TCL2 to TCL6, TCL9 and TCL10, and two business partner collections in TCL8 and TCL7
 * that point at property and item property lines through U_BaseLineNum. The constructor builds
 * every collection once with this bean as master and registers it under its property's name; the
 * public properties only hand these objects out. Stored fields go through Get/Set, header DS_
 * values through GetFormValue/SetFormValue, and line DS_ values sit in plain auto-properties.
 * Setting U_TemplateCode stores the code, then calls TakeTemplate with the previous value, which
 * loads the named template and copies its Properties lines here.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol
{
    [UDOObject(ObjectTypes.TestProtocol, ObjectTypes.DORBEFEN_TestPrcl, ObjectTypes.QCTestProtocol, ObjectTypes.QCProtocol, ObjectTypes.oTestProtocol_UDO, ObjectTypes.ttTestProtocol, ObjectTypes.pf_OTestProtocol, ObjectTypes.Test)]
    public partial class TestProtocol : QualityControlUDOBean, ITestProtocol
    {
        /// <summary>
        /// Each field is assigned once in the constructor; the matching public property returns it
        /// typed as its interface.
        /// </summary>
        private readonly TestProtocolProperties properties;
        private readonly TestProtocolResources resources;
        private readonly TestProtocolItems items;
        private readonly TestProtocolAttachments attachments;
        private readonly TestProtocolItemProperties itemProperties;
        private readonly TestProtocolFrequencyRules frequencyRules;
        private readonly TestProtocolQualityPlans qualityPlans;

        /// <summary>
        /// The token goes to the base bean. TakeTemplate later reads it back through Token to open
        /// the template bean, so the template is loaded with the same token as this protocol.
        /// </summary>
        public TestProtocol(string token) : base(token)
        {
            // Nine collections are registered here: the seven line types first, then the two
            // partner relation collections, whose fields are declared further down in this file.
            properties = RegisterChild(new TestProtocolProperties(this), "Properties");
            resources = RegisterChild(new TestProtocolResources(this), "Resources");
            items = RegisterChild(new TestProtocolItems(this), "Items");
            attachments = RegisterChild(new TestProtocolAttachments(this), "Attachments");
            itemProperties = RegisterChild(new TestProtocolItemProperties(this), "ItemProperties");
            frequencyRules = RegisterChild(new TestProtocolFrequencyRules(this), "FrequencyRules");
            qualityPlans = RegisterChild(new TestProtocolQualityPlans(this), "QualityPlans");
            // Properties lines (TCL2) pair with partner table TCL8, and item property lines (TCL6)
            // pair with TCL7. The table numbers run opposite to the order of registration here.
            propertiesBusinessPartnerRelations = RegisterChild(new TestProtocolPropertiesBusinessPartnerRelations(this), "PropertiesBusinessPartnerRelations");
            itemPropertiesBusinessPartnerRelations = RegisterChild(new TestProtocolItemPropertiesBusinessPartnerRelations(this), "ItemPropertiesBusinessPartnerRelations");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_TestPrcl"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OTCL"; }
        }

        /// <summary>
        /// Code is the value GetByKey takes, as TakeTemplate shows for templates. U_TestPrclCode
        /// and U_TestPrclName are separate columns.
        /// </summary>
        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_TestPrclCode { get { return Get<string>(); } set { Set(value); } }
        public string U_TestPrclName { get { return Get<string>(); } set { Set(value); } }
        public string U_GrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RevCode { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_BinCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// The old value is read before Set so TakeTemplate can compare it; reading it after Set
        /// would always match, and nothing would be copied. Set runs first, so the new code is
        /// stored even when no template is found. Example: with T1 current, setting T2 copies T2's
        /// lines, and setting T1 again does nothing.
        /// </summary>
        public string U_TemplateCode { get { return Get<string>(); } set { string old = Get<string>(); Set(value); TakeTemplate(old, value); } }
        public DateTime? U_ValidFrom { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_ValidTo { get { return Get<DateTime?>(); } set { Set(value); } }
        public string U_Project { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Numeric fields read through Get&lt;double&gt; or Get&lt;int&gt;, so they have no null
        /// state. Only the DateTime? fields can come back as null.
        /// </summary>
        public double U_FrqQuantity { get { return Get<double>(); } set { Set(value); } }
        public string U_FrqPercentage { get { return Get<string>(); } set { Set(value); } }
        public string U_FrqUoM { get { return Get<string>(); } set { Set(value); } }
        public string U_FrqRemarks { get { return Get<string>(); } set { Set(value); } }
        public string U_FrqTimeBtwnTests { get { return Get<string>(); } set { Set(value); } }
        public int U_FrqAfterNoBatch { get { return Get<int>(); } set { Set(value); } }
        public string U_FrqRecInspDate { get { return Get<string>(); } set { Set(value); } }
        public DateTime? U_FrqSpecDate { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_FrqLastTestDate { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_FrqNextTestDate { get { return Get<DateTime?>(); } set { Set(value); } }
        public int U_FrqNumberOfSamples { get { return Get<int>(); } set { Set(value); } }
        public double U_FrqInputQuantityFrom { get { return Get<double>(); } set { Set(value); } }
        public double U_FrqInputQuantityTo { get { return Get<double>(); } set { Set(value); } }
        public int U_FrqAcceptanceNumber { get { return Get<int>(); } set { Set(value); } }
        public int U_FrqRejectionNumber { get { return Get<int>(); } set { Set(value); } }
        // The flags of the form's check boxes: an empty flag (a box never ticked) reads as No.
        public YesNoType U_FrqAutoCreate { get { return Get<YesNoType?>() ?? YesNoType.No; } set { Set(value); } }
        public string U_FrqCreatePool { get { return Get<string>(); } set { Set(value); } }
        public string U_FrqRefersTo { get { return Get<string>(); } set { Set(value); } }
        public string U_FrqParamsFromQPlan { get { return Get<string>(); } set { Set(value); } }
        public string U_FrqARObligatory { get { return Get<string>(); } set { Set(value); } }
        public YesNoType U_UseFreqRules { get { return Get<YesNoType?>() ?? YesNoType.No; } set { Set(value); } }
        public YesNoType U_TrsPurGdsRcptPo { get { return Get<YesNoType?>() ?? YesNoType.No; } set { Set(value); } }
        public string U_TrsPurGdsRcptPoBp { get { return Get<string>(); } set { Set(value); } }
        public YesNoType U_TrsPurApInv { get { return Get<YesNoType?>() ?? YesNoType.No; } set { Set(value); } }
        public YesNoType U_TrsMnfPickRcpt { get { return Get<YesNoType?>() ?? YesNoType.No; } set { Set(value); } }
        public string U_TrsMnfPickRcptBp { get { return Get<string>(); } set { Set(value); } }
        public string U_TrsMnfPickRcptEmptyBpNot4All { get { return Get<string>(); } set { Set(value); } }
        public YesNoType U_TrsMnfGdsRcpt { get { return Get<YesNoType?>() ?? YesNoType.No; } set { Set(value); } }
        public YesNoType U_TrsMnfOrder { get { return Get<YesNoType?>() ?? YesNoType.No; } set { Set(value); } }
        public string U_TrsOprCode { get { return Get<string>(); } set { Set(value); } }
        public YesNoType U_TsrOnly4MorWithOperation { get { return Get<YesNoType?>() ?? YesNoType.No; } set { Set(value); } }
        /// <summary>
        /// String fields between the YesNoType flags, such as this one, get no fallback and return
        /// whatever Get&lt;string&gt; gives.
        /// </summary>
        public string U_TrsInvBtchReTest { get { return Get<string>(); } set { Set(value); } }
        public string U_TrsInvSnReTest { get { return Get<string>(); } set { Set(value); } }
        public string U_StockTrans { get { return Get<string>(); } set { Set(value); } }
        public string U_TrsCpl { get { return Get<string>(); } set { Set(value); } }
        public string U_TrsLinkSNsBatchesAuto { get { return Get<string>(); } set { Set(value); } }
        public string U_Instructions { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Header DS_ values go through GetFormValue/SetFormValue. The DS_ values of every line
        /// class below are plain auto-properties outside Get/Set.
        /// </summary>
        public string DS_GroupName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_GroupTableCode { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_ItemName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_ItemUnitOfMeasure { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_WarehouseName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_TestProtocolTemplateName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_TestProtocolTemplateTableCode { get { return GetFormValue(); } set { SetFormValue(value); } }

        public ITestProtocolProperties Properties
        {
            get { return properties; }
        }

        public ITestProtocolResources Resources
        {
            get { return resources; }
        }

        public ITestProtocolItems Items
        {
            get { return items; }
        }

        public ITestProtocolAttachments Attachments
        {
            get { return attachments; }
        }

        public ITestProtocolItemProperties ItemProperties
        {
            get { return itemProperties; }
        }

        public ITestProtocolFrequencyRules FrequencyRules
        {
            get { return frequencyRules; }
        }

        public ITestProtocolQualityPlans QualityPlans
        {
            get { return qualityPlans; }
        }
    }

    public partial class TestProtocolProperties : ChildBeans<ITestProtocolProperties>, ITestProtocolProperties
    {
        /// <summary>
        /// Its U_LineNum is declared in a later part of this partial class in the same file.
        /// </summary>
        public TestProtocolProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_TCL2"; }
        }

        /// <summary>
        /// LineId and U_LineNum are separate stored fields; partner lines in TCL8 refer to
        /// U_LineNum, not to LineId.
        /// </summary>
        public int LineId { get { return Get<int>(); } set { Set(value); } }
        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Expression { get { return Get<string>(); } set { Set(value); } }
        public double U_RangeValueFrom { get { return Get<double>(); } set { Set(value); } }
        public double U_RangeValueTo { get { return Get<double>(); } set { Set(value); } }
        public DateTime? U_ValidFromDate { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_ValidToDate { get { return Get<DateTime?>(); } set { Set(value); } }
        public string U_UnitOfMeasure { get { return Get<string>(); } set { Set(value); } }
        public string U_RefCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Not read through Get: each of these auto-properties keeps one value on this collection
        /// object, whichever line is current.
        /// </summary>
        public string DS_PropertyName { get; set; }
        public string DS_PropertyTableCode { get; set; }
        public string DS_ReferenceName { get; set; }
        public string DS_ReferenceTableCode { get; set; }
        public string DS_CreateDate { get; set; }
        public string DS_UpdateDate { get; set; }
    }

    public class TestProtocolResources : ChildBeans<ITestProtocolResources>, ITestProtocolResources
    {
        /// <summary>
        /// Resource lines, like item lines, carry their own warehouse code, quantity and validity
        /// range, separate from the header's U_WhsCode and U_ValidFrom/U_ValidTo.
        /// </summary>
        public TestProtocolResources(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_TCL3"; }
        }

        public int LineId { get { return Get<int>(); } set { Set(value); } }
        public string U_RscCode { get { return Get<string>(); } set { Set(value); } }
        public DateTime? U_ValidFrom { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_ValidTo { get { return Get<DateTime?>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string DS_ResourceName { get; set; }
        public string DS_ResourceUnitOfMeasure { get; set; }
        public string DS_CreateDate { get; set; }
        public string DS_UpdateDate { get; set; }
    }

    public class TestProtocolItems : ChildBeans<ITestProtocolItems>, ITestProtocolItems
    {
        public TestProtocolItems(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_TCL4"; }
        }

        public int LineId { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public DateTime? U_ValidFrom { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_ValidTo { get { return Get<DateTime?>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string DS_ItemName { get; set; }
        public string DS_ItemUnitOfMeasure { get; set; }
        public string DS_CreateDate { get; set; }
        public string DS_UpdateDate { get; set; }
    }

    public class TestProtocolAttachments : ChildBeans<ITestProtocolAttachments>, ITestProtocolAttachments
    {
        public TestProtocolAttachments(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_TCL5"; }
        }

        /// <summary>
        /// Attachment lines have no DS_ values; every member goes through Get/Set.
        /// </summary>
        public int LineId { get { return Get<int>(); } set { Set(value); } }
        public string U_FullPath { get { return Get<string>(); } set { Set(value); } }
        public string U_Path { get { return Get<string>(); } set { Set(value); } }
        public string U_FileName { get { return Get<string>(); } set { Set(value); } }
        public DateTime? U_AttDate { get { return Get<DateTime?>(); } set { Set(value); } }
    }

    public partial class TestProtocolItemProperties : ChildBeans<ITestProtocolItemProperties>, ITestProtocolItemProperties
    {
        /// <summary>
        /// Its U_LineNum, used as base line by TCL7 partner lines, is declared in a later part of
        /// this partial class.
        /// </summary>
        public TestProtocolItemProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_TCL6"; }
        }

        /// <summary>
        /// The layout matches TestProtocolProperties minus U_UnitOfMeasure. TakeTemplate copies
        /// template lines only into Properties, never into these lines.
        /// </summary>
        public int LineId { get { return Get<int>(); } set { Set(value); } }
        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Expression { get { return Get<string>(); } set { Set(value); } }
        public double U_RangeValueFrom { get { return Get<double>(); } set { Set(value); } }
        public double U_RangeValueTo { get { return Get<double>(); } set { Set(value); } }
        public DateTime? U_ValidFromDate { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_ValidToDate { get { return Get<DateTime?>(); } set { Set(value); } }
        public string U_RefCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string DS_PropertyName { get; set; }
        public string DS_PropertyTableCode { get; set; }
        public string DS_ReferenceName { get; set; }
        public string DS_ReferenceTableCode { get; set; }
        public string DS_CreateDate { get; set; }
        public string DS_UpdateDate { get; set; }
    }

    /// <summary>
    /// U_Active and U_UseFor are strings here, as in quality plans, so no No fallback applies to
    /// them.
    /// </summary>
    public class TestProtocolFrequencyRules : ChildBeans<ITestProtocolFrequencyRules>, ITestProtocolFrequencyRules
    {
        public TestProtocolFrequencyRules(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_TCL9"; }
        }

        public int LineId { get { return Get<int>(); } set { Set(value); } }
        public string U_RuleCode { get { return Get<string>(); } set { Set(value); } }
        public string U_CounterSchemeCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Active { get { return Get<string>(); } set { Set(value); } }
        public string U_UseFor { get { return Get<string>(); } set { Set(value); } }
        public string U_BPQualCodeFrom { get { return Get<string>(); } set { Set(value); } }
        public string U_BPQualCodeTo { get { return Get<string>(); } set { Set(value); } }
        public int U_BPQualRatingFrom { get { return Get<int>(); } set { Set(value); } }
        public int U_BPQualRatingTo { get { return Get<int>(); } set { Set(value); } }
        public double U_CounterValue { get { return Get<double>(); } set { Set(value); } }
        public string U_PenaltyQcTest { get { return Get<string>(); } set { Set(value); } }
        public string U_CloseQcTests { get { return Get<string>(); } set { Set(value); } }
        public double U_PenaltyCounterVal { get { return Get<double>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string DS_CounterSchemeName { get; set; }
        public string DS_CounterType { get; set; }
        public string DS_TransactionType { get; set; }
        public string DS_UoMType { get; set; }
    }

    public class TestProtocolQualityPlans : ChildBeans<ITestProtocolQualityPlans>, ITestProtocolQualityPlans
    {
        public TestProtocolQualityPlans(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            // TCL10 follows TCL9; TCL7 and TCL8 belong to the partner relation classes below.
            get { return "DORBEFEN_TCL10"; }
        }

        public int LineId { get { return Get<int>(); } set { Set(value); } }
        public string U_QualityPlanCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Active { get { return Get<string>(); } set { Set(value); } }
        public string U_UseFor { get { return Get<string>(); } set { Set(value); } }
        public string U_BPQualCodeFrom { get { return Get<string>(); } set { Set(value); } }
        public string U_BPQualCodeTo { get { return Get<string>(); } set { Set(value); } }
        public int U_BPQualRatingFrom { get { return Get<int>(); } set { Set(value); } }
        public int U_BPQualRatingTo { get { return Get<int>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string DS_QualityPlanName { get; set; }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol
{
    public partial interface ITestProtocol
    {
        /// <summary>Business partners related to the protocol's test property lines (table DORBEFEN_TCL8).</summary>
        IBusinessPartnerRelationsThridLevel PropertiesBusinessPartnerRelations { get; }

        /// <summary>Business partners related to the protocol's item property lines (table DORBEFEN_TCL7).</summary>
        IBusinessPartnerRelationsThridLevel ItemPropertiesBusinessPartnerRelations { get; }
    }

    public partial class TestProtocol
    {
        /// <summary>
        /// These readonly fields are assigned in the constructor above, which is allowed because
        /// all parts of a partial class form one class.
        /// </summary>
        private readonly TestProtocolPropertiesBusinessPartnerRelations propertiesBusinessPartnerRelations;
        private readonly TestProtocolItemPropertiesBusinessPartnerRelations itemPropertiesBusinessPartnerRelations;

        /// <summary>
        /// Unlike TestProperty.BusinessPartnerRelations, these are typed
        /// IBusinessPartnerRelationsThridLevel, so U_BaseLineNum is visible without a cast.
        /// </summary>
        public IBusinessPartnerRelationsThridLevel PropertiesBusinessPartnerRelations
        {
            get { return propertiesBusinessPartnerRelations; }
        }

        public IBusinessPartnerRelationsThridLevel ItemPropertiesBusinessPartnerRelations
        {
            get { return itemPropertiesBusinessPartnerRelations; }
        }
    }

    public partial class TestProtocolProperties
    {
        /// <summary>The line's number (a field of the line, as its partner relations in DORBEFEN_TCL8 take it as base line).</summary>
        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
    }

    public partial class TestProtocolItemProperties
    {
        /// <summary>The line's number (a field of the line, as its partner relations in DORBEFEN_TCL7 take it as base line).</summary>
        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
    }

    /// <summary>Business partners related to a test property line (table DORBEFEN_TCL8; BaseLineNum: the line's U_LineNum).</summary>
    public class TestProtocolPropertiesBusinessPartnerRelations : BusinessPartnerRelationsLines, IBusinessPartnerRelationsThridLevel
    {
        public TestProtocolPropertiesBusinessPartnerRelations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_TCL8"; }
        }

        /// <summary>
        /// A stored field holding the U_LineNum of the owning property line. A partner line with 3
        /// belongs to the TCL2 line whose U_LineNum is 3.
        /// </summary>
        public int U_BaseLineNum { get { return Get<int>(); } set { Set(value); } }
    }

    /// <summary>Business partners related to an item property line (table DORBEFEN_TCL7; BaseLineNum: the line's U_LineNum).</summary>
    public class TestProtocolItemPropertiesBusinessPartnerRelations : BusinessPartnerRelationsLines, IBusinessPartnerRelationsThridLevel
    {
        public TestProtocolItemPropertiesBusinessPartnerRelations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_TCL7"; }
        }

        /// <summary>
        /// Stored here and settable, whereas TestProperty's partner lines always read 0 and ignore
        /// writes.
        /// </summary>
        public int U_BaseLineNum { get { return Get<int>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol
{
    // Written from its caller: the test protocol screen's template pick blanks the template code before it sets
    // the one picked, "so choosing the same template again still counts as an assignment".
    public partial class TestProtocol
    {
        /// <summary>A template (its U_TemplateCode) set in place of another: the protocol's test property lines become the template's.</summary>
        private void TakeTemplate(string oldCode, string templateCode)
        {
            // Both an empty code and an unchanged code stop here. With T1 current, setting T1
            // returns at once, and setting "" returns too, leaving the lines as they were. Setting
            // T1 after that arrives with old "" and goes on.
            if (string.IsNullOrEmpty(templateCode) || templateCode == oldCode)
                return;
            // The template bean is built with this protocol's token before its key is known;
            // GetByKey below loads it.
            var template = new TestProtocolTemplate.TestProtocolTemplate(Token);
            // The query gets @DORBEFEN_OTPT, the column Code, the column U_TemplateCode and the
            // chosen code. Its string result is used as the key for GetByKey, so the protocol
            // stores the template's own code, not that Code key.
            string code = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(Token, "@DORBEFEN_OTPT", "Code", "U_TemplateCode", templateCode);
            // Lines are copied only when a non-empty Code came back and GetByKey returned 0, the
            // result this code treats as loaded. On any other outcome the protocol keeps its
            // lines, although U_TemplateCode already holds the new code.
            if (!string.IsNullOrEmpty(code) && template.GetByKey(code) == 0)
                properties.CopyLinesFrom(template.Properties as ChildBeans);
        }
    }
}
