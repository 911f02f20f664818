using System.Reflection;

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
            FieldInfo field = typeof(ManufacturingOrderStatus).GetField(status.ToString());
            DatabaseValueAttribute value = field?.GetCustomAttribute<DatabaseValueAttribute>();
            return value != null ? value.Value : status.ToString();
        }
    }
}
