namespace CylaLia.ProcessForce.API.Documents.Costing
{
    public static partial class CostingTools
    {
        /// <summary>Whether the item is a phantom item (its Phantom flag in the item master data).</summary>
        public static bool IsPhantom(string token, string itemCode)
        {
            return CylaLia.Core.DI.Tools.ItemUtils.IsPahntomItem(token, itemCode);
        }
    }
}
