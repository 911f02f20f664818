namespace CylaLia.ProcessForce.API.Enumerators
{
    /// <summary>
    /// Status of a manufacturing order's routing operation (U_Status of DORBEFEN_MOR12; the valid
    /// values NS, ST, HO, FI that the order screen's operation status column offers).
    /// </summary>
    public enum ManufacturingOrderOperationStatus
    {
        [DatabaseValue("NS")]
        NotStarted = 1,
        [DatabaseValue("ST")]
        Started,
        [DatabaseValue("HO")]
        Holded,
        [DatabaseValue("FI")]
        Finished
    }
}
