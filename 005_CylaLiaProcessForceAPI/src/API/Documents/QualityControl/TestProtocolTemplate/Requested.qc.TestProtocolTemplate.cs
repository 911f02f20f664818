using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations;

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
        public TestProtocolTemplateBusinessPartnerRelations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_TPT2"; }
        }

        public int U_BaseLineNum { get { return Get<int>(); } set { Set(value); } }
    }
}
