using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Costing.CostCategory
{
    /// <summary>Cost category (UDO DORBEFEN_CostCategory, table DORBEFEN_OCCT): a master-data row per costing category.</summary>
    public interface ICostCategory : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_CostCode { get; set; }
        string U_CostName { get; set; }
        string U_Active { get; set; }
        string U_Default { get; set; }
        string U_DfltCostPriceList { get; set; }
    }
}
