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

    public partial interface ITestProtocolProperties
    {
        /// <summary>The line's number, which its partner relations (DORBEFEN_TCL8) take as base line.</summary>
        new int U_LineNum { get; set; }
    }

    public partial class TestProtocolProperties
    {
        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
    }

    public partial interface ITestProtocolItemProperties
    {
        /// <summary>The line's number, which its partner relations (DORBEFEN_TCL7) take as base line.</summary>
        new int U_LineNum { get; set; }
    }

    public partial class TestProtocolItemProperties
    {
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
