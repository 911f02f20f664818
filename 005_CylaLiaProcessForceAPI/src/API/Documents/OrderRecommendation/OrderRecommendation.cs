/*
 * Maps a processed order recommendation onto the DORBEFEN_ORCM object and table. It exposes the
 * record's code, the recommendation's document number and the vendor code as typed properties,
 * each read and written through the base bean's Get and Set.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.OrderRecommendation
{
    [UDOObject(ObjectTypes.OrderRecommendation, ObjectTypes.ORCM)]
    public class OrderRecommendation : UDOBean, IOrderRecommendation
    {
        public OrderRecommendation(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_ORCM"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ORCM"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public int U_OrdRcmDocNo { get { return Get<int>(); } set { Set(value); } }
        public string U_CardCode { get { return Get<string>(); } set { Set(value); } }
    }
}
