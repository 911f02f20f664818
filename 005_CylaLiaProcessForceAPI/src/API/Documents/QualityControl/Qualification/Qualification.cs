/*
 * Binds a quality control qualification to its UDO code and table, and exposes its code, name,
 * integer rating and remarks, each read and written through the UDOBean base's Get and Set and
 * built with a token passed straight to that base.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Qualification
{
    [UDOObject(ObjectTypes.Qualification)]
    public class Qualification : UDOBean, IQualification
    {
        public Qualification(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_QCQual"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OQCQ"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public int U_Rating { get { return Get<int>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
