/*
 * Accuracy kinds for totals, quantities or prices; TotalsAccuracy is the zero default.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials
{
    public enum AccuracyType
    {
        TotalsAccuracy,
        QuantitiesAccuracy,
        PriceAccuracy
    }
}
