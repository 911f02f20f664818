using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations;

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
        private readonly TestProtocolPropertiesBusinessPartnerRelations propertiesBusinessPartnerRelations;
        private readonly TestProtocolItemPropertiesBusinessPartnerRelations itemPropertiesBusinessPartnerRelations;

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

        public int U_BaseLineNum { get { return Get<int>(); } set { Set(value); } }
    }
}
