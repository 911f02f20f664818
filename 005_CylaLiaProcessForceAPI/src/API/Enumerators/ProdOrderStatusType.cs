namespace CylaLia.ProcessForce.API.Enumerators
{
    /// <summary>
    /// Status of a manufacturing order's routing operation (U_Status of DORBEFEN_MOR12), compared
    /// by name with the stored code. Only NS ("not started", ManufacturingOrderOperationStatus.NotStarted) is read by the callers.
    /// </summary>
    public enum ProdOrderStatusType
    {
        NS,
    }
}
