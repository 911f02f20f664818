// Form types named through PackageConstans by the item property screen's context menu handlers, the
// two files that import this namespace (and nothing else that could hold the class).
namespace CylaLia.ProcessForce.UI.Events.Helpers.MatrixCollectionFields
{
    internal static class PackageConstans
    {
        // The item property form's type (its [LoadForm] and the other item property handlers).
        public const string DORBEFEN_ItemPrp = "DORBEFEN_ItemPrp";
    }
}
