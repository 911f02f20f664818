using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.MRPOrderRecomendations
{
    /// <summary>
    /// A recommendation of the add-on's own MRP run (UDO and table DORBEFEN_OMRC): its quantity in
    /// inventory units, what documents already opened of it and its opened status.
    /// </summary>
    public interface IMRPOrderRecomendations : IUDOBean
    {
        string Code { get; set; }
        double U_InvntQty { get; set; }
        double U_OpenInvntQty { get; set; }
        RecommendationStatus U_Opened { get; set; }
    }
}
