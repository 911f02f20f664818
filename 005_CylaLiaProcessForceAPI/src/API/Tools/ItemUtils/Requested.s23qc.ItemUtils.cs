namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>The item's default warehouse (the framework's look-up), for the QC test's resource lines.</summary>
        public static string GetDefaultWarehouseForItem(string token, string itemCode)
        {
            return CylaLia.Core.DI.Tools.ItemUtils.GetDefaultWarehouseForItem(token, itemCode);
        }
    }
}
