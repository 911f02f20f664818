namespace CylaLia.ProcessForce.API.Documents.ItemDetails
{
    public partial interface IItemDetails
    {
        /// <summary>The item's default costing type (PL and PN price the item from a price list).</summary>
        string U_DfltCostType { get; set; }
    }

    public partial class ItemDetails
    {
        public string U_DfltCostType { get { return Get<string>(); } set { Set(value); } }
    }
}
