/*
 * Maps the MRP recommendation bean onto DORBEFEN_OMRC, which serves as both UDO code and table,
 * with a Code key, two inventory quantities and an opened status. Unlike the other beans here it
 * has no Name, and its interface extends IUDOBean but not UIUDOBean.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.MRPOrderRecomendations
{
    [UDOObject(ObjectTypes.MRPORCM)]
    public class MRPOrderRecomendations : UDOBean, IMRPOrderRecomendations
    {
        public MRPOrderRecomendations(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_OMRC"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OMRC"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public double U_InvntQty { get { return Get<double>(); } set { Set(value); } }
        public double U_OpenInvntQty { get { return Get<double>(); } set { Set(value); } }
        public RecommendationStatus U_Opened { get { return Get<RecommendationStatus>(); } set { Set(value); } }
    }
}
