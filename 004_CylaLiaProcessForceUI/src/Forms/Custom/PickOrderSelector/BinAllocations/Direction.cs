/*
 * Up, down or none; a separate type from the PickReceiptSelectors Direction, even though the
 * members are the same.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocations
{
    internal enum Direction
    {
        UP,
        DOWN,
        NONE
    }
}
