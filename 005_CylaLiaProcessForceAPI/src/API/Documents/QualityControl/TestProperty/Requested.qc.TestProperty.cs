using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations;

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
