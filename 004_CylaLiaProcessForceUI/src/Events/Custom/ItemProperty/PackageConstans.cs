namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    /// <summary>Form types of the item property screen's package.</summary>
    internal static class PackageConstans
    {
        public const string DORBEFEN_ItemPrp = "DORBEFEN_ItemPrp";
    }
}
