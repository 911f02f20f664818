namespace CylaLia.ProcessForce.API.Enumerators
{
    /// <summary>
    /// Kind of a component line of a bill of materials or manufacturing order, as the operation
    /// input/output rows store it in U_ItemType (IT, CP, SC, PH; RS for a resource).
    /// </summary>
    public enum ManufacturingComponentType
    {
        // A value's ToString is one of its names: the one a binary search of the names sorted by value (then by their
        // place here) lands on, the second of value 0's and the first of value 1's. The operation binding compares it
        // with the names Item and Cooproduct (a component's full quantity), so those two stand there.
        [DatabaseValue("IT")]
        ItemResource = 0,
        [DatabaseValue("IT")]
        Item = 0,
        [DatabaseValue("CP")]
        Cooproduct = 1,
        [DatabaseValue("CP")]
        CoProduct = 1,
        [DatabaseValue("SC")]
        Scrap,
        [DatabaseValue("PH")]
        Phantom,
        [DatabaseValue("RS")]
        Resource,
        [DatabaseValue("")]
        None,
        // The placeholder an out parameter takes when a type string is not recognised.
        [DatabaseValue("")]
        Input = None,
        // The names the bill of materials technology screen uses for an item (ItemResource, above) and a co-product.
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
