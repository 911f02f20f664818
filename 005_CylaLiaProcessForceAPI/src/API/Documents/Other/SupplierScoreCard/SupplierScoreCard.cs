using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Other.SupplierScoreCard
{
    [UDOObject(ObjectTypes._Scorecard)]
    public class SupplierScoreCard : UDOBean, ISupplierScoreCard
    {
        public SupplierScoreCard(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_OSSC"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OSSC"; }
        }
    }
}
