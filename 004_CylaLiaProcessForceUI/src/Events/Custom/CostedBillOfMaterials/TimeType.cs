/*
 * Four time kinds, ordered differently from ResourceTimeType, so convert between the two by name,
 * not by cast.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.CostedBillOfMaterials
{
    public enum TimeType
    {
        QueueTime,
        SetupTime,
        RunTime,
        StockTime
    }
}
