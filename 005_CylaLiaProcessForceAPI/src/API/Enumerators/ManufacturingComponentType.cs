namespace CylaLia.ProcessForce.API.Enumerators
{
    /// <summary>
    /// Kind of a component line of a bill of materials or manufacturing order, as the operation
    /// input/output rows store it in U_ItemType (IT, CP, SC, PH; RS for a resource).
    /// </summary>
    public enum ManufacturingComponentType
    {
        [DatabaseValue("IT")]
        Item,
        [DatabaseValue("CP")]
        CoProduct,
        [DatabaseValue("SC")]
        Scrap,
        [DatabaseValue("PH")]
        Phantom,
        [DatabaseValue("RS")]
        Resource,
        [DatabaseValue("")]
        None,
        [DatabaseValue("CP")]
        Cooproduct = CoProduct,
        // The placeholder an out parameter takes when a type string is not recognised.
        [DatabaseValue("")]
        Input = None,
        // The names the bill of materials technology screen uses for an item and a co-product.
        [DatabaseValue("IT")]
        ItemResource = Item,
        [DatabaseValue("CP")]
        Coproduct = CoProduct,
        // The placeholder the technology screen's out parameter starts from (no type recognised).
        [DatabaseValue("")]
        Out = None,
        // The placeholder the technology screen's context menu starts its out parameter from.
        [DatabaseValue("")]
        ResourceCapacity = None,
        // The names the bill of materials' substitutes entries give the component lines' types.
        [DatabaseValue("")]
        mc_Undefiend = None,
        [DatabaseValue("IT")]
        mc_Materials = Item,
        [DatabaseValue("CP")]
        mc_CoProducts = CoProduct,
        [DatabaseValue("SC")]
        mc_Scrap = Scrap,
    }
}
