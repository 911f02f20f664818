/*
 * Node kinds for the costed bill of materials, with plural and singular members for raw materials,
 * scraps and coproducts, then routing down to resource time.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials
{
    public enum NodeType
    {
        FinalProduct,
        SemiFinished,
        RawMaterials,
        RawMaterial,
        Scraps,
        Scrap,
        Coproducts,
        Coproduct,
        Routing,
        Operation,
        Resource,
        ResourceTime,
    }
}
