using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Other.SupplierScoreCard
{
    /// <summary>Supplier score card (UDO DORBEFEN_OSSC, header DORBEFEN_OSSC).</summary>
    public interface ISupplierScoreCard : IUDOBean, UIUDOBean
    {
    }
}
