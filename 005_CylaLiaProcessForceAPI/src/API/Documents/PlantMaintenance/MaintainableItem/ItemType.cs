using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem
{
    /// <summary>
    /// Type of a maintainable item's assigned item (U_ItemType of @DORBEFEN_OMIT: N, T, P), written from
    /// its callers (the item screen's tools and context menu): a tool is used as a resource.
    /// </summary>
    public enum ItemType
    {
        [DatabaseValue("N")]
        None,
        [DatabaseValue("T")]
        Resource,
        [DatabaseValue("P")]
        PhysicalMeter,
    }
}
