using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ItemDetails
{
    /// <summary>Item details (UDO DORBEFEN_ItemDetails): the add-on's data on an item and its revisions.</summary>
    public partial interface IItemDetails : IUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_ItemCode { get; set; }
        string U_Remarks { get; set; }
        IItemDetailsRevisions Revisions { get; }

        /// <summary>Reads the item details of an item; 0 when found.</summary>
        bool GetByItemCode(string itemCode);
    }
}
