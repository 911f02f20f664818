namespace CylaLia.ProcessForce.API.Enumerators
{
    /// <summary>
    /// A manufacturing order's status as its two-letter code (NS, SC, RL, ST, FI, CL; written from
    /// its callers: the scheduling board compares the grid's status with the order's by it).
    /// </summary>
    public static class ManufacturingOrderStatusConverter
    {
        public static string Convert(ManufacturingOrderStatus status)
        {
            return (string)CylaLia.ProcessForce.API.Core.FieldValueConverter.ToDatabase(status);
        }
    }
}
