using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingRelations
{
    /// <summary>A link between two manufacturing orders: the child order supplies Quantity to the parent (UDO and table DORBEFEN_OMAR).</summary>
    public interface IManufacturingRelations : IUDOBean, UIUDOBean
    {
        int U_ParentDocEntry { get; set; }
        int U_ChildDocEntry { get; set; }
        double U_Quantity { get; set; }
    }
}
