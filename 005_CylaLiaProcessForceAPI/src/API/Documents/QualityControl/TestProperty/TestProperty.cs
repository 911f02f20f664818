/*
 * Maps a quality control test property onto its header table and two line collections, the words
 * in DORBEFEN_TPR1 and the business partner lines in DORBEFEN_TPR2. The constructor creates and
 * registers both collections with this bean as master. Stored fields go through Get/Set. The three
 * DS_ group values go through GetFormValue/SetFormValue, and LookUpFormValues fetches them from
 * the group table by U_TestPrpGrpCode. TestPropertyGroup.CanDelete checks that same column, so a
 * property and its group are joined by the group's own code rather than by its Code key.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty
{
    [UDOObject(ObjectTypes.TestProperty, ObjectTypes.PF_CS_TESTPROPERTY, ObjectTypes.QCTestProperty, ObjectTypes.QualityControl_TestProperty, ObjectTypes.otTestProperty)]
    public partial class TestProperty : QualityControlUDOBean, ITestProperty
    {
        /// <summary>
        /// Each key is spelled exactly as one of the DS_ properties below, whose accessors call
        /// GetFormValue/SetFormValue without naming a field. The value is the form data source that
        /// holds it, so keep the two spellings in step. The dictionary is static, so every instance
        /// shares it.
        /// </summary>
        private static readonly IDictionary<string, string> formDataSources = new Dictionary<string, string>
        {
            { "DS_TestPropertyGroupTableCode", "TsGrCodDs" },
            { "DS_TestPropertyGroupName", "TsGrNamDs" },
            { "DS_TestPropertyGroupRemarks", "TsGrRmkDs" },
        };

        private readonly TestPropertyWords words;

        public TestProperty(string token) : base(token)
        {
            words = RegisterChild(new TestPropertyWords(this), "Words");
            // The field is declared in the later part of this partial class in the same file. It
            // is set here because a readonly field can only be assigned in a constructor or an
            // initializer.
            businessPartnerRelations = RegisterChild(new TestPropertyBusinessPartnerRelations(this), "BusinessPartnerRelations");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_TestPrp"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OTPR"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_TestPrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_TestPrpName { get { return Get<string>(); } set { Set(value); } }
        public string U_TestPrpRemarks { get { return Get<string>(); } set { Set(value); } }
        public string U_TestPrpGrpCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Receives the matched group row's Code key, which is a different value from the group
        /// code stored in U_TestPrpGrpCode above.
        /// </summary>
        public string DS_TestPropertyGroupTableCode { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_TestPropertyGroupName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_TestPropertyGroupRemarks { get { return GetFormValue(); } set { SetFormValue(value); } }

        public ITestPropertyWords Words
        {
            get { return words; }
        }

        protected override IDictionary<string, string> FormDataSources
        {
            get { return formDataSources; }
        }

        protected override void LookUpFormValues()
        {
            // Column names map to DS_ properties: Code goes to DS_TestPropertyGroupTableCode,
            // U_TestPrpGrpName to the name and U_TestPrpGrpRemarks to the remarks. With
            // U_TestPrpGrpCode set to G1, the values shown are those of the @DORBEFEN_OTPG row
            // whose U_TestPrpGrpCode is G1.
            LookUp("@DORBEFEN_OTPG", "U_TestPrpGrpCode", U_TestPrpGrpCode, new Dictionary<string, string> { { "Code", "DS_TestPropertyGroupTableCode" }, { "U_TestPrpGrpName", "DS_TestPropertyGroupName" }, { "U_TestPrpGrpRemarks", "DS_TestPropertyGroupRemarks" } });
        }
    }

    public class TestPropertyWords : ChildBeans<ITestPropertyWords>, ITestPropertyWords
    {
        public TestPropertyWords(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_TPR1"; }
        }

        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Plain auto-properties: unlike U_WordCode they bypass Get/Set, so they keep one value on
        /// this object rather than a field of the line.
        /// </summary>
        public string DS_WordName { get; set; }
        public string DS_WordRemarks { get; set; }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty
{
    public partial interface ITestProperty
    {
        /// <summary>Business partners related to the test property (table DORBEFEN_TPR2).</summary>
        IBusinessPartnerRelations BusinessPartnerRelations { get; }
    }

    public partial class TestProperty
    {
        private readonly TestPropertyBusinessPartnerRelations businessPartnerRelations;

        /// <summary>
        /// Typed as IBusinessPartnerRelations. The U_BaseLineNum of
        /// IBusinessPartnerRelationsThridLevel is implemented explicitly below, so it is reachable
        /// only after a cast: reads give 0 and writes are dropped.
        /// </summary>
        public IBusinessPartnerRelations BusinessPartnerRelations
        {
            get { return businessPartnerRelations; }
        }
    }

    /// <summary>Business partners related to the test property (table DORBEFEN_TPR2).</summary>
    public class TestPropertyBusinessPartnerRelations : BusinessPartnerRelationsLines, IBusinessPartnerRelationsThridLevel
    {
        public TestPropertyBusinessPartnerRelations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_TPR2"; }
        }

        // The property's partner lines hang under no line of it.
        int IBusinessPartnerRelationsThridLevel.U_BaseLineNum { get { return 0; } set { } }
    }
}
