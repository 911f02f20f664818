using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.OrderRecommendation
{
    /// <summary>
    /// A processed recommendation of the client's MRP (UDO and table DORBEFEN_ORCM): the client's
    /// recommendation (ORCM DocEntry), its vendor and the grid's user fields kept with them.
    /// </summary>
    public interface IOrderRecommendation : IUDOBean
    {
        string Code { get; set; }
        int U_OrdRcmDocNo { get; set; }
        string U_CardCode { get; set; }
        UDFItems UDFItems { get; }
    }
}
