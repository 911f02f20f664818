/*
 * Binds the test protocol group UDO to its one table. Every field is a string read and written
 * through the base class's Get and Set. It has no child lines and no looked-up form values.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup
{
    [UDOObject(ObjectTypes.TestProtocolGroup, ObjectTypes.otDORBEFEN_TestProtocolGroup)]
    public class TestProtocolGroup : UDOBean, ITestProtocolGroup
    {
        public TestProtocolGroup(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_TestPrclGrp"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OTCG"; }
        }

        /// <summary>
        /// Get and Set receive no column name, so only the calling property tells them apart. Keep
        /// each property named as its column.
        /// </summary>
        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_GrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_GrpName { get { return Get<string>(); } set { Set(value); } }
        public string U_GrpRemarks { get { return Get<string>(); } set { Set(value); } }
    }
}
