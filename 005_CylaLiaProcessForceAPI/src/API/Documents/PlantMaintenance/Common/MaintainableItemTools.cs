namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common
{
    /// <summary>Item helpers of the maintainable item screens (and the screens that share them).</summary>
    public static partial class MaintainableItemTools
    {
        /// <summary>The code of the item's default revision; empty when it has none.</summary>
        public static string GetDefaultRevision(string token, string itemCode)
        {
            return CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails.GetDefaultRevision(token, itemCode).Code;
        }
    }
}
