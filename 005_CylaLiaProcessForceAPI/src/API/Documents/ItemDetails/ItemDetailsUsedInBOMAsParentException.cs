using System;

namespace CylaLia.ProcessForce.API.Documents.ItemDetails
{
    /// <summary>A revision of the item is the parent of a bill of materials (it cannot be deleted).</summary>
    public class ItemDetailsUsedInBOMAsParentException : Exception
    {
        public ItemDetailsUsedInBOMAsParentException(string itemCode, string revision)
            : base(string.Format("The revision {1} of the item {0} is the parent of a bill of materials.", itemCode, revision))
        {
        }
    }
}
