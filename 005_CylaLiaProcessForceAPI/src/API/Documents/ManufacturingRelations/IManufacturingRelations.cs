using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingRelations
{
    /// <summary>A link between two manufacturing orders: the child order supplies Quantity to the parent (UDO and table DORBEFEN_OMAR).</summary>
    public interface IManufacturingRelations : IUDOBean, UIUDOBean
    {
        int U_ParentDocEntry { get; set; }
        int U_ChildDocEntry { get; set; }
        double U_Quantity { get; set; }
        string U_ItemCode { get; set; }
        string U_Revision { get; set; }
        int U_ParentLineNum { get; set; }
        int U_ChildLineNum { get; set; }
        string U_ChildType { get; set; }
    }
}
