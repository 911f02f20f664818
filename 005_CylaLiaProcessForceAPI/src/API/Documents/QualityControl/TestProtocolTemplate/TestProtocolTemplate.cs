/*
 * Binds the test protocol template UDO to its header table and two child tables, property lines
 * and business partner relations, which the constructor registers with the base bean. Header and
 * line fields go through the base class's Get and Set. The group name shown beside the header is a
 * form value instead: LookUpFormValues fetches it from the group table by U_GrpCode, and
 * FormDataSources tells the base class where that value is kept. The second partial part adds the
 * relation collection, its field and the line number the relations join on.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate
{
    [UDOObject(ObjectTypes.TestProtocolTemplate, ObjectTypes.DORBEFEN_TestTempl, ObjectTypes.QualityControlProtocolTemplate, ObjectTypes.oTestProtocolTemplate, ObjectTypes.FrmTestProtocolTemplate)]
    public partial class TestProtocolTemplate : QualityControlUDOBean, ITestProtocolTemplate
    {
        /// <summary>
        /// Maps each DS_ property name to the identifier the base class uses for its form value.
        /// Each key must equal a property name exactly, since GetFormValue and SetFormValue are
        /// called without one.
        /// </summary>
        private static readonly IDictionary<string, string> formDataSources = new Dictionary<string, string>
        {
            { "DS_TestProtocolGroupName", "TemGrNmDs" },
        };

        private readonly TestProtocolTemplateProperties properties;

        public TestProtocolTemplate(string token) : base(token)
        {
            // RegisterChild hands back the collection it was given, registered under the same name
            // as its public property. The relations field is declared in the second partial part,
            // but being readonly it can only be assigned in a constructor such as this.
            properties = RegisterChild(new TestProtocolTemplateProperties(this), "Properties");
            businessPartnerRelations = RegisterChild(new TestProtocolTemplateBusinessPartnerRelations(this), "BusinessPartnerRelations");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_TestTempl"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OTPT"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_TemplateCode { get { return Get<string>(); } set { Set(value); } }
        public string U_TemplateName { get { return Get<string>(); } set { Set(value); } }
        public string U_GrpCode { get { return Get<string>(); } set { Set(value); } }
        public DateTime? U_ValidFromDate { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_ValidToDate { get { return Get<DateTime?>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Goes through GetFormValue rather than Get, so it holds the looked-up display value, not
        /// a field of the template row.
        /// </summary>
        public string DS_TestProtocolGroupName { get { return GetFormValue(); } set { SetFormValue(value); } }

        public ITestProtocolTemplateProperties Properties
        {
            get { return properties; }
        }

        protected override IDictionary<string, string> FormDataSources
        {
            get { return formDataSources; }
        }

        protected override void LookUpFormValues()
        {
            // Reads @DORBEFEN_OTCG, the table TestProtocolGroup maps to, with the user-table
            // prefix. It matches that table's U_GrpCode column to this template's U_GrpCode and
            // copies the row's U_GrpName into DS_TestProtocolGroupName.
            LookUp("@DORBEFEN_OTCG", "U_GrpCode", U_GrpCode, new Dictionary<string, string> { { "U_GrpName", "DS_TestProtocolGroupName" } });
        }
    }

    public partial class TestProtocolTemplateProperties : ChildBeans<ITestProtocolTemplateProperties>, ITestProtocolTemplateProperties
    {
        public TestProtocolTemplateProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_TPT1"; }
        }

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
        /// <summary>
        /// Unlike the Get and Set fields above, these are plain auto-properties. Each keeps one
        /// value on this collection object, whichever line is current, until it is set again.
        /// </summary>
        public string DS_PropertyName { get; set; }
        public string DS_PropertyTableCode { get; set; }
        public string DS_ReferenceName { get; set; }
        public string DS_ReferenceTableCode { get; set; }
        public string DS_CreateDate { get; set; }
        public string DS_UpdateDate { get; set; }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate
{
    public partial interface ITestProtocolTemplate
    {
        /// <summary>Business partners related to the template's property lines (table DORBEFEN_TPT2).</summary>
        IBusinessPartnerRelationsThridLevel BusinessPartnerRelations { get; }
    }

    public partial class TestProtocolTemplate
    {
        private readonly TestProtocolTemplateBusinessPartnerRelations businessPartnerRelations;

        public IBusinessPartnerRelationsThridLevel BusinessPartnerRelations
        {
            get { return businessPartnerRelations; }
        }
    }

    public partial class TestProtocolTemplateProperties
    {
        /// <summary>The line's number (a field of the line, as its partner relations in DORBEFEN_TPT2 take it as base line).</summary>
        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
    }

    /// <summary>Business partners related to a property line (table DORBEFEN_TPT2; BaseLineNum: the line's U_LineNum).</summary>
    public class TestProtocolTemplateBusinessPartnerRelations : BusinessPartnerRelationsLines, IBusinessPartnerRelationsThridLevel
    {
        /// <summary>
        /// Given the template as master bean, not the property lines, so a relation reaches its
        /// line only through U_BaseLineNum.
        /// </summary>
        public TestProtocolTemplateBusinessPartnerRelations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_TPT2"; }
        }

        /// <summary>
        /// For example, a property line with U_LineNum 3 owns the relation rows whose U_BaseLineNum
        /// is 3.
        /// </summary>
        public int U_BaseLineNum { get { return Get<int>(); } set { Set(value); } }
    }
}
