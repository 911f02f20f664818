using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem
{
    /// <summary>
    /// Type of a maintainable item's parent (U_ParentMIType of @DORBEFEN_OMIT), written from its callers
    /// (the item screen's handlers map LN, SM, PN, AT to these, and clear it to NS).
    /// </summary>
    public enum MaintainableItemType
    {
        [DatabaseValue("LN")]
        Line,
        [DatabaseValue("SM")]
        SubLine,
        [DatabaseValue("PN")]
        Panel,
        [DatabaseValue("AT")]
        Attachment,
        [DatabaseValue("NS")]
        mitNA,
    }
}
