namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    /// <summary>The kinds of child lines of a bill of materials: its items (ingredients), coproducts, scrap and phantoms.</summary>
    public enum BillOfMaterialChildType
    {
        Ingredients,
        CoProducts,
        Scrap,
        Phantoms,
    }
}
