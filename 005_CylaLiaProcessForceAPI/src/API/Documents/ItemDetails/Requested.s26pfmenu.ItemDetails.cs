namespace CylaLia.ProcessForce.API.Documents.ItemDetails
{
    public partial interface IItemDetails
    {
        /// <summary>Whether adding the item details restores their item costing ("N": not; the item details
        /// restoration sets it). Not a field of the object; the add makes no item costing here.</summary>
        string CFG_RestoreItemCosting { get; set; }
    }

    public partial class ItemDetails
    {
        public string CFG_RestoreItemCosting { get; set; }
    }
}
